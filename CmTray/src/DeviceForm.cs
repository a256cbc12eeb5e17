/*
 * Edits the profile name of one device and shows its model, serial number and firmware read-only,
 * all taken from the DeviceProfileInfo passed to the constructor. The fields are filled on Load.
 * OK writes a changed name through DevicesRegistry.UpdateName, keyed by the serial number, then
 * reloads DevicesRegistry and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CmTray
{
    /// <summary>
    /// One device profile: its name, which can be changed, its model, serial number and firmware.
    /// </summary>
    public class DeviceForm : System.Windows.Forms.Form
    {
        #region controls
        private System.Windows.Forms.Label lblProfileName;
        private System.Windows.Forms.TextBox tbProfileName;
        private System.Windows.Forms.Label lblModel;
        private System.Windows.Forms.Label lblModelValue;
        private System.Windows.Forms.Label lblSerialNo;
        private System.Windows.Forms.Label lblSerialNoValue;
        private System.Windows.Forms.Label lblFirmware;
        private System.Windows.Forms.Label lblFirmwareValue;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceForm));
            this.lblProfileName = new System.Windows.Forms.Label();
            this.tbProfileName = new System.Windows.Forms.TextBox();
            this.lblModel = new System.Windows.Forms.Label();
            this.lblModelValue = new System.Windows.Forms.Label();
            this.lblSerialNo = new System.Windows.Forms.Label();
            this.lblSerialNoValue = new System.Windows.Forms.Label();
            this.lblFirmware = new System.Windows.Forms.Label();
            this.lblFirmwareValue = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProfileName
            // 
            resources.ApplyResources(this.lblProfileName, "lblProfileName");
            this.lblProfileName.Name = "lblProfileName";
            // 
            // tbProfileName
            // 
            resources.ApplyResources(this.tbProfileName, "tbProfileName");
            this.tbProfileName.Name = "tbProfileName";
            // 
            // lblModel
            // 
            resources.ApplyResources(this.lblModel, "lblModel");
            this.lblModel.Name = "lblModel";
            // 
            // lblModelValue
            // 
            resources.ApplyResources(this.lblModelValue, "lblModelValue");
            this.lblModelValue.Name = "lblModelValue";
            // 
            // lblSerialNo
            // 
            resources.ApplyResources(this.lblSerialNo, "lblSerialNo");
            this.lblSerialNo.Name = "lblSerialNo";
            // 
            // lblSerialNoValue
            // 
            resources.ApplyResources(this.lblSerialNoValue, "lblSerialNoValue");
            this.lblSerialNoValue.Name = "lblSerialNoValue";
            // 
            // lblFirmware
            // 
            resources.ApplyResources(this.lblFirmware, "lblFirmware");
            this.lblFirmware.Name = "lblFirmware";
            // 
            // lblFirmwareValue
            // 
            resources.ApplyResources(this.lblFirmwareValue, "lblFirmwareValue");
            this.lblFirmwareValue.Name = "lblFirmwareValue";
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
            // DeviceForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblFirmwareValue);
            this.Controls.Add(this.lblFirmware);
            this.Controls.Add(this.lblSerialNoValue);
            this.Controls.Add(this.lblSerialNo);
            this.Controls.Add(this.lblModelValue);
            this.Controls.Add(this.lblModel);
            this.Controls.Add(this.tbProfileName);
            this.Controls.Add(this.lblProfileName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceForm";
            this.Load += new System.EventHandler(this.DeviceForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// The profile shown; its serial number is the key UpdateName uses, and its name is what
        /// the edited text is compared with.
        /// </summary>
        private DevicesRegistry.DeviceProfileInfo m_oDevice;

        #region Constructors
        public DeviceForm(DevicesRegistry.DeviceProfileInfo oDevice)
        {
            InitializeComponent();
            m_oDevice = oDevice;
            // Pressing Enter in the name box triggers btnOK_Click.
            this.AcceptButton = btnOK;
        }
        #endregion

        #region Handler
        private void DeviceForm_Load(object sender, System.EventArgs e)
        {
            // Filled on Load rather than in the constructor, from the profile held in m_oDevice.
            tbProfileName.Text = m_oDevice.strProfileName;
            lblModelValue.Text = m_oDevice.strModelName;
            lblSerialNoValue.Text = m_oDevice.strSerialNo;
            lblFirmwareValue.Text = m_oDevice.strFirmVer;
        }

        /// <summary>
        /// A changed name goes through DevicesRegistry.UpdateName, which refuses an empty name or
        /// one that another profile has; then the window stays.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // The text is trimmed before comparing, so "Home " against a stored "Home" counts as
            // unchanged, and the window just closes without touching the registry.
            string strName = tbProfileName.Text.Trim();
            if (strName != m_oDevice.strProfileName)
            {
                if (!DevicesRegistry.UpdateName(m_oDevice.strSerialNo, strName))
                {
                    MessageBox.Show(CmTray.Properties.Resources.Profile_name_invalid, CmTray.Properties.Resources.Valnotix_Content_Manager);
                    return;
                }
                // Reached only after a successful update; a refused name returned above, leaving
                // the text in place for the user to correct.
                DevicesRegistry.Reload();
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
