/*
 * Stores update bookkeeping as string values under the current user's
 * GlobalRegistry.strRegValnotixCm\Downloads key: a pending Cmap update record, the Cmap version
 * not to remind about, and the latest check time. Each getter returns a default when the key or
 * value is missing. The setters for the version and the check time create the key first, while
 * ClearCmapUpdatingInfo writes only into a key that already exists. A cleared Cmap record is an
 * empty string, which GetCmapUpdate reads as no update.
 */
using System;
using Microsoft.Win32;

namespace CmTray
{
    public static class UpdatesRegistry 
    {
        private static string strRegDownloads = "Downloads";
        private static string strRegCmap = "Cmap";
        private static string strRegCmapVerNotRemind = "CmapVer_NotRemind";
        private static string strRegLatestCheckTime = "LatestCheckTime";

        /// <summary>
        /// Returns false, with oItem left as a new default UpdatingInfo, when the key or value is
        /// missing or the value is empty; otherwise oItem is parsed from the stored string.
        /// </summary>
        public static bool GetCmapUpdate(out DevicesRegistry.UpdatingInfo oItem) 
        {
            oItem = new DevicesRegistry.UpdatingInfo();
            string strItem = null;

            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkDownloads = hkcu.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads, true);
            if (rkDownloads == null)
                return false;

            if (rkDownloads.GetValue(strRegCmap) == null)
            {
                rkDownloads.Close();
                return false;
            }
            strItem = rkDownloads.GetValue(strRegCmap, "").ToString();
            rkDownloads.Close();

            if (strItem == null || strItem == "")
                return false;
            // nGroupId is set after parsing, so it always ends up GROUP_CM_AP whatever the stored
            // string holds.
            oItem = DevicesRegistry.StringToUpdatingInfo(strItem);

            oItem.nGroupId = DevicesRegistry.GROUP_CM_AP;    // Specify it belong to cmap
            return true;
        }
        /// <summary>
        /// Writes an empty string instead of deleting the value, and does nothing if the key does
        /// not exist.
        /// </summary>
        public static void ClearCmapUpdatingInfo() 
        {
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkDownloads = hkcu.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads, true);
            if (rkDownloads == null)
                return;

            rkDownloads.SetValue(strRegCmap, "", RegistryValueKind.String);
            rkDownloads.Close();
        }
        /// <summary>
        /// Returns "0" when the key or value is missing.
        /// </summary>
        public static string GetCmapVerNotRemind() 
        {
            string strVersion = "0";
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkDownloads = hkcu.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads, true);
            if (rkDownloads == null)
                return strVersion;

            if (rkDownloads.GetValue(strRegCmapVerNotRemind) == null)
            {
                rkDownloads.Close();
                return strVersion;
            }

            strVersion = rkDownloads.GetValue(strRegCmapVerNotRemind, "0").ToString();
            rkDownloads.Close();
            return strVersion;
        }
        public static void SetCmapVerNotRemind(string strVersion)
        {
            // Null and empty are stored as "0", the same value GetCmapVerNotRemind returns when
            // nothing is stored.
            if (strVersion == null || strVersion == "")
                strVersion = "0";
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkDownloads = hkcu.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads, true);
            // CreateSubKey creates any missing keys along the path.
            if (rkDownloads == null)
                rkDownloads = hkcu.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads);
            rkDownloads.SetValue(strRegCmapVerNotRemind, strVersion, RegistryValueKind.String);
        }
        public static string GetLatestCheckTime()
        {
            // Returns null when nothing is stored, and "" after SetLatestCheckTime(null), since
            // that call stores null as an empty string.
            string strTime = null;
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkDownloads = hkcu.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads, true);
            if (rkDownloads == null)
                return null;

            if (rkDownloads.GetValue(strRegLatestCheckTime) == null)
            {
                rkDownloads.Close();
                return null;
            }

            strTime = rkDownloads.GetValue(strRegLatestCheckTime, "").ToString();
            rkDownloads.Close();
            return strTime;
        }
        public static void SetLatestCheckTime(string strTime)
        {
            if (strTime == null)
                strTime = "";
            RegistryKey hkcu = Registry.CurrentUser;
            RegistryKey rkDownloads = hkcu.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads, true);
            if (rkDownloads == null)
                rkDownloads = hkcu.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDownloads);
            rkDownloads.SetValue(strRegLatestCheckTime, strTime, RegistryValueKind.String);
            rkDownloads.Close();
        }

    }

}// namespace
