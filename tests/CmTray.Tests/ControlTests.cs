/*
 * Runs CmTray's managers against the ContentMgr control in process, with the device and the server
 * played by the sample folders that TestRegistry prepares. Each test gets a fresh fixture. The
 * constructor resets the registry and the folders and clears the chosen serial. Start initializes
 * the control on a message window and waits for its init message. Dispose shuts the control down
 * before freeing the window. Creating or deleting the device folder makes the control send
 * CM_DEVCHANGE to that window, and the tests wait for it before reloading the registry view.
 */
using System;
using System.Linq;
using CmTray;
using Xunit;

namespace CmTray.Tests
{
    /// <summary>
    /// CmTray on the stand-in of the control: the device and the server are the sample folders.
    /// </summary>
    public class ControlTests : IDisposable
    {
        /// <summary>
        /// InitCmc is given this window's handle, so the control's notifications arrive here, and
        /// the tests wait on them through WaitFor.
        /// </summary>
        readonly MessageWindow m_oWindow = new MessageWindow();

        public ControlTests()
        {
            TestRegistry.Reset();
            TestRegistry.ResetFolders();
            // This is a static shared by every test, so it is cleared to start each test with no
            // device chosen.
            GlobalManager.strDefaultSerialNo = null;
        }

        public void Dispose()
        {
            // The control is uninitialized before its window is disposed, so it no longer holds a
            // handle to a freed window.
            GlobalManager.UnInitCmc();
            m_oWindow.Dispose();
        }

        void Start()
        {
            GlobalManager.InitCmc(m_oWindow.Handle);
            // The registry is reloaded only after the control reports DLLM_INITDLL_PASS, so
            // DevicesRegistry sees what initialization wrote.
            m_oWindow.WaitFor(GlobalConstants.WM_CMCONTENTUPDATE, GlobalConstants.DLLM_INITDLL_PASS);
            DevicesRegistry.Reload();
        }

        [Fact]
        public void APluggedDeviceGetsAProfileAndIsChosen()
        {
            Start();
            // No device folder is plugged yet, so no profile exists.
            Assert.Empty(DevicesRegistry.DeviceProfiles);

            TestRegistry.PlugDevice();
            // After a plug, WaitFor returns 1; after a removal below, it returns 0.
            Assert.Equal(1, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_DEVCHANGE));
            // The control writes the new profile to the registry, and Reload brings it into
            // DeviceProfiles.
            DevicesRegistry.Reload();
            DevicesRegistry.DeviceProfileInfo dpi;
            Assert.True(DevicesRegistry.GetExistDevice(out dpi));
            Assert.Equal("SN-0001", dpi.strSerialNo);
            Assert.Equal("Road 500", dpi.strModelName);
            Assert.Equal(1u, dpi.nIsNew);
            // With no earlier choice (null from the constructor), the plugged device is chosen and
            // its serial is written back to strDefaultSerialNo.
            Assert.True(GlobalManager.CheckChoiceDevice(GlobalManager.strDefaultSerialNo, out GlobalManager.strDefaultSerialNo));
            Assert.True(GlobalManager.IsDeviceConnected());

