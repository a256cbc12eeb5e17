/*
 * Fills a check-box list with every update in AllUpdatesManager.oUpdates. Firmware entries come
 * ahead of the rest, and each row is tagged with its UpdatingDetail so the buttons can read it
 * back. Load sets the column headings and fills the list with all rows checked, and each later
 * check change re-decides whether Get now is enabled. Get now rebuilds CurrentUpdatesManager's
 * queue from the checked rows, closes the form and calls MainForm.ThisForm.OnGetNow. Not remind
 * records the server version of every listed firmware or CmApp row, checked or not, and closing by
 * any route clears MainForm.xUpdatesForm and refreshes the tray menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// The updates that the last check found (AllUpdatesManager.oUpdates), firmware first, each with a
    /// check box. Get now queues the checked ones and starts them.
    /// </summary>
    public class UpdatesForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.ListView lvUpdates;
        private System.Windows.Forms.ColumnHeader chDevice;
        private System.Windows.Forms.ColumnHeader chItem;
        private System.Windows.Forms.ColumnHeader chInstalled;
        private System.Windows.Forms.ColumnHeader chNew;
        private System.Windows.Forms.ColumnHeader chSize;
        private System.Windows.Forms.Button btnGetNow;
        private System.Windows.Forms.Button btnNotRemind;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatesForm));
            this.lvUpdates = new System.Windows.Forms.ListView();
            this.chDevice = new System.Windows.Forms.ColumnHeader();
            this.chItem = new System.Windows.Forms.ColumnHeader();
            this.chInstalled = new System.Windows.Forms.ColumnHeader();
            this.chNew = new System.Windows.Forms.ColumnHeader();
            this.chSize = new System.Windows.Forms.ColumnHeader();
            this.btnGetNow = new System.Windows.Forms.Button();
            this.btnNotRemind = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvUpdates
            // 
            this.lvUpdates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDevice,
            this.chItem,
            this.chInstalled,
            this.chNew,
            this.chSize});
            resources.ApplyResources(this.lvUpdates, "lvUpdates");
            this.lvUpdates.Name = "lvUpdates";
            this.lvUpdates.CheckBoxes = true;
            this.lvUpdates.FullRowSelect = true;
            this.lvUpdates.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvUpdates.MultiSelect = false;
            this.lvUpdates.UseCompatibleStateImageBehavior = false;
            this.lvUpdates.View = System.Windows.Forms.View.Details;
            this.lvUpdates.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvUpdates_ItemChecked);
            // 
            // chDevice
            // 
            resources.ApplyResources(this.chDevice, "chDevice");
            // 
            // chItem
            // 
            resources.ApplyResources(this.chItem, "chItem");
            // 
            // chInstalled
            // 
            resources.ApplyResources(this.chInstalled, "chInstalled");
            // 
            // chNew
            // 
            resources.ApplyResources(this.chNew, "chNew");
            // 
            // chSize
            // 
            resources.ApplyResources(this.chSize, "chSize");
            // 
            // btnGetNow
            // 
            resources.ApplyResources(this.btnGetNow, "btnGetNow");
            this.btnGetNow.Name = "btnGetNow";
            this.btnGetNow.UseVisualStyleBackColor = true;
            this.btnGetNow.Click += new System.EventHandler(this.btnGetNow_Click);
            // 
            // btnNotRemind
            // 
            resources.ApplyResources(this.btnNotRemind, "btnNotRemind");
            this.btnNotRemind.Name = "btnNotRemind";
            this.btnNotRemind.UseVisualStyleBackColor = true;
            this.btnNotRemind.Click += new System.EventHandler(this.btnNotRemind_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // UpdatesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnNotRemind);
            this.Controls.Add(this.btnGetNow);
            this.Controls.Add(this.lvUpdates);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatesForm";
            this.Load += new System.EventHandler(this.UpdatesForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdatesForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        public UpdatesForm()
        {
            InitializeComponent();
        }
        #endregion

        #region GUI resource
        public void RefreshResources()
        {
            LanguagesManager.ApplyFormResources(this);
            // The column headings come from Properties.Resources, not the form's own resources, so
            // they are set again after the form's resources are applied.
            SetColumnTexts();
        }
        #endregion

        #region View Operations
        private void SetColumnTexts()
        {
            lvUpdates.Columns[0].Text = CmTray.Properties.Resources.Device;
            lvUpdates.Columns[1].Text = CmTray.Properties.Resources.Item;
            lvUpdates.Columns[2].Text = CmTray.Properties.Resources.Installed_version;
            lvUpdates.Columns[3].Text = CmTray.Properties.Resources.New_version;
            lvUpdates.Columns[4].Text = CmTray.Properties.Resources.Size;
        }

        private void RefreshListView()
        {
            // Clearing first means a second fill replaces the rows instead of appending
            // duplicates.
            lvUpdates.Items.Clear();
            // Firmware first, the rest in the order the check found them (OrderBy keeps that order).
            foreach (AllUpdatesManager.UpdatingDetail oDetail in AllUpdatesManager.oUpdates.OrderBy(d => d.oUi.nGroupId != (int)UpdatesManager.UpdatingGroup.PndFirmware))
            {
                // When DevicesRegistry has no profile for the row's serial, the device column
                // falls back to this resource text instead of staying empty.
                string strDeviceName = CmTray.Properties.Resources.Valnotix_Content_Manager;
                DevicesRegistry.DeviceProfileInfo dpi;
                if (DevicesRegistry.GetDevice(oDetail.strSerialNo, out dpi))
                {
                    strDeviceName = dpi.strProfileName;
                }
                ListViewItem lvItem = new ListViewItem(strDeviceName);
                // Both button handlers cast Tag back to UpdatingDetail, so every row added here
                // must carry one.
                lvItem.Tag = oDetail;
                lvItem.SubItems.Add(oDetail.oUi.strName);
                lvItem.SubItems.Add(oDetail.oUi.strLocalVer);
                lvItem.SubItems.Add(oDetail.oUi.strServerVer);
                // The size is shown as the bare number from oUi.nSize, formatted in the current
                // culture and with no unit.
                lvItem.SubItems.Add(oDetail.oUi.nSize.ToString());
                // Rows start checked, so pressing Get now without changes queues every listed
                // update.
                lvItem.Checked = true;
                lvUpdates.Items.Add(lvItem);
            }
            // This covers the first fill, including an empty list, which leaves Get now disabled;
            // later changes are handled by lvUpdates_ItemChecked.
            btnGetNow.Enabled = (lvUpdates.CheckedItems.Count > 0);
        }
        #endregion

        #region Handler
        private void UpdatesForm_Load(object sender, System.EventArgs e)
        {
            SetColumnTexts();
            RefreshListView();
        }

        private void lvUpdates_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
        {
            btnGetNow.Enabled = (lvUpdates.CheckedItems.Count > 0);
        }

        private void btnGetNow_Click(object sender, System.EventArgs e)
        {
            CurrentUpdatesManager.Init();
            // The selected serial is set after Init and before any Add, so it is in place when the
            // queue is filled.
            CurrentUpdatesManager.strSelSerialNo = GlobalManager.strDefaultSerialNo;
            foreach (ListViewItem lvItem in lvUpdates.CheckedItems)
            {
                AllUpdatesManager.UpdatingDetail oDetail = (AllUpdatesManager.UpdatingDetail)lvItem.Tag;
                // Rows are added in list order, so firmware entries are queued ahead of the
                // others.
                CurrentUpdatesManager.Add(oDetail.strSerialNo, oDetail.oUi);
            }
            // Close raises FormClosed, which clears MainForm.xUpdatesForm and refreshes the tray
            // menu before OnGetNow runs.
            this.Close();
            MainForm.ThisForm.OnGetNow();
        }

        /// <summary>
        /// Keeps the listed firmware and program versions as "not remind", so IsRemindMe stays
        /// quiet about them.
        /// </summary>
        private void btnNotRemind_Click(object sender, System.EventArgs e)
        {
            // This loop goes over all rows, not only the checked ones.
            foreach (ListViewItem lvItem in lvUpdates.Items)
            {
                AllUpdatesManager.UpdatingDetail oDetail = (AllUpdatesManager.UpdatingDetail)lvItem.Tag;
                if (oDetail.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.PndFirmware)
                {
                    // A firmware row is recorded per device, keyed by its serial together with the
                    // server version.
                    DevicesRegistry.SetFirmwareNotRemind(oDetail.strSerialNo, oDetail.oUi.strServerVer);
                }
                else if (oDetail.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.CmApp)
                {
                    // A CmApp row is recorded by version alone; rows of any other group are not
                    // recorded at all.
                    UpdatesRegistry.SetCmapVerNotRemind(oDetail.oUi.strServerVer);
                }
            }
            this.Close();
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void UpdatesForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            MainForm.xUpdatesForm = null;
            MainForm.ThisForm.RefreshTrayMenuEnableState();
        }
        #endregion
    }
}
