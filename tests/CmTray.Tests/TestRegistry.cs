using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using CmTray;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CmTray.Tests
{
    /// <summary>
    /// The registry as the control leaves it. Mono keeps HKCU under $HOME/.mono/registry, and the
    /// test command runs with a HOME of its own.
    /// </summary>
    static class TestRegistry
    {
        // The stand-in of the control reads its folders once, when GlobalManager creates it: tests/run
        // names them.
        public static readonly string strDevice = Environment.GetEnvironmentVariable("CMSTUB_DEVICE");
        public static readonly string strServer = Environment.GetEnvironmentVariable("CMSTUB_SERVER");
        public static readonly string strSample = Path.Combine(Path.GetDirectoryName(typeof(TestRegistry).Assembly.Location), "sample");

        static void Copy(string strFrom, string strTo)
        {
            Directory.CreateDirectory(strTo);
            foreach (string f in Directory.GetFiles(strFrom)) File.Copy(f, Path.Combine(strTo, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(strFrom)) Copy(d, Path.Combine(strTo, Path.GetFileName(d)));
        }

        // Unplugs the device and lays the sample server anew.
        public static void ResetFolders()
        {
            if (Directory.Exists(strDevice)) Directory.Delete(strDevice, true);
            if (Directory.Exists(strServer)) Directory.Delete(strServer, true);
            Copy(Path.Combine(strSample, "server"), strServer);
        }

        public static void PlugDevice()
        {
            Copy(Path.Combine(strSample, "device"), strDevice);
        }

        // A window's private control (or other field), by its name.
        public static T Field<T>(object oForm, string strName)
        {
            return (T)oForm.GetType().GetField(strName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(oForm);
        }

        // Closes a main window as the tray's Exit does: the tray icon is hidden first (Mono fails at
        // exit on a disposed tray icon that showed a balloon while visible).
        public static void CloseMainForm(MainForm oMain)
        {
            Field<NotifyIcon>(oMain, "niTray").Visible = false;
            oMain.Dispose();
        }

        public static void Reset()
        {
            Registry.CurrentUser.DeleteSubKeyTree(GlobalRegistry.strRegValnotixCm, false);
            DevicesRegistry.DeviceProfiles.Clear();
            BackupsRegistry.Backups.Clear();
        }

        public static void AddDevice(string strName, string strSerial, string strModel, int nExist, string strFirmware,
            string[] aFreeMaps = null, string[] aPurchasedMaps = null, int nIsNew = 0)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\DevProfile\\" + strName))
            {
                rk.SetValue("Serial#", strSerial);
                rk.SetValue("ModelName", strModel);
                rk.SetValue("IsExist", nExist, RegistryValueKind.DWord);
                rk.SetValue("IsNew", nIsNew, RegistryValueKind.DWord);
                rk.SetValue("FirmVer", "1.0");
                rk.SetValue("Firmware", strFirmware);
                using (RegistryKey rkFree = rk.CreateSubKey("FreeMap"))
                    foreach (string s in aFreeMaps ?? new string[0]) rkFree.SetValue(s, s);
                using (RegistryKey rkBought = rk.CreateSubKey("PurchaseMap"))
                    foreach (string s in aPurchasedMaps ?? new string[0]) rkBought.SetValue(s, s);
            }
        }

        public static void SetCmap(string strUpdate)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\Downloads"))
                rk.SetValue("Cmap", strUpdate);
        }
    
    }

    /// <summary>
    /// A window for the control's messages, as MainForm is for the program.
    /// </summary>
    class MessageWindow : Form
    {
        public readonly List<Message> aMessages = new List<Message>();

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == GlobalConstants.WM_CMNOTIFY || m.Msg == GlobalConstants.WM_CMCONTENTUPDATE) aMessages.Add(m);
            base.WndProc(ref m);
        }

        // Pumps the window's messages until (nMsg, nWParam) arrives, and returns its lParam.
        public int WaitFor(int nMsg, int nWParam, int nSeconds = 10)
        {
            DateTime tEnd = DateTime.Now.AddSeconds(nSeconds);
            while (DateTime.Now < tEnd)
            {
                Application.DoEvents();
                int i = aMessages.FindIndex(m => m.Msg == nMsg && (int)m.WParam == nWParam);
                if (i >= 0)
                {
                    int nLParam = (int)aMessages[i].LParam;
                    aMessages.RemoveRange(0, i + 1);
                    return nLParam;
                }
                System.Threading.Thread.Sleep(20);
            }
            throw new TimeoutException("no message " + nMsg + "/" + nWParam);
        }
    }
}
