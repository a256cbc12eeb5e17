using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace CmTray
{
    /// <summary>
    /// Backups of the devices: each is one file that the control writes, recorded in the registry
    /// under Backups\&lt;file name&gt; with its date, serial and profile name.
    /// </summary>
    public static class BackupsRegistry
    {
        public struct BackupInfo
        {
            public string strDate;
            public string strSerialNo;
            public string strProfileName;
            public string strFolder;        // The backup file
        }

        public static List<BackupInfo> Backups = new List<BackupInfo>();

        private static string strRegBackups = "Backups";

        private static RegistryKey OpenBackupsKey()
        {
            return Registry.CurrentUser.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegBackups);
        }

        // Load the backups list from the registry, replacing what is in memory.
        public static void Load()
        {
            Backups.Clear();
            using (RegistryKey regBackups = OpenBackupsKey())
            {
                foreach (string strName in regBackups.GetSubKeyNames())
                {
                    using (RegistryKey regBackup = regBackups.OpenSubKey(strName))
                    {
                        BackupInfo bi = new BackupInfo();
                        bi.strDate = regBackup.GetValue("Date", "").ToString();
                        bi.strSerialNo = regBackup.GetValue("Serial#", "").ToString();
                        bi.strProfileName = regBackup.GetValue("ProfileName", "").ToString();
                        bi.strFolder = regBackup.GetValue("Folder", "").ToString();
                        Backups.Add(bi);
                    }
                }
            }
        }

        /// <summary>
        /// Backs up the default device into a new file in Documents\ContentManager\Backups, named
        /// from its serial and the time. The caller checks that the file exists before recording it.
        /// </summary>
        public static BackupInfo Save()
        {
            BackupInfo bi = new BackupInfo();
            DateTime oNow = DateTime.Now;
            bi.strDate = oNow.ToString("g");
            bi.strSerialNo = GlobalManager.strDefaultSerialNo;

            DevicesRegistry.DeviceProfileInfo dpi;
            if (DevicesRegistry.GetDevice(bi.strSerialNo, out dpi))
            {
                bi.strProfileName = dpi.strProfileName;
            }

            string strDir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ContentManager"), "Backups");
            bi.strFolder = Path.Combine(strDir, String.Format("{0}_{1:yyyyMMddHHmmss}.bak", bi.strSerialNo, oNow));
            try
            {
                Directory.CreateDirectory(strDir);
                int nRet = GlobalManager.cmc.SaveBackup(bi.strFolder);
                MxLog.Info(String.Format("SaveBackup({0}) = {1}", bi.strFolder, nRet));
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }
            return bi;
        }

        // Record a backup in the registry.
        public static void Add(ref BackupInfo bi)
        {
            using (RegistryKey regBackups = OpenBackupsKey())
            using (RegistryKey regBackup = regBackups.CreateSubKey(Path.GetFileNameWithoutExtension(bi.strFolder)))
            {
                regBackup.SetValue("Date", bi.strDate ?? "", RegistryValueKind.String);
                regBackup.SetValue("Serial#", bi.strSerialNo ?? "", RegistryValueKind.String);
                regBackup.SetValue("ProfileName", bi.strProfileName ?? "", RegistryValueKind.String);
                regBackup.SetValue("Folder", bi.strFolder, RegistryValueKind.String);
            }
        }

        // Remove the registry record of the backup kept in strFolder.
        public static void Remove(string strFolder)
        {
            using (RegistryKey regBackups = OpenBackupsKey())
            {
                foreach (string strName in regBackups.GetSubKeyNames())
                {
                    string strEach;
                    using (RegistryKey regBackup = regBackups.OpenSubKey(strName))
                    {
                        strEach = regBackup.GetValue("Folder", "").ToString();
                    }
                    if (strEach == strFolder)
                    {
                        regBackups.DeleteSubKeyTree(strName);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the backup file onto the connected device; 0 means restored.
        /// </summary>
        public static int Restore(string strFolder)
        {
            try
            {
                return GlobalManager.cmc.RestoreBackup(strFolder);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
                return -1;
            }
        }

        public static bool IsExistBackup(string strSerialNo)
        {
            foreach (BackupInfo bi in Backups)
            {
                if (bi.strSerialNo == strSerialNo)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
