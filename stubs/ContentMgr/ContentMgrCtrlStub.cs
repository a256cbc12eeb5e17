// Stand-in of the native ContentMgr ActiveX control, for running CmTray where there is no COM
// (Mono on Linux). It is not the control: it plays the navigation device and the content server
// from two folders of this machine, named by the environment variables CMSTUB_DEVICE (the device:
// present means plugged in) and CMSTUB_SERVER (the server), keeps what it knows in the registry as
// CmTray's registry classes read it, and posts its messages to the window given to Initialize.
// The formats of the two folders are in Folders.cs and the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ContentMgrStub
{
    public class ContentMgrCtrlStub : ContentMgrLib.ContentMgrCtrl
    {
        // The control's window messages and codes.
        const int WM_CMNOTIFY = 0x400 + 257, WM_CMCONTENTUPDATE = 0x400 + 258;
        const int CM_DEVCHANGE = 1, CM_ERRORMSG = 2, CM_LOGINMSG = 4, CM_REGISTERMSG = 5;
        const int DLLM_INITDLL_PASS = 512, DLLM_PND_NEEDS_TO_BE_UPDATED = 1090;
        const int DLLM_SAVE_BACKUP_FAIL = 1184, DLLM_RESTORE_BACKUP_FAIL = 1200;
        const int DLLM_DOWNLOAD_START = 704, DLLM_UNZIP_START = 720, DLLM_UPDATE_START = 736;
        const int STATUS = 1, COMPLETE = 2, SECONDS_LEFT = 3;
        const int DLLM_DOWNLOAD_ERROR = 1216, DLLM_LOW_DISK_ERROR = 1217, DLLM_UNZIP_ERROR = 1232, DLLM_UPDATE_ERROR = 1248;
        const int DLLM_MAP_UPDATE_COMPLETE = 740, DLLM_SCRIPT_COMPLETE = 767;
        const int ERR_NOERROR = 0, ERR_FAILED = 1, ERR_AUTHENTICATION = 7202, ERR_SERIAL_REGISTERED = 7207;
        const int nStepMs = 100, nSteps = 5;

        static readonly MethodInfo s_oWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
        const string strRegRoot = "Software\\Valnotix\\ContentManager";

        readonly DeviceFolder m_oDevice = new DeviceFolder(Environment.GetEnvironmentVariable("CMSTUB_DEVICE"));
        readonly ServerFolder m_oServer = new ServerFolder(Environment.GetEnvironmentVariable("CMSTUB_SERVER") ?? "");
        readonly object m_oDeviceLock = new object();
        Control m_oWindow;
        System.Threading.Timer m_oWatch;
        bool m_bPresent;
        string m_strChosenSerial;
        Thread m_oJob;
        volatile bool m_bCancel;

        #region messages and registry
        void Post(int nMsg, int nWParam, int nLParam)
        {
            Control oWindow = m_oWindow;
            if (oWindow == null || oWindow.IsDisposed || !oWindow.IsHandleCreated) return;
            Message m = Message.Create(oWindow.Handle, nMsg, new IntPtr(nWParam), new IntPtr(nLParam));
            try
            {
                // As a posted window message, it carries no execution context (and so no culture) of
                // the thread that posts it: WndProc runs in the UI thread's own culture.
                using (ExecutionContext.SuppressFlow())
                    oWindow.BeginInvoke(new MethodInvoker(() => s_oWndProc.Invoke(oWindow, new object[] { m })));
            }
            catch (InvalidOperationException)
            {
                // The window is gone.
            }
        }

        void PostUpdate(int nCode, int nValue = 0)
        {
            Post(WM_CMCONTENTUPDATE, nCode, nValue);
        }

        static RegistryKey Key(string strSubKey)
        {
            return Registry.CurrentUser.CreateSubKey(strRegRoot + "\\" + strSubKey);
        }

        static void SetPreference(string strName, string strValue)
        {
            using (RegistryKey rk = Key("Preferences")) rk.SetValue(strName, strValue ?? "", RegistryValueKind.String);
        }

        static string GetPreference(string strName)
        {
            using (RegistryKey rk = Key("Preferences")) return (rk.GetValue(strName) ?? "").ToString();
        }

        // The DevProfile subkey whose Serial# is strSerial, or null.
        static string FindProfile(string strSerial)
        {
            using (RegistryKey rkDevices = Key("DevProfile"))
            {
                foreach (string strName in rkDevices.GetSubKeyNames())
                    using (RegistryKey rk = rkDevices.OpenSubKey(strName))
                        if ((rk.GetValue("Serial#") ?? "").ToString() == strSerial) return strName;
            }
            return null;
        }

        static RegistryKey Profile(string strSerial)
        {
            string strName = FindProfile(strSerial);
            return strName == null ? null : Key("DevProfile\\" + strName);
        }

        /// <summary>
        /// IsExist 1 on the plugged device's profile, made the first time its serial is seen (named
        /// from the model, made unique, IsNew 1), and 0 on every other profile.
        /// </summary>
        void WriteDeviceProfiles()
        {
            string strSerial = m_bPresent ? m_oDevice.Get("serial") : null;
            string strProfile = null;
            using (RegistryKey rkDevices = Key("DevProfile"))
            {
                string[] aNames = rkDevices.GetSubKeyNames();
                foreach (string strName in aNames)
                {
                    using (RegistryKey rk = rkDevices.OpenSubKey(strName, true))
                    {
                        bool bMine = strSerial != null && (rk.GetValue("Serial#") ?? "").ToString() == strSerial;
                        rk.SetValue("IsExist", bMine ? 1 : 0, RegistryValueKind.DWord);
                        if (bMine) strProfile = strName;
                    }
                }
                if (strSerial == null) return;

                bool bNew = strProfile == null;
                if (bNew)
                {
                    string strModel = m_oDevice.Get("model") ?? "Device";
                    strProfile = strModel;
                    for (int n = 2; aNames.Any(s => string.Equals(s, strProfile, StringComparison.OrdinalIgnoreCase)); n++)
                        strProfile = strModel + " " + n;
                }
                using (RegistryKey rk = rkDevices.CreateSubKey(strProfile))
                {
                    rk.SetValue("Serial#", strSerial);
                    rk.SetValue("ModelName", m_oDevice.Get("model") ?? "");
                    rk.SetValue("IsExist", 1, RegistryValueKind.DWord);
                    rk.SetValue("DriveLetter", m_oDevice.strPath);
                    rk.SetValue("PndToken", "");
                    rk.SetValue("FirmVer", m_oDevice.Get("firmware") ?? "");
                    if (bNew)
                    {
                        rk.SetValue("IsNew", 1, RegistryValueKind.DWord);
                        rk.SetValue("Firmware", "");
                    }
                }
            }
        }

        void Watch(object oState)
        {
            lock (m_oDeviceLock)
            {
                bool bPresent = m_oDevice.IsPresent;
                if (bPresent == m_bPresent) return;
                m_bPresent = bPresent;
                WriteDeviceProfiles();
            }
            Post(WM_CMNOTIFY, CM_DEVCHANGE, m_bPresent ? 1 : 0);
        }
        #endregion

        #region updates
        static int CompareVersions(string strA, string strB)
        {
            Version vA, vB;
            if (Version.TryParse(strA.Contains(".") ? strA : strA + ".0", out vA) && Version.TryParse(strB.Contains(".") ? strB : strB + ".0", out vB))
                return vA.CompareTo(vB);
            return string.CompareOrdinal(strA, strB);
        }

        // name|isUpdate|localVer|serverVer|size|downloadKey: an update where the server's version is newer or the device lacks it.
        static string UpdateString(string strName, string strLocal, CatalogItem oItem)
        {
            bool bNewer = string.IsNullOrEmpty(strLocal) || CompareVersions(oItem.strVersion, strLocal) > 0;
            return string.Join("|", strName, bNewer ? "1" : "0", strLocal ?? "", oItem.strVersion, oItem.strSize, bNewer ? oItem.DownloadKey : "");
        }

        bool IsDeviceOf(string strSerial)
        {
            return m_oDevice.IsPresent && m_oDevice.Get("serial") == strSerial;
        }

        // Replaces the values of a profile's map subkey: one per map, named and holding its update string.
        static void WriteMaps(string strSerial, string strSubKey, string[] aUpdates)
        {
            using (RegistryKey rkProfile = Profile(strSerial))
            {
                if (rkProfile == null) return;
                rkProfile.DeleteSubKeyTree(strSubKey, false);
                using (RegistryKey rk = rkProfile.CreateSubKey(strSubKey))
                    foreach (string s in aUpdates) rk.SetValue(s, s);
            }
        }

        string[] MapUpdates(string strKind, Func<CatalogItem, bool> bOffered)
        {
            return m_oServer.Catalog().Where(c => c.strKind == strKind && bOffered(c))
                .Select(c => UpdateString(c.strName, m_oDevice.Get("map." + c.strName), c)).ToArray();
        }
        #endregion

        #region IContentMgrCtrl
        public int Initialize(ref int hWnd)
        {
            m_oWindow = Control.FromHandle(new IntPtr(hWnd));
            lock (m_oDeviceLock)
            {
                m_bPresent = m_oDevice.IsPresent;
                WriteDeviceProfiles();
            }
            PostUpdate(DLLM_INITDLL_PASS);
            m_oWatch = new System.Threading.Timer(Watch, null, 500, 500);
            return ERR_NOERROR;
        }

        public void Uninit()
        {
            if (m_oWatch != null) m_oWatch.Dispose();
            m_oWatch = null;
            m_bCancel = true;
        }

        public int ChoiceDev(string bstrSerial, bool pVal)
        {
            m_strChosenSerial = bstrSerial;
            return ERR_NOERROR;
        }

        public int SetLang(string bstrLang)
        {
            SetPreference("CurrentLanguage", bstrLang);
            return ERR_NOERROR;
        }

        public int SetHTTPProxy(bool bUseProxy, string bstrServer, string bstrPort, string bstrUser, string bstrPassword)
        {
            SetPreference("ConnWay", bUseProxy ? "1" : "0");
            SetPreference("ProxyServer", bstrServer);
            SetPreference("ProxyPort", bstrPort);
            SetPreference("ProxyUsername", bstrUser);
            SetPreference("ProxyPassword", bstrPassword);
            return ERR_NOERROR;
        }

        public int GetUpdatePNDInfo(string bstrSerial, out object vArray)
        {
            vArray = new string[0];
            using (RegistryKey rk = Profile(bstrSerial))
            {
                if (rk == null) return ERR_FAILED;
                if (IsDeviceOf(bstrSerial)) rk.SetValue("FirmVer", m_oDevice.Get("firmware") ?? "");
                string strModel = (rk.GetValue("ModelName") ?? "").ToString();
                CatalogItem oFirmware = m_oServer.Catalog().FirstOrDefault(c => c.strKind == "firmware" && c.strName == strModel);
                string strUpdate = oFirmware == null ? "" : UpdateString("Firmware", (rk.GetValue("FirmVer") ?? "").ToString(), oFirmware);
                rk.SetValue("Firmware", strUpdate);
                vArray = new[] { strUpdate };
            }
            return ERR_NOERROR;
        }

        public int GetUpdateOpenContentInfo(string bstrSerial, out object vArray)
        {
            vArray = new string[0];
            if (!IsDeviceOf(bstrSerial)) return ERR_NOERROR;
            string[] aUpdates = MapUpdates("freemap", c => true);
            WriteMaps(bstrSerial, "FreeMap", aUpdates);
            vArray = aUpdates;
            return ERR_NOERROR;
        }

        public int GetUpdateContentInfo(out object vArray)
        {
            vArray = new string[0];
            if (m_strChosenSerial == null || !IsDeviceOf(m_strChosenSerial)) return ERR_NOERROR;
            string[] aUpdates = MapUpdates("salemap", c => m_oDevice.Get("unlock." + c.strName) != null);
            WriteMaps(m_strChosenSerial, "PurchaseMap", aUpdates);
            vArray = aUpdates;
            return ERR_NOERROR;
        }

        public int GetUpdateCGInfo(out object vArray)
        {
            CatalogItem oApp = m_oServer.Catalog().FirstOrDefault(c => c.strKind == "cmapp");
            Version vProgram = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "CmTray").GetName().Version;
            string strUpdate = oApp == null ? "" : UpdateString(oApp.strName, vProgram.Major + "." + vProgram.Minor, oApp);
            using (RegistryKey rk = Key("Downloads")) rk.SetValue("Cmap", strUpdate);
            vArray = new[] { strUpdate };
            return ERR_NOERROR;
        }

        public int ActiveDownload(string bstrSerial)
        {
            if (m_oJob != null && m_oJob.IsAlive) return ERR_FAILED;
            m_bCancel = false;
            string strKey = bstrSerial;
            m_oJob = new Thread(() => RunJob(strKey)) { IsBackground = true };
            m_oJob.Start();
            return ERR_NOERROR;
        }

        public int CancelUpdates()
        {
            m_bCancel = true;
            return ERR_NOERROR;
        }

        public int Register(string bstrEMail, string bstrPassword)
        {
            List<Account> aAccounts = m_oServer.Accounts();
            Account oAccount = aAccounts.FirstOrDefault(a => string.Equals(a.strEMail, bstrEMail, StringComparison.OrdinalIgnoreCase));
            if (oAccount == null || oAccount.strPassword != bstrPassword)
            {
                Post(WM_CMNOTIFY, CM_LOGINMSG, 0);
                return ERR_AUTHENTICATION;
            }
            oAccount.strToken = Guid.NewGuid().ToString("N");
            SetPreference("UserToken", oAccount.strToken);
            Post(WM_CMNOTIFY, CM_LOGINMSG, 1);

            if (m_oDevice.IsPresent)
            {
                string strSerial = m_oDevice.Get("serial");
                if (aAccounts.Any(a => a != oAccount && a.aSerials.Contains(strSerial)))
                {
                    Post(WM_CMNOTIFY, CM_ERRORMSG, ERR_SERIAL_REGISTERED);
                }
                else
                {
                    if (!oAccount.aSerials.Contains(strSerial)) oAccount.aSerials.Add(strSerial);
                    Post(WM_CMNOTIFY, CM_REGISTERMSG, 1);
                }
            }
            m_oServer.SaveAccounts(aAccounts);
            return ERR_NOERROR;
        }

        public int Logout()
        {
            SetPreference("UserToken", "");
            return ERR_NOERROR;
        }

        Account SignedInAccount()
        {
            string strToken = GetPreference("UserToken");
            return strToken == "" ? null : m_oServer.Accounts().FirstOrDefault(a => a.strToken == strToken);
        }

        public int GetUnlocksInfo(out object vArray)
        {
            vArray = new string[0];
            Account oAccount = SignedInAccount();
            if (oAccount == null) return ERR_FAILED;
            List<CatalogItem> aCatalog = m_oServer.Catalog();
            vArray = oAccount.aUnlocks.Select(u => u + "|" + aCatalog.Where(c => c.strUnlock == u).Select(c => c.strName).DefaultIfEmpty(u).First()).ToArray();
            return ERR_NOERROR;
        }

        public int AuthorizeFeature(string bstrUnlock)
        {
            Account oAccount = SignedInAccount();
            CatalogItem oMap = m_oServer.Catalog().FirstOrDefault(c => c.strKind == "salemap" && c.strUnlock == bstrUnlock);
            if (oMap == null || oAccount == null || !oAccount.aUnlocks.Contains(bstrUnlock) || m_strChosenSerial == null || !IsDeviceOf(m_strChosenSerial))
                return ERR_FAILED;
            m_oDevice.Set("unlock." + oMap.strName, bstrUnlock);
            return ERR_NOERROR;
        }

        public int SaveBackup(string bstrFileName)
        {
            lock (m_oDeviceLock)
            {
                if (!m_oDevice.IsPresent)
                {
                    PostUpdate(DLLM_SAVE_BACKUP_FAIL);
                    return ERR_FAILED;
                }
                if (File.Exists(bstrFileName)) File.Delete(bstrFileName);
                ZipFile.CreateFromDirectory(m_oDevice.strPath, bstrFileName);
            }
            return ERR_NOERROR;
        }

        public int RestoreBackup(string bstrFileName)
        {
            lock (m_oDeviceLock)
            {
                if (!m_oDevice.IsPresent || !File.Exists(bstrFileName))
                {
                    PostUpdate(DLLM_RESTORE_BACKUP_FAIL);
                    return ERR_FAILED;
                }
                DirectoryInfo oDevice = new DirectoryInfo(m_oDevice.strPath);
                foreach (DirectoryInfo d in oDevice.GetDirectories()) d.Delete(true);
                foreach (FileInfo f in oDevice.GetFiles()) f.Delete();
                ZipFile.ExtractToDirectory(bstrFileName, m_oDevice.strPath);
            }
            return ERR_NOERROR;
        }

        public int GetPowerStatus(out int nPower)
        {
            throw new NotSupportedException();
        }

        public int GetFirmwareVer(out double dVer)
        {
            throw new NotSupportedException();
        }

        public int GetMapPath(out string bstrMapPath)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region the download job
        // Posts a phase's start and, step by step, its percent and seconds left; false when cancelled.
        bool Steps(int nStart, Action<int> oStep)
        {
            PostUpdate(nStart);
            for (int i = 1; i <= nSteps; i++)
            {
                if (m_bCancel) return false;
                oStep(i);
                Thread.Sleep(nStepMs);
                PostUpdate(nStart + STATUS, i * 100 / nSteps);
                PostUpdate(nStart + SECONDS_LEFT, (nSteps - i) * nStepMs / 1000);
            }
            return !m_bCancel;
        }

        static IEnumerable<string> Chunks(List<string> aFiles, int i)
        {
            int nPer = (aFiles.Count + nSteps - 1) / nSteps;
            return aFiles.Skip((i - 1) * nPer).Take(nPer);
        }

        // The free space of the drive that holds the folder: the mounted drive with the longest
        // root that the folder's path starts with.
        static long FreeSpace(string strFolder)
        {
            string strFull = Path.GetFullPath(strFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return DriveInfo.GetDrives()
                .Where(d => strFull.StartsWith(d.Name.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Name.Length).First().AvailableFreeSpace;
        }

        /// <summary>
        /// Downloads the package into the temp folder's ContentManager, unzips it into
        /// ContentManager\Update and installs it on the device. This program's own package is only
        /// unzipped: CmTray starts its Cm_Setup.exe. An item whose catalog size (in KB) does not fit
        /// on the temp folder's drive is not downloaded, and a package that is not a valid zip fails
        /// while it is unzipped.
        /// </summary>
        void RunJob(string strKey)
        {
            try
            {
                CatalogItem oItem = m_oServer.Catalog().FirstOrDefault(c => c.DownloadKey == strKey);
                string strPackage = oItem == null ? null : m_oServer.PackagePath(oItem);
                if (strPackage == null || !File.Exists(strPackage))
                {
                    PostUpdate(DLLM_DOWNLOAD_ERROR);
                    return;
                }
                string strWork = Path.Combine(Path.GetTempPath(), "ContentManager");
                string strZip = Path.Combine(strWork, oItem.strPackage);
                string strUpdate = Path.Combine(strWork, "Update");
                Directory.CreateDirectory(strWork);
                long nSizeKb;
                if (long.TryParse(oItem.strSize, out nSizeKb) && nSizeKb * 1024 > FreeSpace(strWork))
                {
                    PostUpdate(DLLM_LOW_DISK_ERROR);
                    return;
                }

                byte[] aData = File.ReadAllBytes(strPackage);
                int nChunk = (aData.Length + nSteps - 1) / nSteps;
                using (FileStream oOut = File.Create(strZip))
                {
                    if (!Steps(DLLM_DOWNLOAD_START, i => oOut.Write(aData, Math.Min((i - 1) * nChunk, aData.Length), Math.Max(0, Math.Min(nChunk, aData.Length - (i - 1) * nChunk)))))
                        return;
                }
                PostUpdate(DLLM_DOWNLOAD_START + COMPLETE);
                Thread.Sleep(nStepMs);
                if (m_bCancel) return;

                bool bMap = oItem.strKind == "freemap" || oItem.strKind == "salemap";
                if (bMap && oItem.strNeedsFirmware != "" && CompareVersions(m_oDevice.Get("firmware") ?? "0", oItem.strNeedsFirmware) < 0)
                {
                    PostUpdate(DLLM_PND_NEEDS_TO_BE_UPDATED);
                    return;
                }

                if (Directory.Exists(strUpdate)) Directory.Delete(strUpdate, true);
                Directory.CreateDirectory(strUpdate);
                using (ZipArchive oZip = ZipFile.OpenRead(strZip))
                {
                    List<ZipArchiveEntry> aEntries = oZip.Entries.Where(e => e.Name != "").ToList();
                    List<string> aNames = aEntries.Select(e => e.FullName).ToList();
                    if (!Steps(DLLM_UNZIP_START, i =>
                    {
                        foreach (string strName in Chunks(aNames, i))
                        {
                            string strTarget = Path.Combine(strUpdate, strName);
                            Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
                            aEntries.First(e => e.FullName == strName).ExtractToFile(strTarget, true);
                        }
                    }))
                        return;
                    PostUpdate(DLLM_UNZIP_START + COMPLETE);
                    if (oItem.strKind == "cmapp") return;

                    string strTargetDir = bMap ? Path.Combine(Path.Combine(m_oDevice.strPath, "maps"), oItem.strName) : Path.Combine(m_oDevice.strPath, "firmware");
                    bool bLost = false;
                    if (!Steps(DLLM_UPDATE_START, i =>
                    {
                        lock (m_oDeviceLock)
                        {
                            if (bLost || !m_oDevice.IsPresent)
                            {
                                bLost = true;
                                return;
                            }
                            foreach (string strName in Chunks(aNames, i))
                            {
                                string strTarget = Path.Combine(strTargetDir, strName);
                                Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
                                File.Copy(Path.Combine(strUpdate, strName), strTarget, true);
                            }
                        }
                    }))
                        return;
                    lock (m_oDeviceLock)
                    {
                        if (bLost || !m_oDevice.IsPresent)
                        {
                            PostUpdate(DLLM_UPDATE_ERROR);
                            return;
                        }
                        m_oDevice.Set(bMap ? "map." + oItem.strName : "firmware", oItem.strVersion);
                    }
                }
                PostUpdate(DLLM_UPDATE_START + COMPLETE);
                if (bMap) PostUpdate(DLLM_MAP_UPDATE_COMPLETE);
            }
            catch (InvalidDataException)
            {
                PostUpdate(DLLM_UNZIP_ERROR);
            }
            catch (Exception)
            {
                PostUpdate(DLLM_UPDATE_ERROR);
            }
            finally
            {
                PostUpdate(DLLM_SCRIPT_COMPLETE);
            }
        }
        #endregion
    }
}
