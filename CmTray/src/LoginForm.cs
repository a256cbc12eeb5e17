/*
 * Signs in through GlobalManager.cmc.Register, either from this window or from the static Login
 * method, which needs no window. Login checks for empty fields and sends the trimmed e-mail and
 * the password. On success it writes the remember-me choice and the account into
 * PreferencesRegistry, and the window prefills its fields from those same values on Load. Closing
 * the window clears MainForm.xLoginForm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// Signs the user in through the control. The outcome tip comes from the control's CM_LOGINMSG,
    /// which MainForm handles.
    /// </summary>
    public class LoginForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.Label lblEMail;
        private System.Windows.Forms.TextBox tbEMail;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.CheckBox cbRememberMe;
        private System.Windows.Forms.LinkLabel llNewAccount;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.Button btnClose;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region basic functions
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region initialize
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.lblEMail = new System.Windows.Forms.Label();
            this.tbEMail = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.cbRememberMe = new System.Windows.Forms.CheckBox();
            this.llNewAccount = new System.Windows.Forms.LinkLabel();
            this.btnLogin = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEMail
            // 
            resources.ApplyResources(this.lblEMail, "lblEMail");
            this.lblEMail.Name = "lblEMail";
            // 
            // tbEMail
            // 
            resources.ApplyResources(this.tbEMail, "tbEMail");
            this.tbEMail.Name = "tbEMail";
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // cbRememberMe
            // 
            resources.ApplyResources(this.cbRememberMe, "cbRememberMe");
            this.cbRememberMe.Name = "cbRememberMe";
            this.cbRememberMe.UseVisualStyleBackColor = true;
            // 
            // llNewAccount
            // 
            resources.ApplyResources(this.llNewAccount, "llNewAccount");
            this.llNewAccount.Name = "llNewAccount";
            this.llNewAccount.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llNewAccount_LinkClicked);
            // 
            // btnLogin
            // 
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // LoginForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.llNewAccount);
            this.Controls.Add(this.cbRememberMe);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.tbEMail);
            this.Controls.Add(this.lblEMail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoginForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// What Login returns, with nothing sent, when the e-mail or the password is empty.
        /// </summary>
        public const int nEmptyField = -1;

        #region Constructors
        public LoginForm()
        {
            InitializeComponent();
            // Pressing Enter in either text box triggers btnLogin_Click.
            this.AcceptButton = btnLogin;
        }
        #endregion

        #region GUI resource
        public void RefreshResources()
        {
            LanguagesManager.ApplyFormResources(this);
        }
        #endregion

        #region Login
        /// <summary>
        /// Sends the account to the control and, on success, keeps or clears the remembered
        /// account. Returns the control's status, or nEmptyField when a field is empty.
        /// </summary>
        public static int Login(string strEMail, string strPassword, bool bRememberMe)
        {
            // Only the e-mail is trimmed for this test; a password of spaces is not empty and is
            // sent as typed.
            if (strEMail == null || strEMail.Trim() == "" || strPassword == null || strPassword == "")
            {
                return nEmptyField;
            }

            // Starting at nEmptyField means a Register call that throws is logged and reported as
            // nEmptyField too.
            int nRet = nEmptyField;
            try
            {
                nRet = GlobalManager.cmc.Register(strEMail.Trim(), strPassword);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }
            if (nRet == CMErrorCode.ERR_NOERROR)
            {
                // Preferences change only after a successful sign-in. With bRememberMe false, the
                // stored id and password become empty strings. With true, the trimmed e-mail and
                // the untrimmed password are kept, and everything is persisted with PiAll.
                PreferencesRegistry.bRememberAccount = bRememberMe;
                PreferencesRegistry.strUserId = bRememberMe ? strEMail.Trim() : "";
                PreferencesRegistry.strPassword = bRememberMe ? strPassword : "";
                PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiAll);
            }
            return nRet;
        }
        #endregion

        #region Handler
        private void LoginForm_Load(object sender, System.EventArgs e)
        {
            cbRememberMe.Checked = PreferencesRegistry.bRememberAccount;
            // The fields are prefilled only when the account is remembered; otherwise they keep
            // their designer text.
            if (PreferencesRegistry.bRememberAccount)
            {
                tbEMail.Text = PreferencesRegistry.strUserId;
                tbPassword.Text = PreferencesRegistry.strPassword;
            }
        }

        private void btnLogin_Click(object sender, System.EventArgs e)
        {
            int nRet = Login(tbEMail.Text, tbPassword.Text, cbRememberMe.Checked);
            // Any other nonzero status keeps the window open without a message from here.
            if (nRet == nEmptyField)
            {
                MessageBox.Show(CmTray.Properties.Resources.Login_empty_field, CmTray.Properties.Resources.Valnotix_Content_Manager);
            }
            else if (nRet == CMErrorCode.ERR_NOERROR)
            {
                this.Close();
            }
        }

        private void llNewAccount_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Opens RedirectConfig.strNewAccountWeb through GlobalManager.StartUrl.
            GlobalManager.StartUrl(RedirectConfig.strNewAccountWeb);
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void LoginForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clears MainForm's reference to this closed window.
            MainForm.xLoginForm = null;
        }
        #endregion
    }
}
