/*
 * Exercises the registry-backed stores DevicesRegistry, UpdatesRegistry, PreferencesRegistry,
 * BackupsRegistry and RedirectConfig without starting the control. Keys are written through
 * TestRegistry helpers or the registry API directly. Each test starts from TestRegistry.Reset.
 * These stores keep their data in static members, so a test calls Reload or Load after each write
 * it wants to see. Some tests load twice to show that a second load replaces the lists rather than
 * adding duplicates. The two window tests reach private controls by field name and call the forms'
 * refresh methods directly.
 */
using System.Linq;
using Microsoft.Win32;
using CmTray;
using Xunit;

namespace CmTray.Tests
{
    public class RegistryTests
    {
        public RegistryTests()
        {
            TestRegistry.Reset();
        }

        [Fact]
        public void DevicesLoadReadsProfilesMapsAndPicksTheConnectedDevice()
        {
            // The fourth argument marks a device as connected: SN2 has 1, and it is the one
            // GetExistDevice returns below.
            TestRegistry.AddDevice("road 500", "SN1", "R500", 0, "Firmware|1|1.0|2.0|100|fw-key", new[] { "Europe|1|1.0|2.0|50|eu-key" });
            TestRegistry.AddDevice("road 700", "SN2", "R700", 1, "", null, new[] { "Asia|1|0|1.0|70|as-key" });
            DevicesRegistry.Reload();
            // After two reloads there are still two profiles, so a reload replaces the list
            // instead of appending to it.
            DevicesRegistry.Reload();

            Assert.Equal(2, DevicesRegistry.DeviceProfiles.Count);
            DevicesRegistry.DeviceProfileInfo dpi;
            Assert.True(DevicesRegistry.GetDevice("SN1", out dpi));
            Assert.Equal("road 500", dpi.strProfileName);
            // The firmware line lands in oUiFirmware under the software group, with its last field
            // as the download key.
            Assert.Equal(DevicesRegistry.GROUP_PND_SOFTWARE, dpi.oUiFirmware.nGroupId);
            Assert.Equal("fw-key", dpi.oUiFirmware.strDownloadKey);
            Assert.Equal(DevicesRegistry.GROUP_FREE_MAP, dpi.aFreeMaps.Single().nGroupId);

            // The connected profile is both the existing device and the default.
            Assert.True(DevicesRegistry.GetExistDevice(out dpi));
            Assert.Equal("SN2", dpi.strSerialNo);
            Assert.Equal(DevicesRegistry.GROUP_PURCHASED_MAP, dpi.aPurchasedMaps.Single().nGroupId);
            Assert.True(DevicesRegistry.GetDefaultDevice(out dpi));
            Assert.Equal("SN2", dpi.strSerialNo);
            // An empty serial matches no profile.
            Assert.False(DevicesRegistry.GetDevice("", out dpi));
        }

        [Fact]
        public void WithNoDeviceConnectedTheFirstProfileIsTheDefault()
        {
            DevicesRegistry.DeviceProfileInfo dpi;
            // With no profiles at all, there is no default device.
            Assert.False(DevicesRegistry.GetDefaultDevice(out dpi));

            TestRegistry.AddDevice("A", "SN1", "R500", 0, "");
            TestRegistry.AddDevice("B", "SN2", "R500", 0, "");
            DevicesRegistry.Reload();
            // With none connected, the default falls back to DeviceProfiles[0], the first profile
            // in load order.
            Assert.False(DevicesRegistry.GetExistDevice(out dpi));
            Assert.True(DevicesRegistry.GetDefaultDevice(out dpi));
            Assert.Equal(DevicesRegistry.DeviceProfiles[0].strSerialNo, dpi.strSerialNo);
        }

