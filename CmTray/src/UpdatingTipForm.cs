/*
 * Asks about the install of one queue entry, whose download key is passed to the constructor.
 * Later calls CurrentUpdatesManager.UpdateInstallOpen with that key and false before closing,
 * while Install now only closes and leaves the entry untouched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// Asks whether to install the downloaded new version of this program now or later.
    /// </summary>
    public class UpdatingTipForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.Button btnInstallNow;
        private System.Windows.Forms.Button btnLater;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatingTipForm));
            this.lblTip = new System.Windows.Forms.Label();
            this.btnInstallNow = new System.Windows.Forms.Button();
            this.btnLater = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTip
            // 
            resources.ApplyResources(this.lblTip, "lblTip");
            this.lblTip.Name = "lblTip";
            // 
            // btnInstallNow
            // 
            resources.ApplyResources(this.btnInstallNow, "btnInstallNow");
            this.btnInstallNow.Name = "btnInstallNow";
            this.btnInstallNow.UseVisualStyleBackColor = true;
            this.btnInstallNow.Click += new System.EventHandler(this.btnInstallNow_Click);
            // 
            // btnLater
            // 
            resources.ApplyResources(this.btnLater, "btnLater");
            this.btnLater.Name = "btnLater";
            this.btnLater.UseVisualStyleBackColor = true;
            this.btnLater.Click += new System.EventHandler(this.btnLater_Click);
            // 
            // UpdatingTipForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnLater);
            this.Controls.Add(this.btnInstallNow);
            this.Controls.Add(this.lblTip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatingTipForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// The download key of the queue entry this prompt is about; it is set once, in the
        /// constructor.
        /// </summary>
        private string m_strDownloadKey;

        #region Constructors
        public UpdatingTipForm(string strDownloadKey)
        {
            InitializeComponent();
            m_strDownloadKey = strDownloadKey;
        }
        #endregion

        #region Handler
        /// <summary>
        /// Its queue entry stays open, so the queue installs it: MainForm starts the setup and
        /// closes.
        /// </summary>
        private void btnInstallNow_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void btnLater_Click(object sender, System.EventArgs e)
        {
            // Later is the only button that changes the queue entry; it marks the install as not
            // open, with false, before the form closes.
            CurrentUpdatesManager.UpdateInstallOpen(m_strDownloadKey, false);
            this.Close();
        }
        #endregion
    }
}
