/*
 * Edits the account, backup, language and connection preferences held in PreferencesRegistry. On
 * Load it rereads every preference from the registry and fills the controls, building the language
 * list in LangInfos order. OK gathers the controls into arguments for the static Save, which
 * checks the proxy fields, stores the values, passes the proxy settings to GlobalManager.cmc and
 * switches the language when it changed. Closing clears MainForm.xPreferencesForm and asks
 * MainForm to refresh the tray menu's enabled state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// The preferences that PreferencesRegistry keeps: the remembered account, the backup prompt,
    /// the language and the connection. OK saves them; Cancel changes nothing.
    /// </summary>
    public class PreferencesForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.CheckBox cbRememberAccount;
        private System.Windows.Forms.CheckBox cbAskMeBackup;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.RadioButton rbDirect;
        private System.Windows.Forms.RadioButton rbProxy;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.TextBox tbProxyPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
            this.cbRememberAccount = new System.Windows.Forms.CheckBox();
            this.cbAskMeBackup = new System.Windows.Forms.CheckBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.rbDirect = new System.Windows.Forms.RadioButton();
            this.rbProxy = new System.Windows.Forms.RadioButton();
            this.lblServer = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.tbProxyPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cbRememberAccount
            // 
            resources.ApplyResources(this.cbRememberAccount, "cbRememberAccount");
            this.cbRememberAccount.Name = "cbRememberAccount";
            this.cbRememberAccount.UseVisualStyleBackColor = true;
            // 
            // cbAskMeBackup
            // 
            resources.ApplyResources(this.cbAskMeBackup, "cbAskMeBackup");
            this.cbAskMeBackup.Name = "cbAskMeBackup";
            this.cbAskMeBackup.UseVisualStyleBackColor = true;
            // 
            // lblLanguage
            // 
            resources.ApplyResources(this.lblLanguage, "lblLanguage");
            this.lblLanguage.Name = "lblLanguage";
            // 
            // cbLanguage
            // 
            resources.ApplyResources(this.cbLanguage, "cbLanguage");
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // rbDirect
            // 
            resources.ApplyResources(this.rbDirect, "rbDirect");
            this.rbDirect.Name = "rbDirect";
            this.rbDirect.UseVisualStyleBackColor = true;
            this.rbDirect.CheckedChanged += new System.EventHandler(this.rbConnection_CheckedChanged);
            // 
            // rbProxy
            // 
            resources.ApplyResources(this.rbProxy, "rbProxy");
            this.rbProxy.Name = "rbProxy";
            this.rbProxy.UseVisualStyleBackColor = true;
            this.rbProxy.CheckedChanged += new System.EventHandler(this.rbConnection_CheckedChanged);
            // 
            // lblServer
            // 
            resources.ApplyResources(this.lblServer, "lblServer");
            this.lblServer.Name = "lblServer";
            // 
            // tbServer
            // 
            resources.ApplyResources(this.tbServer, "tbServer");
            this.tbServer.Name = "tbServer";
            // 
            // lblPort
            // 
            resources.ApplyResources(this.lblPort, "lblPort");
            this.lblPort.Name = "lblPort";
            // 
            // tbPort
            // 
            resources.ApplyResources(this.tbPort, "tbPort");
            this.tbPort.Name = "tbPort";
            // 
            // lblUsername
            // 
            resources.ApplyResources(this.lblUsername, "lblUsername");
            this.lblUsername.Name = "lblUsername";
            // 
            // tbUsername
            // 
            resources.ApplyResources(this.tbUsername, "tbUsername");
            this.tbUsername.Name = "tbUsername";
            // 
            // lblProxyPassword
            // 
            resources.ApplyResources(this.lblProxyPassword, "lblProxyPassword");
            this.lblProxyPassword.Name = "lblProxyPassword";
            // 
            // tbProxyPassword
            // 
            resources.ApplyResources(this.tbProxyPassword, "tbProxyPassword");
            this.tbProxyPassword.Name = "tbProxyPassword";
            this.tbProxyPassword.UseSystemPasswordChar = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // PreferencesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbProxyPassword);
            this.Controls.Add(this.lblProxyPassword);
            this.Controls.Add(this.tbUsername);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.tbServer);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.rbProxy);
            this.Controls.Add(this.rbDirect);
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.cbAskMeBackup);
            this.Controls.Add(this.cbRememberAccount);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesForm";
            this.Load += new System.EventHandler(this.PreferencesForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PreferencesForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        public PreferencesForm()
        {
            InitializeComponent();
        }
        #endregion

        #region GUI resource
        public void RefreshResources()
        {
            LanguagesManager.ApplyFormResources(this);
        }
        #endregion

        #region Save
        /// <summary>
        /// Saves every preference of the window. A proxy with an empty server or a port that is
        /// not a number is refused: false, and nothing is saved.
        /// </summary>
        public static bool Save(bool bRememberAccount, bool bAskMeBackup, string strLanguage,
            PreferencesRegistry.ConnectionWay nConnWay, PreferencesRegistry.ProxyConnectionParam oProxy)
        {
            int nPort;
            // Only a proxy connection is checked: the server must be non-blank and the port must
            // parse as an Int32. So "8080" passes, while "80a" or an empty port returns false
            // before any preference is written. A direct connection is saved whatever the proxy
            // fields hold.
            if (nConnWay == PreferencesRegistry.ConnectionWay.Proxy
                && (oProxy.Server == null || oProxy.Server.Trim() == "" || !Int32.TryParse(oProxy.Port, out nPort)))
            {
                return false;
            }

            PreferencesRegistry.bRememberAccount = bRememberAccount;
            // Turning off remember-account also wipes the stored user id and password; leaving it
            // on keeps whatever is stored.
            if (!bRememberAccount)
            {
                PreferencesRegistry.strUserId = "";
                PreferencesRegistry.strPassword = "";
            }
            PreferencesRegistry.bAskMeBackup = bAskMeBackup;
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiAll);

            PreferencesRegistry.nConnWay = nConnWay;
            PreferencesRegistry.oProxyParam = oProxy;
            try
            {
                // The proxy flag is true only for ConnectionWay.Proxy, but the server, port and
                // credentials are passed in either case. An exception from the control is logged,
                // and Save still returns true.
                GlobalManager.cmc.SetHTTPProxy(nConnWay == PreferencesRegistry.ConnectionWay.Proxy,
                    oProxy.Server, oProxy.Port, oProxy.Username, oProxy.Password);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }

            // A null language, which btnOK_Click passes when nothing is selected, or the current
            // language skips the switch. Otherwise the new id is stored and applied by
            // LanguagesManager, followed by MainForm.ThisForm.RefreshFormsResources when ThisForm
            // is set.
            if (strLanguage != null && strLanguage != PreferencesRegistry.strCurrentLanguage)
            {
                PreferencesRegistry.strCurrentLanguage = strLanguage;
                LanguagesManager.SetLanguage(strLanguage);
                if (MainForm.ThisForm != null)
                {
                    MainForm.ThisForm.RefreshFormsResources();
                }
            }
            return true;
        }
        #endregion

        #region Handler
        private void PreferencesForm_Load(object sender, System.EventArgs e)
        {
            // Rereads all preferences from the registry so that the controls show the stored
            // values.
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            cbRememberAccount.Checked = PreferencesRegistry.bRememberAccount;
            cbAskMeBackup.Checked = PreferencesRegistry.bAskMeBackup;

            cbLanguage.Items.Clear();
            // Items are added in LangInfos order, so combo index i means LangInfos[i], which
            // btnOK_Click relies on. If no id matches the current language, SelectedIndex stays
            // -1; if several match, the last one is selected.
            foreach (LanguagesManager.LanguageInfo oInfo in LanguagesManager.LangInfos)
            {
                cbLanguage.Items.Add(oInfo.strDescription);
                if (oInfo.strId == PreferencesRegistry.strCurrentLanguage)
                {
                    cbLanguage.SelectedIndex = cbLanguage.Items.Count - 1;
                }
            }

            rbProxy.Checked = (PreferencesRegistry.nConnWay == PreferencesRegistry.ConnectionWay.Proxy);
            rbDirect.Checked = !rbProxy.Checked;
            tbServer.Text = PreferencesRegistry.oProxyParam.Server;
            tbPort.Text = PreferencesRegistry.oProxyParam.Port;
            tbUsername.Text = PreferencesRegistry.oProxyParam.Username;
            tbProxyPassword.Text = PreferencesRegistry.oProxyParam.Password;
            // Called directly because setting Checked raises CheckedChanged only when the value
            // changes. The call makes the proxy fields' enabled state match the loaded connection
            // in every case.
            rbConnection_CheckedChanged(null, null);
        }

        private void rbConnection_CheckedChanged(object sender, System.EventArgs e)
        {
            // Both radio buttons share this handler, and only rbProxy's state decides whether the
            // four proxy fields can be edited.
            tbServer.Enabled = rbProxy.Checked;
            tbPort.Enabled = rbProxy.Checked;
            tbUsername.Enabled = rbProxy.Checked;
            tbProxyPassword.Enabled = rbProxy.Checked;
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            string strLanguage = null;
            if (cbLanguage.SelectedIndex >= 0)
            {
                strLanguage = LanguagesManager.LangInfos[cbLanguage.SelectedIndex].strId;
            }
            PreferencesRegistry.ProxyConnectionParam oProxy = new PreferencesRegistry.ProxyConnectionParam();
            // The server and port are trimmed before they are checked; the username and password
            // are kept as typed.
            oProxy.Server = tbServer.Text.Trim();
            oProxy.Port = tbPort.Text.Trim();
            oProxy.Username = tbUsername.Text;
            oProxy.Password = tbProxyPassword.Text;

            if (!Save(cbRememberAccount.Checked, cbAskMeBackup.Checked, strLanguage,
                rbProxy.Checked ? PreferencesRegistry.ConnectionWay.Proxy : PreferencesRegistry.ConnectionWay.Direct, oProxy))
            {
                // On refusal nothing is saved, and the window stays open for correction.
                MessageBox.Show(CmTray.Properties.Resources.Proxy_invalid, CmTray.Properties.Resources.Valnotix_Content_Manager);
                return;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void PreferencesForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clears MainForm's reference to this window and has MainForm update which tray menu
            // items are enabled.
            MainForm.xPreferencesForm = null;
            MainForm.ThisForm.RefreshTrayMenuEnableState();
        }
        #endregion
    }
}