        [Fact]
        public void ClearsBlankOnlyTheAskedUpdatingInfo()
        {
            // One connected device with firmware, two free maps, one purchased map and the new
            // mark set by the last argument, plus a program update written by SetCmap.
            TestRegistry.AddDevice("A", "SN1", "R500", 1, "Firmware|1|1.0|2.0|100|fw",
                new[] { "Europe|1|1.0|2.0|50|eu", "Africa|1|1.0|2.0|50|af" }, new[] { "Asia|1|0|1.0|70|as" }, 1);
            TestRegistry.SetCmap("CM|1|1.0|1.1|10|cm");

            // GROUP_UNKNOWN names nothing to clear, so the call returns false.
            Assert.False(DevicesRegistry.ClearAllUpdatingInfo(DevicesRegistry.GROUP_UNKNOWN));
            // A single free map is cleared by serial and download key; af stays.
            Assert.True(DevicesRegistry.ClearFreeMapUpdatingInfo("SN1", "eu"));
            DevicesRegistry.Reload();
            Assert.Equal("af", DevicesRegistry.DeviceProfiles[0].aFreeMaps.Single().strDownloadKey);

            // Clearing Update and NewUpdate removes the firmware key and the program update, but
            // one free map and the purchased map remain.
            Assert.True(DevicesRegistry.ClearAllUpdatingInfo((int)(DevicesRegistry.OperationType.Update | DevicesRegistry.OperationType.NewUpdate)));
            DevicesRegistry.Reload();
            DevicesRegistry.DeviceProfileInfo dpi = DevicesRegistry.DeviceProfiles[0];
            Assert.Null(dpi.oUiFirmware.strDownloadKey);
            Assert.Single(dpi.aFreeMaps);
            Assert.Single(dpi.aPurchasedMaps);
            DevicesRegistry.UpdatingInfo ui;
            Assert.False(UpdatesRegistry.GetCmapUpdate(out ui));

            Assert.True(DevicesRegistry.ClearPurchasedMapUpdatingInfo("SN1", "as"));
            Assert.True(DevicesRegistry.ClearNewMark("SN1"));
            // An unknown serial returns false.
            Assert.False(DevicesRegistry.ClearFirmwareUpdatingInfo("SN9"));
            DevicesRegistry.Reload();
            Assert.Empty(DevicesRegistry.DeviceProfiles[0].aPurchasedMaps);
            // ClearNewMark sets nIsNew back to 0.
            Assert.Equal(0u, DevicesRegistry.DeviceProfiles[0].nIsNew);
        }

        [Fact]
        public void RenameRefusesATakenNameAndRemoveDeletesTheProfile()
        {
            // Mono keeps registry key names, and so profile names, in lower case.
            TestRegistry.AddDevice("a", "SN1", "R500", 1, "", new[] { "Europe|1|1.0|2.0|50|eu" });
            TestRegistry.AddDevice("b", "SN2", "R500", 0, "");
            // An expandable value is written into profile a's key, to check that a rename carries
            // it over as written.
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\DevProfile\\a", true))
                rk.SetValue("MapFolder", "%USERPROFILE%\\Maps", RegistryValueKind.ExpandString);

            // The name b is taken by SN2.
            Assert.False(DevicesRegistry.UpdateName("SN1", "b"));
            // Registry key names ignore case: another profile's name or the own one in other
            // capitals is refused, so no rename merges or deletes a profile.
            Assert.False(DevicesRegistry.UpdateName("SN1", "B"));
            Assert.False(DevicesRegistry.UpdateName("SN1", "A"));
            // A free name succeeds: the profile's key moves to car together with its maps, and a
            // no longer exists.
            Assert.True(DevicesRegistry.UpdateName("SN1", "car"));
            DevicesRegistry.Reload();
            DevicesRegistry.DeviceProfileInfo dpi;
            Assert.True(DevicesRegistry.GetDevice("SN1", out dpi));
            Assert.Equal("car", dpi.strProfileName);
            Assert.Single(dpi.aFreeMaps);
            Assert.False(DevicesRegistry.IsExistName("a"));
            // The renamed profile keeps an expandable value as it was written, unexpanded.
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\DevProfile\\car"))
                Assert.Equal("%USERPROFILE%\\Maps", rk.GetValue("MapFolder", null, RegistryValueOptions.DoNotExpandEnvironmentNames));

            Assert.True(DevicesRegistry.Remove("SN2"));
            // A second Remove finds no profile for SN2 and returns false.
            Assert.False(DevicesRegistry.Remove("SN2"));
            DevicesRegistry.Reload();
            Assert.Single(DevicesRegistry.DeviceProfiles);
        }

