/*
 * Splash window that shows the product name and version, then closes itself about two seconds
 * after loading. The constructor puts the version into the label's resource text, and the load
 * handler starts a timer whose first tick closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// Shown while the program starts: the product name and version. It closes itself after a moment.
    /// </summary>
    public class SplashForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Timer timerClose;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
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
            // timerClose
            // 
            this.timerClose.Interval = 2000;
            this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
            // 
            // SplashForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashForm";
            this.Load += new System.EventHandler(this.SplashForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        public SplashForm()
        {
            InitializeComponent();
            // The label text applied from resources is used as a format string, so {0} in it is
            // replaced by Application.ProductVersion.
            lblVersion.Text = String.Format(lblVersion.Text, Application.ProductVersion);
        }
        #endregion

        #region Handler
        private void SplashForm_Load(object sender, System.EventArgs e)
        {
            timerClose.Start();
        }

        private void timerClose_Tick(object sender, System.EventArgs e)
        {
            // Stopping first keeps the timer from ticking again before Close completes.
            timerClose.Stop();
            this.Close();
        }
        #endregion
    }
}
