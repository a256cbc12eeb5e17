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
}