        [Fact]
        public void TheDevicesWindowRemovesOnlyWhenNoSelectedProfileIsConnected()
        {
            TestRegistry.AddDevice("a", "SN1", "R500", 1, "");
            TestRegistry.AddDevice("b", "SN2", "R500", 0, "");
            using (DevicesForm oForm = new DevicesForm())
            {
                oForm.Show();
                System.Windows.Forms.ListView lvDevices = TestRegistry.Field<System.Windows.Forms.ListView>(oForm, "lvDevices");
                System.Windows.Forms.Button btnRemove = TestRegistry.Field<System.Windows.Forms.Button>(oForm, "btnRemove");
                System.Windows.Forms.ListViewItem lvUnplugged = lvDevices.Items.Cast<System.Windows.Forms.ListViewItem>().Single(i => i.Text == "b");

                lvUnplugged.Selected = true;
                // DetectShowButtons recomputes the buttons from the current selection, so it is
                // called after each change to Selected.
                oForm.DetectShowButtons();
                // Only the unplugged b is selected, so Remove is enabled.
                Assert.True(btnRemove.Enabled);
                foreach (System.Windows.Forms.ListViewItem lvItem in lvDevices.Items) lvItem.Selected = true;
                oForm.DetectShowButtons();
                // Selecting everything includes the connected a, which disables Remove.
                Assert.False(btnRemove.Enabled);
            }
        }

        [Fact]
        public void UpdatesRegistryKeepsTheProgramsUpdateAndCheckTime()
        {
            DevicesRegistry.UpdatingInfo ui;
            Assert.False(UpdatesRegistry.GetCmapUpdate(out ui));
            Assert.Equal("0", UpdatesRegistry.GetCmapVerNotRemind());
            // On a fresh registry there is no program update, the not-remind version reads "0" and
            // the check time is null.
            Assert.Null(UpdatesRegistry.GetLatestCheckTime());

            TestRegistry.SetCmap("CM|1|1.0|1.1|10|cm");
            Assert.True(UpdatesRegistry.GetCmapUpdate(out ui));
            Assert.Equal((int)UpdatesManager.UpdatingGroup.CmApp, ui.nGroupId);
            // The program update carries the CmApp group, and the fourth field of the SetCmap line
            // becomes strServerVer.
            Assert.Equal("1.1", ui.strServerVer);
            UpdatesRegistry.ClearCmapUpdatingInfo();
            Assert.False(UpdatesRegistry.GetCmapUpdate(out ui));

            UpdatesRegistry.SetCmapVerNotRemind(null);
            // Setting null stores a default: "0" for the not-remind version, and an empty string
            // rather than null for the check time.
            Assert.Equal("0", UpdatesRegistry.GetCmapVerNotRemind());
            UpdatesRegistry.SetLatestCheckTime(null);
            Assert.Equal("", UpdatesRegistry.GetLatestCheckTime());
        }

