/*
 * A dialog listing the device profiles in DevicesRegistry, with an icon on connected devices. Load
 * reloads the registry and RefreshListView rebuilds the rows, each tagged with its
 * DeviceProfileInfo. DetectShowButtons enables Remove only for a selection with no connected
 * device. Double-clicking opens the first selected profile in DeviceForm and then rebuilds the
 * list. Closing clears MainForm.xDevicesForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CmTray
{
    public class DevicesForm : System.Windows.Forms.Form
    {
        #region Controls
        private System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ColumnHeader chProfileName;
        private System.Windows.Forms.ColumnHeader chDevice;
        private System.Windows.Forms.ColumnHeader chSerialNo;
        private System.Windows.Forms.Button btnRemove;
        /// <summary>
        /// Holds a single image keyed "Connected.bmp" at index 0, used as the row icon for
        /// connected profiles.
        /// </summary>
        private System.Windows.Forms.ImageList ilDevices;
        private System.ComponentModel.IContainer components;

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
        /// <summary>
        /// The components container owns ilDevices, so Dispose releases the image list with the
        /// form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevicesForm));
            this.lvDevices = new System.Windows.Forms.ListView();
            this.chProfileName = new System.Windows.Forms.ColumnHeader();
            this.chDevice = new System.Windows.Forms.ColumnHeader();
            this.chSerialNo = new System.Windows.Forms.ColumnHeader();
            this.ilDevices = new System.Windows.Forms.ImageList(this.components);
            this.btnClose = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvDevices
            // 
            this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chProfileName,
            this.chDevice,
            this.chSerialNo});
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.lvDevices, "lvDevices");
            this.lvDevices.Name = "lvDevices";
            this.lvDevices.ShowGroups = false;
            this.lvDevices.SmallImageList = this.ilDevices;
            this.lvDevices.UseCompatibleStateImageBehavior = false;
            this.lvDevices.View = System.Windows.Forms.View.Details;
            this.lvDevices.SelectedIndexChanged += new System.EventHandler(this.lvDevices_SelectedIndexChanged);
            this.lvDevices.DoubleClick += new System.EventHandler(this.lvDevices_DoubleClick);
            // 
            // chProfileName
            // 
            resources.ApplyResources(this.chProfileName, "chProfileName");
            // 
            // chDevice
            // 
            resources.ApplyResources(this.chDevice, "chDevice");
            // 
            // chSerialNo
            // 
            resources.ApplyResources(this.chSerialNo, "chSerialNo");
            // 
            // ilDevices
            // 
            this.ilDevices.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilDevices.ImageStream")));
            this.ilDevices.TransparentColor = System.Drawing.Color.Transparent;
            this.ilDevices.Images.SetKeyName(0, "Connected.bmp");
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Tag = "";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // DevicesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lvDevices);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DevicesForm";
            this.Load += new System.EventHandler(this.DevicesForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DevicesForm_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        public DevicesForm()
        {
            InitializeComponent();
        }
        #endregion

        #region GUI resource
        public void RefreshResources()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(this.GetType());

            // Clear collection and re-collect Components for localization
            foreach (Control control in Controls)
            {
                resources.ApplyResources(control, control.Name);
                if (control == lvDevices)
                {
                    // Headers are set by position, which must match the profile name, device,
                    // serial number order added in InitializeComponent.
                    lvDevices.Columns[0].Text = CmTray.Properties.Resources.Profile_name;
                    lvDevices.Columns[1].Text = CmTray.Properties.Resources.Device;
                    lvDevices.Columns[2].Text = CmTray.Properties.Resources.Serial_number;
                }
            }
            resources.ApplyResources(this, "$this");
        }
        #endregion

        #region View Operations
        /// <summary>
        /// Rows are rebuilt from DeviceProfiles. Clearing the items drops the selection, so
        /// DetectShowButtons runs at the end to disable Remove.
        /// </summary>
        public void RefreshListView()
        {
            // Clear all lv items
            lvDevices.Items.Clear();

            foreach (DevicesRegistry.DeviceProfileInfo dpi in DevicesRegistry.DeviceProfiles)
            {
                ListViewItem lvItem = new ListViewItem();
                lvItem.Tag = dpi;
                lvItem.Text = dpi.strProfileName;
                lvItem.SubItems.Add(dpi.strModelName);
                lvItem.SubItems.Add(dpi.strSerialNo);
                // Only connected profiles get image 0; other rows keep the default index and show
                // no icon.
                if (dpi.nIsConnected > 0)
                {
                    lvItem.ImageIndex = 0;
                }
                this.lvDevices.Items.Add(lvItem);
            }

            DetectShowButtons();
        }

        /// <summary>
        /// Scans from the last row and stops at the first checked one; an empty list returns false.
        /// </summary>
        private bool IsExistCheckedItem()
        {
            bool bRet = false;

            int nCnt = lvDevices.Items.Count;
            for (int i = (nCnt - 1); i >= 0; i--)
            {
                ListViewItem lvItem = lvDevices.Items[i];
                if (lvItem.Checked == true)
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }
        #endregion

        #region Handler
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void DevicesForm_Load(object sender, System.EventArgs e)
        {
            // It has Visible = false, but has moved at out of the screen.
            this.Visible = true;

            // The registry is reloaded before RefreshListView reads
            // DevicesRegistry.DeviceProfiles.
            DevicesRegistry.Reload(); // Get settings from the Registry.
            RefreshListView();
        }

        private void DevicesForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            MainForm.xDevicesForm = null;
        }
        #endregion

        /// <summary>
        /// MultiSelect is not turned off for lvDevices, so one confirmation can remove several
        /// profiles. The backward walk keeps the indices of rows not yet visited valid while
        /// RemoveAt shifts later rows. Each profile is dropped from the in-memory list, the list
        /// view and the registry by serial number.
        /// </summary>
        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            DialogResult result = DialogResult.None;
            result = MessageBox.Show(CmTray.Properties.Resources.Profile_remove_tip,
                CmTray.Properties.Resources.Valnotix_Content_Manager,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                string strDelKey = null;
                int nCnt = lvDevices.Items.Count;

                for (int i = (nCnt - 1); i >= 0; i--)
                {
                    ListViewItem lvItem = lvDevices.Items[i];
                    if (lvItem.Selected == true)
                    {
                        DevicesRegistry.DeviceProfileInfo dpi = (DevicesRegistry.DeviceProfileInfo)lvItem.Tag;
                        strDelKey = dpi.strSerialNo;

                        DevicesRegistry.DeviceProfiles.Remove(dpi); // profile
                        lvDevices.Items.RemoveAt(i);      // ListViewItem
                        DevicesRegistry.Remove(strDelKey); // Reg item
                    }
                }

            }

            lvDevices.SelectedItems.Clear();
            DetectShowButtons();
        }

        private void lvDevices_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DetectShowButtons();
        }

        /// <summary>
        /// Every selected item decides: Remove is enabled when none of those profiles' devices is
        /// connected.
        /// </summary>
        public void DetectShowButtons()
        {
            // If no profile is selected, do not enable btnRemove
            if (lvDevices.SelectedItems.Count == 0)
            {
                btnRemove.Enabled = false;
                return;
            }

            // One connected device anywhere in the selection disables Remove. For example, with
            // three rows selected and the second one connected, the loop returns at the second
            // row.
            foreach (ListViewItem lvItem in lvDevices.SelectedItems)
            {
                if (((DevicesRegistry.DeviceProfileInfo)lvItem.Tag).nIsConnected > 0) // Connected Device
                {
                    btnRemove.Enabled = false;
                    return;
                }
            }
            
            btnRemove.Enabled = true; // Not connected: enable btnRemove
        }

        /// <summary>
        /// Opens a modal DeviceForm on the first selected profile. It is disposed explicitly
        /// because ShowDialog does not dispose the form when it closes. RefreshListView then shows
        /// any changes.
        /// </summary>
        private void lvDevices_DoubleClick(object sender, System.EventArgs e)
        {
            if (lvDevices.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem lvItem = lvDevices.SelectedItems[0]; // Select first one
            if (lvItem == null)
            {
                return;
            }

            DevicesRegistry.DeviceProfileInfo dpi = (DevicesRegistry.DeviceProfileInfo)lvItem.Tag;

            DeviceForm deviceForm = new DeviceForm(dpi);
            deviceForm.Text = CmTray.Properties.Resources.Device_Profile;
            deviceForm.WindowState = FormWindowState.Normal;
            deviceForm.ShowDialog();
            deviceForm.Dispose();

            // Rebuilding the list also clears the selection and recomputes the buttons.
            RefreshListView();
        }
    }
}
