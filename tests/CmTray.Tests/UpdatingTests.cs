/*
 * Runs real installs through one shared MainForm, with a Windows Forms timer answering each
 * message box the install raises. The constructor rebuilds the registry and folders, plugs the
 * device, binds the control to the main window, picks the default device and fetches the update
 * list, so AllUpdatesManager is filled before each test. GetNow then queues the named items, calls
 * MainForm.OnGetNow and pumps messages until bGetNow drops. Results are read from the key=value
 * lines of the device's device.txt and from the tray balloon.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CmTray;
using Xunit;

namespace CmTray.Tests
{
    /// <summary>
    /// Installs through MainForm, as the program runs them, on the stand-in of the control. A timer
    /// plays the user at the program's message boxes: it unplugs the device when asked to restart
    /// it, plugs it back after, and answers Retry, Yes or OK.
    /// </summary>
    public class UpdatingTests : IDisposable, IClassFixture<UpdatingTests.MainWindow>
    {
        // One main window for these tests, as the program has one.
        public class MainWindow : IDisposable
        {
            /// <summary>
            /// Through IClassFixture, xUnit creates this once for the whole class, so every test
            /// reuses the same window and its handle.
            /// </summary>
            public readonly MainForm oMain = new MainForm();

            public void Dispose()
            {
                TestRegistry.CloseMainForm(oMain);
            }
        }

        readonly MainForm m_oMain;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread and only while messages are pumped, so its
        /// clicks happen inside GetNow's DoEvents loop.
        /// </summary>
        readonly Timer m_oUser = new Timer { Interval = 200 };
        /// <summary>
        /// Unplugging is simulated by renaming the device folder to this sibling path.
        /// </summary>
        readonly string strUnplugged = TestRegistry.strDevice + ".off";

        public UpdatingTests(MainWindow oWindow)
        {
            TestRegistry.Reset();
            TestRegistry.ResetFolders();
            TestRegistry.PlugDevice();
            PreferencesRegistry.bAskMeBackup = false;
            UpdatesManager.bGetNow = false;
            m_oMain = oWindow.oMain;
            GlobalManager.InitCmc(m_oMain.Handle);
            DevicesRegistry.Reload();
            // The chosen device's serial becomes the default and its new mark is cleared before
            // updates are fetched; the profiles are reloaded afterwards to carry what GetUpdates
            // stored.
            GlobalManager.CheckChoiceDevice(null, out GlobalManager.strDefaultSerialNo);
            DevicesRegistry.ClearNewMark(GlobalManager.strDefaultSerialNo);
            AllUpdatesManager.GetUpdates();
            DevicesRegistry.Reload();
            // Only server and device updates are listed, not purchasable ones.
            AllUpdatesManager.Reload((int)(AllUpdatesManager.UpdateMask.ServerUpdatingMask | AllUpdatesManager.UpdateMask.DevicesUpdatingMask));
            m_oUser.Tick += User_Tick;
        }

        public void Dispose()
        {
            m_oUser.Dispose();
            GlobalManager.UnInitCmc();
            if (MainForm.xLoginForm != null) MainForm.xLoginForm.Close();
            // A device folder left unplugged is deleted here, because the next constructor lays
            // the device folder anew.
            if (Directory.Exists(strUnplugged)) Directory.Delete(strUnplugged, true);
        }

        void User_Tick(object sender, EventArgs e)
        {
            // Acts only when a message box is open, found by the name of its form type.
            Form oBox = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (oBox == null) return;
            // While the device needs a restart, its folder is moved away so that it looks
            // unplugged; once that need is gone it is moved back, and only then is the button
            // clicked.
            if (UpdatesManager.bPndNeedsToRestart && Directory.Exists(TestRegistry.strDevice))
                Directory.Move(TestRegistry.strDevice, strUnplugged);
            else if (!UpdatesManager.bPndNeedsToRestart && Directory.Exists(strUnplugged))
                Directory.Move(strUnplugged, TestRegistry.strDevice);
            // The first button is Retry, Yes or OK.
            oBox.Controls.OfType<Button>().First().PerformClick();
        }

        // As UpdatesForm's Get now with these items checked; pumps until the queue is done.
        void GetNow(params string[] aNames)
        {
            // The queue is rebuilt from the listed updates with the given names, keeping each
            // entry's serial, so the CM app entry keeps its empty one.
            CurrentUpdatesManager.Init();
            CurrentUpdatesManager.strSelSerialNo = GlobalManager.strDefaultSerialNo;
            foreach (AllUpdatesManager.UpdatingDetail oDetail in AllUpdatesManager.oUpdates.Where(d => aNames.Contains(d.oUi.strName)))
                CurrentUpdatesManager.Add(oDetail.strSerialNo, oDetail.oUi);
            m_oUser.Start();
            m_oMain.OnGetNow();
            // Pumps for up to 60 seconds, which also lets the timer click; the assert below fails
            // the test if the queue never finished.
            DateTime tEnd = DateTime.Now.AddSeconds(60);
            while (UpdatesManager.bGetNow && DateTime.Now < tEnd)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            m_oUser.Stop();
            Assert.False(UpdatesManager.bGetNow);
        }

        static string Device(string strKey)
        {
            // Returns the text after "key=" on the single matching line, or null if there is none;
            // two matching lines throw.
            return File.ReadAllLines(Path.Combine(TestRegistry.strDevice, "device.txt")).Where(l => l.StartsWith(strKey + "=")).Select(l => l.Substring(strKey.Length + 1)).SingleOrDefault();
        }

        [Fact]
        public void GetNowInstallsEachCheckedItem()
        {
            // The control's messages are handled in the chosen language, whichever thread posts them;
            // the last tip is the unplug that the restart of the device asked for.
            LanguagesManager.SetLanguage("es-MX");
            try
            {
                GetNow("Firmware", "Europe");
            }
            finally
            {
                // Called in finally so that a failure does not leave es-MX set for the later
                // tests.
                LanguagesManager.SetLanguage(null);
            }
            Assert.Equal("Dispositivo desconectado", TestRegistry.Field<NotifyIcon>(m_oMain, "niTray").BalloonTipText);

            // Both checked items end Installed: the device's firmware becomes 2.0 and the Europe
            // map becomes 2025.1.
            Assert.All(CurrentUpdatesManager.oUpdates, d => Assert.Equal(UpdatesManager.UpdatingStatus.Installed, d.nStatus));
            Assert.Equal(2, CurrentUpdatesManager.oUpdates.Count);
            Assert.Equal("2.0", Device("firmware"));
            Assert.Equal("2025.1", Device("map.Europe"));
            // No updating window remains once the queue is done.
            Assert.Null(MainForm.xUpdatingForm);
        }

        [Fact]
        public void AMapThatNeedsNewerFirmwareGetsTheFirmwareFirst()
        {
            // Only Oceania is checked, yet the queue ends with Firmware placed ahead of it and
            // both installed.
            GetNow("Oceania");

            Assert.Equal(new[] { "Firmware", "Oceania" }, CurrentUpdatesManager.oUpdates.Select(d => d.oUi.strName));
            Assert.True(CurrentUpdatesManager.IsAllInstalled());
            Assert.Equal("2.0", Device("firmware"));
            Assert.Equal("1.0", Device("map.Oceania"));
        }

        [Fact]
        public void AMissingOrDamagedPackageOrAFullDiskStopsTheQueue()
        {
            string strPackage = Path.Combine(TestRegistry.strServer, "packages", "europe-2025.1.zip");
            string strCatalog = Path.Combine(TestRegistry.strServer, "catalog.txt");
            // The faults are not undone between runs: the package is deleted, then rewritten as 60
            // zero bytes, then the catalog's 4096 size is swapped for a huge one.
            Action[] aFaults =
            {
                () => File.Delete(strPackage),
                () => File.WriteAllBytes(strPackage, new byte[60]),
                // A size (in KB) that no disk holds.
                () => File.WriteAllText(strCatalog, File.ReadAllText(strCatalog).Replace("|4096|", "|2000000000|")),
            };
            // Each balloon text is matched by index to the fault at the same position.
            string[] aTips =
            {
                Properties.Resources.BelnotiaPND_Not_connected_to_internet, Properties.Resources.BelnotiaPND_Error_unzipping_files,
                Properties.Resources.BelnotiaPND_Insufficient_hard_drive_space,
            };
            for (int i = 0; i < aFaults.Length; i++)
            {
                aFaults[i]();
                GetNow("Europe", "Valnotix Content Manager");

                Assert.Equal(aTips[i], TestRegistry.Field<NotifyIcon>(m_oMain, "niTray").BalloonTipText);
                // The last queued entry is left with status Unknown, and the Europe map on the
                // device stays at 2024.1.
                Assert.Equal(UpdatesManager.UpdatingStatus.Unknown, CurrentUpdatesManager.oUpdates.Last().nStatus);
                Assert.Equal("2024.1", Device("map.Europe"));
            }
        }
    }
}