            System.IO.Directory.Delete(TestRegistry.strDevice, true);
            Assert.Equal(0, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_DEVCHANGE));
            DevicesRegistry.Reload();
            Assert.False(GlobalManager.IsDeviceConnected());
            // After unplugging, the earlier choice is kept, so the serial is still SN-0001.
            Assert.True(GlobalManager.CheckChoiceDevice(GlobalManager.strDefaultSerialNo, out GlobalManager.strDefaultSerialNo));
            Assert.Equal("SN-0001", GlobalManager.strDefaultSerialNo);
        }

        [Fact]
        public void ACheckForUpdatesListsWhatTheServerHasNewer()
        {
            TestRegistry.PlugDevice();
            Start();
            // The null choice picks the plugged device, so updates are checked for SN-0001.
            GlobalManager.CheckChoiceDevice(null, out GlobalManager.strDefaultSerialNo);

            // GetUpdates stores its results in the registry, which is why DevicesRegistry is
            // reloaded before AllUpdatesManager gathers the server, device and purchasable groups
            // named by the mask.
            AllUpdatesManager.GetUpdates();
            DevicesRegistry.Reload();
            AllUpdatesManager.Reload((int)(AllUpdatesManager.UpdateMask.ServerUpdatingMask | AllUpdatesManager.UpdateMask.DevicesUpdatingMask
                | AllUpdatesManager.UpdateMask.ServerPurchasableMask));
            // These are the sorted download keys of everything the server has newer: the program,
            // the Road 500 firmware and two free maps.
            Assert.Equal(new[] { "cmapp:Valnotix Content Manager:1.1", "firmware:Road 500:2.0", "freemap:Europe:2025.1", "freemap:Oceania:1.0" },
                AllUpdatesManager.oUpdates.Select(d => d.oUi.strDownloadKey).OrderBy(k => k));
            // The versions read the same where the system's decimal point is a comma.
            System.Globalization.CultureInfo oCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                // Nothing is marked yet, so a reminder is due.
                Assert.True(AllUpdatesManager.IsRemindMe());

                DevicesRegistry.SetFirmwareNotRemind("SN-0001", "2.0");
                UpdatesRegistry.SetCmapVerNotRemind("1.1");
                // Once the offered firmware 2.0 and program 1.1 are marked not to remind,
                // IsRemindMe is false even though the free maps are still offered.
                Assert.False(AllUpdatesManager.IsRemindMe());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = oCulture;
            }
        }
    
        [Fact]
        public void ABackupIsMadeAndRestoredOnlyWhileTheDeviceIsPlugged()
        {
            TestRegistry.PlugDevice();
            Start();
            GlobalManager.CheckChoiceDevice(null, out GlobalManager.strDefaultSerialNo);
            string strInfo = System.IO.Path.Combine(TestRegistry.strDevice, "device.txt");
            string strBefore = System.IO.File.ReadAllText(strInfo);

            BackupsRegistry.BackupInfo bi = BackupsRegistry.Save();
            // strFolder is the path of a backup file, as File.Exists shows.
            Assert.True(System.IO.File.Exists(bi.strFolder));
            Assert.Equal("SN-0001", bi.strSerialNo);
            Assert.Equal("road 500", bi.strProfileName);

            // The device changes after the backup, and Restore must bring device.txt back exactly
            // as it was.
            System.IO.File.AppendAllText(strInfo, "map.Asia=1.0\n");
            Assert.Equal(0, BackupsRegistry.Restore(bi.strFolder));
            Assert.Equal(strBefore, System.IO.File.ReadAllText(strInfo));

            System.IO.Directory.Delete(TestRegistry.strDevice, true);
            Assert.Equal(0, m_oWindow.WaitFor(GlobalConstants.WM_CMNOTIFY, GlobalConstants.CM_DEVCHANGE));
            // With the device gone, Restore returns nonzero and the control posts
            // DLLM_RESTORE_BACKUP_FAIL.
            Assert.NotEqual(0, BackupsRegistry.Restore(bi.strFolder));
            m_oWindow.WaitFor(GlobalConstants.WM_CMCONTENTUPDATE, GlobalConstants.DLLM_RESTORE_BACKUP_FAIL);
            // The old backup file is deleted first, so the check below cannot be satisfied by a
            // leftover file when Save fails without a device.
            System.IO.File.Delete(bi.strFolder);
            Assert.False(System.IO.File.Exists(BackupsRegistry.Save().strFolder));
            m_oWindow.WaitFor(GlobalConstants.WM_CMCONTENTUPDATE, GlobalConstants.DLLM_SAVE_BACKUP_FAIL);
        }

        [Fact]
        public void TheDeviceWindowRenamesTheProfile()
        {
            TestRegistry.PlugDevice();
            Start();
            DevicesRegistry.Reload();
            using (DeviceForm oForm = new DeviceForm(DevicesRegistry.DeviceProfiles.Single()))
            {
                oForm.Show();
                // Private controls are fetched by field name, and the name is typed with padding
                // and capitals.
                TestRegistry.Field<System.Windows.Forms.TextBox>(oForm, "tbProfileName").Text = " Car ";
                TestRegistry.Field<System.Windows.Forms.Button>(oForm, "btnOK").PerformClick();
                Assert.True(oForm.IsDisposed || !oForm.Visible);
            }
            // The profile name is stored trimmed and in lower case.
            Assert.Equal("car", DevicesRegistry.DeviceProfiles.Single().strProfileName);
        }
    }
}
