/*
 * A dialog that lists the backups held in BackupsRegistry and lets the user create, restore or
 * remove them. On Load it reloads the registry and fills the list, and each list item's Tag
 * carries its BackupInfo, which the handlers cast back. Every button handler ends by clearing the
 * selection and calling DetectShowButtons, so the buttons follow the selection and whether a
 * device is connected. On close it clears MainForm.xBackupsForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace CmTray
{
    public class BackupsForm : System.Windows.Forms.Form
    {
        #region controls
        /// <summary>
        /// Single-selection details list, so the Restore and Remove handlers act on at most one
        /// BackupInfo taken from the item's Tag.
        /// </summary>
        private System.Windows.Forms.ListView lvBackups;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnBackup;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ColumnHeader chDate;
        private System.Windows.Forms.ColumnHeader chDevice;
        private System.Windows.Forms.ColumnHeader chFolder;

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region basic functions
        /// <summary>
        /// InitializeComponent in this form never assigns components, so the null check keeps this
        /// from throwing; base.Dispose still releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region initialize
        /// <summary>
        /// Text and layout come from the form's resources keyed by each control's name, and
        /// RefreshResources later looks them up with the same keys.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupsForm));
            this.lvBackups = new System.Windows.Forms.ListView();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnBackup = new System.Windows.Forms.Button();
            this.btnRestore = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.chDate = new System.Windows.Forms.ColumnHeader();
            this.chDevice = new System.Windows.Forms.ColumnHeader();
            this.chFolder = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvBackups
            // 
            this.lvBackups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                    this.chDate,
                    this.chDevice,
                    this.chFolder});
            this.lvBackups.FullRowSelect = true;
            this.lvBackups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.lvBackups, "lvBackups");
            this.lvBackups.MultiSelect = false;
            this.lvBackups.Name = "lvBackups";
            this.lvBackups.ShowGroups = false;
            this.lvBackups.ShowItemToolTips = true;
            this.lvBackups.UseCompatibleStateImageBehavior = false;
            this.lvBackups.View = System.Windows.Forms.View.Details;
            this.lvBackups.SelectedIndexChanged += new System.EventHandler(this.lvBackups_SelectedIndexChanged);
            // 
            // chDate
            // 
            resources.ApplyResources(this.chDate, "chDate");
            // 
            // chDevice
            // 
            resources.ApplyResources(this.chDevice, "chDevice");
            // 
            // chFolder
            // 
            resources.ApplyResources(this.chFolder, "chFolder");
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnBackup
            // 
            resources.ApplyResources(this.btnBackup, "btnBackup");
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.UseVisualStyleBackColor = true;
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // btnRestore
            // 
            resources.ApplyResources(this.btnRestore, "btnRestore");
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // BackupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnRestore);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lvBackups);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "BackupsForm";
            this.Load += new System.EventHandler(this.BackupForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BackupForm_FormClosed);
            this.ResumeLayout(false);

        }
        #endregion

        #region Constructors
        public BackupsForm()
        {
            InitializeComponent();
        }
        #endregion

        #region GUI resource
        /// <summary>
        /// Reapplies localized resources to the live form; each control's Name must equal its
        /// resource key.
        /// </summary>
        public void RefreshResources()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(this.GetType());

            // Clear collection and re-collect Components for localization
            foreach (Control control in Controls)
            {
                resources.ApplyResources(control, control.Name);
                if (control == lvBackups)
                {
                    // Column headers sit outside Controls, so their text is set by position, and
                    // 0, 1, 2 must match the date, device, folder order added in
                    // InitializeComponent.
                    lvBackups.Columns[0].Text = CmTray.Properties.Resources.Date;
                    lvBackups.Columns[1].Text = CmTray.Properties.Resources.Device;
                    lvBackups.Columns[2].Text = CmTray.Properties.Resources.Folder;
                }
            }
            resources.ApplyResources(this, "$this");
        }
        #endregion

        #region View Operations
        /// <summary>
        /// Refresh the list view contorl
        /// </summary>
        private void RefreshListView()
        {
            // Clear all lv items
            lvBackups.Items.Clear();

            // Reset for every item, so a backup whose serial is not registered gets an empty
            // Device cell instead of the previous row's name.
            string strDeviceName = "";
            foreach (BackupsRegistry.BackupInfo bi in BackupsRegistry.Backups)
            {
                ListViewItem lvItem = new ListViewItem();
                lvItem.Tag = bi;

                lvItem.Text = bi.strDate;  // Date

                DevicesRegistry.DeviceProfileInfo dpi;
                bool bRet;
                strDeviceName = "";
                // The Device column shows the profile name found by the backup's serial number,
                // not the serial itself.
                bRet = DevicesRegistry.GetDevice(bi.strSerialNo, out dpi);
                if (bRet)
                {
                    strDeviceName = dpi.strProfileName;
                }
                lvItem.SubItems.Add(strDeviceName); // Device Serial No.
                lvItem.SubItems.Add(bi.strFolder);  // Backup folder
                lvBackups.Items.Add(lvItem);
            }
        }
        #endregion

        #region Handler
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// After confirmation, BackupsRegistry.Save produces the new BackupInfo, and the new row is
        /// appended directly instead of rebuilding the whole list.
        /// </summary>
        private void btnBackup_Click(object sender, System.EventArgs e)
        {
            DialogResult result = MessageBox.Show(CmTray.Properties.Resources.Backup_tip,
                CmTray.Properties.Resources.Valnotix_Content_Manager, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                BackupsRegistry.BackupInfo bi = BackupsRegistry.Save();
                // Success is judged only by a file existing at strFolder, so that field holds a
                // file path; if there is no such file, nothing is recorded.
                if (File.Exists(bi.strFolder))
                {
                    // Kept in both the in-memory Backups list and the registry, so the next Load
                    // shows the same entry.
                    BackupsRegistry.Backups.Add(bi);
                    BackupsRegistry.Add(ref bi);

                    // Add lv item
                    ListViewItem lvItem = new ListViewItem();
                    lvItem.Tag = bi;
                    lvItem.Text = bi.strDate;  // Date
                    // Unlike RefreshListView, this row takes the device name from
                    // bi.strProfileName rather than a DevicesRegistry lookup.
                    lvItem.SubItems.Add(bi.strProfileName); // Device
                    lvItem.SubItems.Add(bi.strFolder);  // Backup folder
                    lvBackups.Items.Add(lvItem);
                }
                else
                {
                    MessageBox.Show(CmTray.Properties.Resources.Backup_failed,
                        CmTray.Properties.Resources.Valnotix_Content_Manager);
                }
            }

            // With no selection, DetectShowButtons leaves Restore and Remove disabled.
            lvBackups.SelectedItems.Clear();
            DetectShowButtons();
        }

        /// <summary>
        /// Works on the first selected row only, and the restore runs only after the user confirms.
        /// </summary>
        private void btnRestore_Click(object sender, System.EventArgs e)
        {
            if (lvBackups.SelectedItems.Count == 0)
            {
                return;
            }

            // Get tag item
            ListViewItem lvItem = lvBackups.SelectedItems[0]; // Select first one
            if (lvItem == null)
            {
                return;
            }

            DialogResult result = MessageBox.Show(CmTray.Properties.Resources.Restore_tip,
                CmTray.Properties.Resources.Valnotix_Content_Manager, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                BackupsRegistry.BackupInfo bi = (BackupsRegistry.BackupInfo)lvItem.Tag;
                string strFolder = bi.strFolder;
                int nRet = 0;

                nRet = BackupsRegistry.Restore(strFolder);

                // Restore returns 0 for success; any other value is reported as a failure.
                if (nRet == 0)
                {
                    MessageBox.Show(CmTray.Properties.Resources.Restored_successfully,
                        CmTray.Properties.Resources.Valnotix_Content_Manager);
                }
                else
                {
                    MessageBox.Show(CmTray.Properties.Resources.Restore_Failed,
                        CmTray.Properties.Resources.Valnotix_Content_Manager);
                }
            }

            lvBackups.SelectedItems.Clear();
            DetectShowButtons();
        }

        /// <summary>
        /// Removes the selected backup from the in-memory list, the list view and the registry,
        /// then deletes its file if one still exists at strFolder.
        /// </summary>
        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            DialogResult result = DialogResult.None;
            result = MessageBox.Show(CmTray.Properties.Resources.Backup_remove_tip,
                CmTray.Properties.Resources.Valnotix_Content_Manager,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                string strFilePath = null;

                int nCnt = lvBackups.Items.Count;
                // Walks backward so that RemoveAt(i) only shifts rows already visited. For
                // example, with three rows and row 1 selected, row 2 is checked first, then row 1
                // is removed and row 0 stays at index 0.
                for (int i = (nCnt - 1); i >= 0; i--)
                {
                    ListViewItem lvItem = lvBackups.Items[i];
                    if (lvItem.Selected == true)
                    {
                        BackupsRegistry.BackupInfo bi = (BackupsRegistry.BackupInfo)lvItem.Tag;
                        strFilePath = bi.strFolder;

                        BackupsRegistry.Backups.Remove(bi);
                        lvBackups.Items.RemoveAt(i);                // Remove ListViewItem
                        BackupsRegistry.Remove(strFilePath);  // Remove Registry item

                        // Remove backup file in the file system
                        if (System.IO.File.Exists(strFilePath))
                        {
                            System.IO.File.Delete(strFilePath);
                        }
                    }
                }

            }

            lvBackups.SelectedItems.Clear();
            DetectShowButtons();
        }
        #endregion

        #region misc
        /// <summary>
        /// BackupsRegistry.Load must run before RefreshListView, which reads
        /// BackupsRegistry.Backups.
        /// </summary>
        private void BackupForm_Load(object sender, System.EventArgs e)
        {
            // It has Visible = false, but has moved at out of the screen.            
            this.Visible = true;

            BackupsRegistry.Load();
            RefreshListView();

            DetectShowButtons();
        }

        /// <summary>
        /// Change selection status, detect and show buttons
        /// </summary>
        private void lvBackups_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DetectShowButtons();
        }

        /// <summary>
        /// Detect Device is connected and show buttons appropriately
        /// </summary>
        public void DetectShowButtons()
        {
            // Disable all buttons
            btnBackup.Enabled = false;
            // Every button starts disabled and is re-enabled below only when its condition holds,
            // so no earlier state is carried over.
            btnRestore.Enabled = false;
            btnRemove.Enabled = false;

            // Device is connected? show all -> btnBackup
            if (GlobalManager.IsDeviceConnected())
            {
                btnBackup.Enabled = true;
            }

            // If no profile is selected, return
            if (lvBackups.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem lvItem = lvBackups.SelectedItems[0];// Select first one
            if (lvItem == null)
            {
                return;
            }

            // Device is connected? show all -> btnRestore
            if (GlobalManager.IsDeviceConnected())
            {
                DevicesRegistry.DeviceProfileInfo dpi;
                string strItemsModelName = null; // Selected list items
                string strDefaultModelName = null; // Default global device manager
                bool bRet;

                // The backup's serial and the default serial are each resolved to a registered
                // model name; a name stays null when its serial is not registered.
                bRet = DevicesRegistry.GetDevice(((BackupsRegistry.BackupInfo)lvItem.Tag).strSerialNo, out dpi);
                if (bRet)
                {
                    strItemsModelName = dpi.strModelName;
                }

                bRet = DevicesRegistry.GetDevice(GlobalManager.strDefaultSerialNo, out dpi);
                if (bRet)
                {
                    strDefaultModelName = dpi.strModelName;
                }

                // Restore is enabled only when both names resolve and match. For example, a backup
                // from a serial of model X with a default device also of model X enables Restore,
                // even though the serials differ.
                if ((strItemsModelName != null) && (strDefaultModelName != null))
                {
                    if (strItemsModelName == strDefaultModelName) // Same device?
                    {
                        btnRestore.Enabled = true;
                    }
                }
            }

            // Always show all -> btnRemove
            btnRemove.Enabled = true;
        }

        /// <summary>
        /// Clear Form reference of the MainForm
        /// </summary>
        private void BackupForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Clears the reference MainForm keeps to this window, so it does not point at a closed
            // form.
            MainForm.xBackupsForm = null;
        }
        #endregion
    }
}
