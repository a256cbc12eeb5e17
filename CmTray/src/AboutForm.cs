/*
 * Shows an About dialog whose texts and layout come from the form's resources. The version label
 * is filled in from Application.ProductVersion when the form is built, and again after a language
 * refresh. The home link opens RedirectConfig.strHomeWeb through GlobalManager.StartUrl, and
 * closing the window clears MainForm.xAboutForm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// The product name and version, with a link to the home page.
    /// </summary>
    public class AboutForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.LinkLabel llHome;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.llHome = new System.Windows.Forms.LinkLabel();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            resources.ApplyResources(this.lblProduct, "lblProduct");
            this.lblProduct.Name = "lblProduct";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // llHome
            // 
            resources.ApplyResources(this.llHome, "llHome");
            this.llHome.Name = "llHome";
            this.llHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llHome_LinkClicked);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // AboutForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.llHome);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AboutForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        public AboutForm()
        {
            InitializeComponent();
            ShowVersion();
        }
        #endregion

        #region GUI resource
        public void RefreshResources()
        {
            LanguagesManager.ApplyFormResources(this);
            ShowVersion();
        }
        #endregion

        #region Handler
        private void ShowVersion()
        {
            // The label's own text is the format string, so it must hold {0} when this runs: a
            // text such as "Version {0}" becomes "Version " followed by the product version. Both
            // callers run it right after texts are loaded, by InitializeComponent in the
            // constructor and by ApplyFormResources in RefreshResources. A text with other braces
            // would make String.Format throw.
            lblVersion.Text = String.Format(lblVersion.Text, Application.ProductVersion);
        }

        private void llHome_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            GlobalManager.StartUrl(RedirectConfig.strHomeWeb);
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void AboutForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clears MainForm's reference to this window once it has closed.
            MainForm.xAboutForm = null;
        }
        #endregion
    }
}