        [Fact]
        public void PreferencesAreWrittenOnFirstLoadAndReadBack()
        {
            PreferencesRegistry.bAskMeBackup = false;
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            // The first Load writes defaults where nothing is stored, so bAskMeBackup becomes true
            // and RunAtStartup is written as the integer 1.
            Assert.True(PreferencesRegistry.bAskMeBackup);
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\Preferences", true))
            {
                Assert.Equal(1, rk.GetValue("RunAtStartup"));
                // Values that the control writes.
                rk.SetValue("ConnWay", "1");
                rk.SetValue("ProxyServer", "proxy.local");
                rk.SetValue("CurrentLanguage", "fr-CA");
            }

            // Only two items are saved; the fields are then changed again, so Load must bring the
            // saved values back.
            PreferencesRegistry.bRunAtStartup = false;
            PreferencesRegistry.strUserId = "me@example.com";
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiRunAtStartup);
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiUserId);
            PreferencesRegistry.bRunAtStartup = true;
            PreferencesRegistry.strUserId = "";
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);

            Assert.False(PreferencesRegistry.bRunAtStartup);
            Assert.Equal("me@example.com", PreferencesRegistry.strUserId);
            // ConnWay, stored as the string "1", reads back as Proxy.
            Assert.Equal(PreferencesRegistry.ConnectionWay.Proxy, PreferencesRegistry.nConnWay);
            Assert.Equal("proxy.local", PreferencesRegistry.oProxyParam.Server);
            Assert.Equal("fr-CA", PreferencesRegistry.strCurrentLanguage);

            // Saving one item writes that item alone.
            PreferencesRegistry.strCurrentLanguage = "es-MX";
            PreferencesRegistry.strUserId = "";
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiCurrentLanguage);
            PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
            Assert.Equal("es-MX", PreferencesRegistry.strCurrentLanguage);
            // strUserId was blanked in memory but not saved, so Load returns the stored address.
            Assert.Equal("me@example.com", PreferencesRegistry.strUserId);
        }

        [Fact]
        public void BackupsAreRecordedLoadedAndRemoved()
        {
            BackupsRegistry.BackupInfo bi = new BackupsRegistry.BackupInfo
            {
                strDate = "1/2/2026", strSerialNo = "SN1", strProfileName = "A", strFolder = "/tmp/x/SN1_20260102.bak"
            };
            // Add takes bi by ref, so the entry compared below is bi as Add left it.
            BackupsRegistry.Add(ref bi);
            BackupsRegistry.Load();
            BackupsRegistry.Load();
            // Even after two Load calls, there is a single entry.
            Assert.Equal(bi, BackupsRegistry.Backups.Single());
            Assert.True(BackupsRegistry.IsExistBackup("SN1"));
            Assert.False(BackupsRegistry.IsExistBackup("SN2"));

            // Remove finds the backup by its file path.
            BackupsRegistry.Remove(bi.strFolder);
            BackupsRegistry.Load();
            Assert.Empty(BackupsRegistry.Backups);
        }
    
        [Fact]
        public void CmTrayIniRedirectsTheLinksAndTheCheckInterval()
        {
            string strDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ini");
            System.IO.Directory.CreateDirectory(strDir);
            // The ini has spaces around one key, and its section and key names are in mixed case.
            System.IO.File.WriteAllText(System.IO.Path.Combine(strDir, "CmTray.ini"), "[URL]\nHome = http://localhost:8080/\n[Updates]\nCheckInterval=5\n");

            RedirectConfig.Init(strDir + "\\CmTray.ini");
            Assert.Equal("http://localhost:8080/", RedirectConfig.strHomeWeb);
            Assert.Equal("5", RedirectConfig.strCheckInterval);
            // Keys absent from the ini keep their built-in value.
            Assert.Equal("https://www.navdevice.example/users/autoauthen.asp", RedirectConfig.strAutoAuthWeb);

            RedirectConfig.strCheckInterval = "60";
            RedirectConfig.Save();
            RedirectConfig.strCheckInterval = "1440";
            // Save wrote 60 to the ini, and Load reads it back over the 1440 held in memory.
            RedirectConfig.Load();
            Assert.Equal("60", RedirectConfig.strCheckInterval);
            // Section and key lookups ignore case, and Save keeps the other entries such as Home.
            Assert.Equal("http://localhost:8080/", new IniFile(strDir + "/CmTray.ini").ReadValue("url", "HOME"));
        }
    }
}
