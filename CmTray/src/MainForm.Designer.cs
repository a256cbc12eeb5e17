namespace CmTray
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.niTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmsTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiChooseALanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiRunAtStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiCheckForUpdatesAutomatically = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCheckForUpdatesNow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiVisitValnotix = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiActivateNewFeature = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiBackups = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiDevices = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLoginout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timerRemind = new System.Windows.Forms.Timer(this.components);
            this.oGetUpdatesBgWorker = new System.ComponentModel.BackgroundWorker();
            this.oGetActivateUpdatesBgWorker = new System.ComponentModel.BackgroundWorker();
            this.cmsTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // niTray
            // 
            this.niTray.ContextMenuStrip = this.cmsTray;
            resources.ApplyResources(this.niTray, "niTray");
            this.niTray.BalloonTipClicked += new System.EventHandler(this.niTray_BalloonTipClicked);
            this.niTray.MouseClick += new System.Windows.Forms.MouseEventHandler(this.niTray_MouseClick);
            // 
            // cmsTray
            // 
            this.cmsTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiChooseALanguage,
            this.toolStripMenuItem1,
            this.tsmiRunAtStartup,
            this.toolStripMenuItem2,
            this.tsmiCheckForUpdatesAutomatically,
            this.tsmiCheckForUpdatesNow,
            this.toolStripMenuItem3,
            this.tsmiVisitValnotix,
            this.toolStripMenuItem4,
            this.tsmiActivateNewFeature,
            this.toolStripMenuItem5,
            this.tsmiBackups,
            this.toolStripMenuItem6,
            this.tsmiDevices,
            this.toolStripMenuItem7,
            this.tsmiPreferences,
            this.tsmiLoginout,
            this.toolStripMenuItem8,
            this.tsmiAbout,
            this.toolStripMenuItem9,
            this.tsmiExit});
            this.cmsTray.Name = "cmsTray";
            resources.ApplyResources(this.cmsTray, "cmsTray");
            // 
            // tsmiChooseALanguage
            // 
            this.tsmiChooseALanguage.Name = "tsmiChooseALanguage";
            resources.ApplyResources(this.tsmiChooseALanguage, "tsmiChooseALanguage");
            this.tsmiChooseALanguage.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.tsmiChooseALanguage_DropDownItemClicked);
            this.tsmiChooseALanguage.DropDownOpening += new System.EventHandler(this.tsmiChooseALanguage_DropDownOpening);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // tsmiRunAtStartup
            // 
            this.tsmiRunAtStartup.Name = "tsmiRunAtStartup";
            resources.ApplyResources(this.tsmiRunAtStartup, "tsmiRunAtStartup");
            this.tsmiRunAtStartup.Click += new System.EventHandler(this.tsmiRunAtStartup_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // tsmiCheckForUpdatesAutomatically
            // 
            this.tsmiCheckForUpdatesAutomatically.Name = "tsmiCheckForUpdatesAutomatically";
            resources.ApplyResources(this.tsmiCheckForUpdatesAutomatically, "tsmiCheckForUpdatesAutomatically");
            this.tsmiCheckForUpdatesAutomatically.Click += new System.EventHandler(this.tsmiCheckForUpdatesAutomatically_Click);
            // 
            // tsmiCheckForUpdatesNow
            // 
            this.tsmiCheckForUpdatesNow.Name = "tsmiCheckForUpdatesNow";
            resources.ApplyResources(this.tsmiCheckForUpdatesNow, "tsmiCheckForUpdatesNow");
            this.tsmiCheckForUpdatesNow.Click += new System.EventHandler(this.tsmiCheckForUpdatesNow_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // tsmiVisitValnotix
            // 
            this.tsmiVisitValnotix.Name = "tsmiVisitValnotix";
            resources.ApplyResources(this.tsmiVisitValnotix, "tsmiVisitValnotix");
            this.tsmiVisitValnotix.Click += new System.EventHandler(this.tsmiVisitValnotix_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // tsmiActivateNewFeature
            // 
            this.tsmiActivateNewFeature.Name = "tsmiActivateNewFeature";
            resources.ApplyResources(this.tsmiActivateNewFeature, "tsmiActivateNewFeature");
            this.tsmiActivateNewFeature.Click += new System.EventHandler(this.tsmiActivateNewFeature_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // tsmiBackups
            // 
            this.tsmiBackups.Name = "tsmiBackups";
            resources.ApplyResources(this.tsmiBackups, "tsmiBackups");
            this.tsmiBackups.Click += new System.EventHandler(this.tsmiBackup_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // tsmiDevices
            // 
            this.tsmiDevices.Name = "tsmiDevices";
            resources.ApplyResources(this.tsmiDevices, "tsmiDevices");
            this.tsmiDevices.Click += new System.EventHandler(this.tsmiDeviceProfile_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            // 
            // tsmiPreferences
            // 
            this.tsmiPreferences.Name = "tsmiPreferences";
            resources.ApplyResources(this.tsmiPreferences, "tsmiPreferences");
            this.tsmiPreferences.Click += new System.EventHandler(this.tsmiPreferences_Click);
            // 
            // tsmiLoginout
            // 
            this.tsmiLoginout.Name = "tsmiLoginout";
            resources.ApplyResources(this.tsmiLoginout, "tsmiLoginout");
            this.tsmiLoginout.Click += new System.EventHandler(this.tsmiLoginout_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
            // 
            // tsmiAbout
            // 
            this.tsmiAbout.Name = "tsmiAbout";
            resources.ApplyResources(this.tsmiAbout, "tsmiAbout");
            this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(this.toolStripMenuItem9, "toolStripMenuItem9");
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            resources.ApplyResources(this.tsmiExit, "tsmiExit");
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // timerRemind
            // 
            this.timerRemind.Interval = 60000;
            this.timerRemind.Tick += new System.EventHandler(this.timerRemind_Tick);
            // 
            // oGetUpdatesBgWorker
            // 
            this.oGetUpdatesBgWorker.WorkerSupportsCancellation = true;
            this.oGetUpdatesBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.oGetUpdatesBgWorker_DoWork);
            // 
            // oGetActivateUpdatesBgWorker
            // 
            this.oGetActivateUpdatesBgWorker.WorkerSupportsCancellation = true;
            this.oGetActivateUpdatesBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.oGetActivateUpdatesBgWorker_DoWork);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.cmsTray.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ContextMenuStrip cmsTray;
        private System.Windows.Forms.ToolStripMenuItem tsmiChooseALanguage;
        private System.Windows.Forms.ToolStripMenuItem tsmiRunAtStartup;
        private System.Windows.Forms.ToolStripMenuItem tsmiCheckForUpdatesAutomatically;
        private System.Windows.Forms.ToolStripMenuItem tsmiCheckForUpdatesNow;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem tsmiVisitValnotix;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem tsmiActivateNewFeature;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem tsmiBackups;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem tsmiDevices;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem tsmiPreferences;
        private System.Windows.Forms.ToolStripMenuItem tsmiLoginout;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem tsmiAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem tsmiExit;
        private System.Windows.Forms.NotifyIcon niTray;
        private System.Windows.Forms.Timer timerRemind;
        private System.ComponentModel.BackgroundWorker oGetUpdatesBgWorker;
        private System.ComponentModel.BackgroundWorker oGetActivateUpdatesBgWorker;
    }
}
