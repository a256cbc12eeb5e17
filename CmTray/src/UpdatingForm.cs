/*
 * Shows the progress of the queue entry at UpdatesManager.strCurrentDownloadKey, read from
 * CurrentUpdatesManager and from UpdatesManager's percent and seconds-left fields. Load draws once
 * and starts a 500 ms timer that redraws from the same state until the form closes. Hide only
 * hides the window, so the timer keeps running and the form can be shown again. Cancel calls
 * UpdatesManager.CancelUpdates, clears bGetNow and refreshes the tray menu before closing; any
 * close clears MainForm.xUpdatingForm and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// Progress of the update being installed: its item, its step, the percent and the seconds left,
    /// refreshed by a timer from UpdatesManager.
    /// </summary>
    public class UpdatingForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.Label lblItem;
        private System.Windows.Forms.Label lblStep;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lblTimeLeft;
        private System.Windows.Forms.Button btnHide;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Timer timerRefresh;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatingForm));
            this.lblItem = new System.Windows.Forms.Label();
            this.lblStep = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lblTimeLeft = new System.Windows.Forms.Label();
            this.btnHide = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblItem
            // 
            resources.ApplyResources(this.lblItem, "lblItem");
            this.lblItem.Name = "lblItem";
            // 
            // lblStep
            // 
            resources.ApplyResources(this.lblStep, "lblStep");
            this.lblStep.Name = "lblStep";
            // 
            // pbProgress
            // 
            resources.ApplyResources(this.pbProgress, "pbProgress");
            this.pbProgress.Name = "pbProgress";
            // 
            // lblTimeLeft
            // 
            resources.ApplyResources(this.lblTimeLeft, "lblTimeLeft");
            this.lblTimeLeft.Name = "lblTimeLeft";
            // 
            // btnHide
            // 
            resources.ApplyResources(this.btnHide, "btnHide");
            this.btnHide.Name = "btnHide";
            this.btnHide.UseVisualStyleBackColor = true;
            this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 500;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // UpdatingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnHide);
            this.Controls.Add(this.lblTimeLeft);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblStep);
            this.Controls.Add(this.lblItem);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatingForm";
            this.Load += new System.EventHandler(this.UpdatingForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdatingForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        public UpdatingForm()
        {
            InitializeComponent();
        }
        #endregion

        #region GUI resource
        public void RefreshResources()
        {
            LanguagesManager.ApplyFormResources(this);
            // Redrawing here puts the step and seconds-left texts back in the new language, since
            // they come from Properties.Resources.
            RefreshProgress();
        }
        #endregion

        #region View Operations
        private void RefreshProgress()
        {
            CurrentUpdatesManager.UpdatingProgressDetail oItem;
            // When no entry exists for the key, the item and step labels keep their previous text,
            // but the bar and time left are still updated.
            if (CurrentUpdatesManager.GetItem(UpdatesManager.strCurrentDownloadKey, out oItem))
            {
                lblItem.Text = oItem.oUi.strName;
                // Downloaded shows the unzipping text and Unzipped shows the installing text, so a
                // finished step already shows the next one; any other status leaves lblStep
                // unchanged.
                switch (oItem.nStatus)
                {
                    case UpdatesManager.UpdatingStatus.Downloading:
                        lblStep.Text = CmTray.Properties.Resources.Downloading_Updates;
                        break;
                    case UpdatesManager.UpdatingStatus.Downloaded:
                    case UpdatesManager.UpdatingStatus.Unzipping:
                        lblStep.Text = CmTray.Properties.Resources.Unzipping_Updates;
                        break;
                    case UpdatesManager.UpdatingStatus.Unzipped:
                    case UpdatesManager.UpdatingStatus.Installing:
                        lblStep.Text = CmTray.Properties.Resources.Installing_Updates;
                        break;
                }
            }
            // Below 0 the percent is not known yet.
            if (UpdatesManager.nUpdatePercent < 0)
            {
                pbProgress.Value = 0;
                // An empty text leaves the time-left label blank while the percent is unknown.
                lblTimeLeft.Text = "";
            }
            else
            {
                // The value is capped at 100 so it stays in the bar's range; for example, 130 is
                // shown as 100.
                pbProgress.Value = Math.Min(UpdatesManager.nUpdatePercent, 100);
                // Seconds_left is a format string that receives the seconds as its first argument.
                lblTimeLeft.Text = String.Format(CmTray.Properties.Resources.Seconds_left, UpdatesManager.nUpdateSecondsLeft);
            }
        }
        #endregion

        #region Handler
        private void UpdatingForm_Load(object sender, System.EventArgs e)
        {
            RefreshProgress();
            timerRefresh.Start();
        }

        private void timerRefresh_Tick(object sender, System.EventArgs e)
        {
            RefreshProgress();
        }

        private void btnHide_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UpdatesManager.CancelUpdates();
            UpdatesManager.bGetNow = false;
            MainForm.ThisForm.RefreshTrayMenuEnableState();
            this.Close();
        }

        private void UpdatingForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            MainForm.xUpdatingForm = null;
            // Stopping the timer keeps its ticks from redrawing a form that has closed.
            timerRefresh.Stop();
        }
        #endregion
    }
}
