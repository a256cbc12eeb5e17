/*
 * Gathers program-wide helpers around one shared content manager control, cmc, and the default
 * device serial number in strDefaultSerialNo. Init loads the INI redirect, languages, preferences,
 * backups and devices, and the device methods later read DevicesRegistry. InitCmc hands a window
 * handle to the control and UnInitCmc releases it. CheckChoiceDevice and RefreshChoiceDevice look
 * a device up in DevicesRegistry and pass its serial number and connection state to the control's
 * ChoiceDev. Exceptions from calls into the control are logged through MxLog and not rethrown, so
 * callers still get true.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace CmTray
{
    public static class GlobalManager
    {

        /// <summary>
        /// Does nothing for a null or empty string, and the URL is logged before any process
        /// starts.
        /// </summary>
        public static void StartUrl(string strUrl)
        {
            if(strUrl != null && strUrl.Length > 0)
            {
                MxLog.Info(String.Format("Prepare start URL: {0}", strUrl));
                // Off Windows (Mono) a URL is not opened through the shell: xdg-open opens it.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    Process.Start(strUrl);
                else
                    Process.Start("xdg-open", "\"" + strUrl + "\"");
            }
        }
        /// <summary>
        /// Created when the class is first touched, so the COM object must be registered before any
        /// member of this class is used. Where there is no COM (off Windows) it is the control's
        /// stand-in, found by name next to the program.
        /// </summary>
        public static ContentMgrLib.ContentMgrCtrl cmc = (Environment.OSVersion.Platform == PlatformID.Win32NT)
            ? new ContentMgrLib.ContentMgrCtrlClass()
            : (ContentMgrLib.ContentMgrCtrl)Activator.CreateInstance(Type.GetType("ContentMgrStub.ContentMgrCtrlStub, ContentMgrStub", true));

        /// <summary>
        /// IsDeviceConnected reads this as the device to look up. IsExistCurrentDevice treats null
        /// or empty as no device.
        /// </summary>
        public static string strDefaultSerialNo = null;
        public static bool  bCheckNewData       = false;
	    /// <summary>
	    /// Matches on process name and skips this process's own ID, so any other process with the
	    /// same name makes it return true. ProcessName has no path or extension, so a same-named
	    /// executable from another folder also counts.
	    /// </summary>
	    public static bool IsRunning()
	    {
		    bool	bRet = false;
		    string	strMyName = Process.GetCurrentProcess().ProcessName;
		    int		nMyProcessID = Process.GetCurrentProcess().Id;
		    Process[] aProcess = Process.GetProcesses();
		    foreach(Process p in aProcess)
		    {
			    // 比较程序名
			    string strName;
			    try { strName = p.ProcessName; }
			    catch (InvalidOperationException) { continue; } // The process has exited meanwhile.
			    if (strMyName == strName && nMyProcessID != p.Id)
			    {
				    //如果只有一项匹配,则说明该实例已经在运行了
				    bRet = true;
				    break;
			    }
		    }
		    return bRet;
	    }

        /// <summary>
        /// Reloads only the user token from preferences on each call, so a token saved since
        /// startup is seen. Null and empty both count as not logged in.
        /// </summary>
        public static bool IsLogined()
        {
            PreferencesRegistry.Load( PreferencesRegistry.PreferenceItem.PiUserToken);
            if (PreferencesRegistry.strUserToken == null)
            {
                return false;
            }
            else
            {
                if (PreferencesRegistry.strUserToken.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsExistCurrentDevice()
        {
            if (strDefaultSerialNo != null && strDefaultSerialNo.Length > 0)
            {
                return true;
            }
            return false;
        }

 	    /// <summary>
 	    /// Points settings at CmTray.ini in the application's start folder before anything else
 	    /// loads, then loads languages and the registries. It returns true whenever it finishes.
 	    /// </summary>
 	    public static bool Init()
	    {
		    MxLog.Info("[GlobalManager.Init()] BEGIN");


		    RedirectConfig.Init(Application.StartupPath + "\\CmTray.ini");

		    //加载用户设置
		    LanguagesManager.Load();
		    PreferencesRegistry.Load(PreferencesRegistry.PreferenceItem.PiAll);
		    BackupsRegistry.Load();
		    DevicesRegistry.Load();

		    // This must follow the preference load above, because it applies the bRunAtStartup
		    // value read there.
		    GlobalRegistry.SetRunAtStartup(PreferencesRegistry.bRunAtStartup);

		    MxLog.Info("[GlobalManager.Init()] END");
		    return true;
	    }

        public static void InitCmc(IntPtr nHandle)
        {

            MxLog.Info("[GlobalManager.InitCmc()] BEGIN");
            try
            {
                // In a 64-bit process, ToInt32 throws OverflowException for a handle outside the
                // Int32 range. The general catch below then logs it and Initialize is never
                // called.
                int h = nHandle.ToInt32();
                // Initialize takes the handle by reference, hence the local copy.
                GlobalManager.cmc.Initialize(ref h);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                MxLog.Error(ex.Message);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }
            MxLog.Info("InitCmc() END");
        }

        public static void UnInitCmc()
        {
            MxLog.Info("[GlobalManager.UnInitCmc()] BEGIN");
            try
            {
                GlobalManager.cmc.Uninit();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                MxLog.Error(ex.Message);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }
            MxLog.Info("[GlobalManager.UnInitCmc()] END");
        }

        /// <summary>
        /// Returns false when strDefaultSerialNo has no entry in DevicesRegistry. Otherwise it
        /// returns true only for a positive nIsConnected.
        /// </summary>
        public static bool IsDeviceConnected()
        {
            bool bRet = false;
            bool bGet = false;
            DevicesRegistry.DeviceProfileInfo dev;

            string strSerialNo = CmTray.GlobalManager.strDefaultSerialNo;
            bGet = CmTray.DevicesRegistry.GetDevice(strSerialNo, out dev);
            if (bGet)
            {
                bRet = (dev.nIsConnected > 0) ? true : false;
            }
            return bRet;
        }

        /// <summary>
        /// Tries devices in order: whatever GetExistDevice returns, then strCurrentSn, then the
        /// registry default. E.g. with no existing device and an unknown strCurrentSn, the
        /// default's serial is chosen. It returns false only when no candidate is found or the
        /// serial is empty. Once ChoiceDev is attempted it returns true, even if the control threw.
        /// </summary>
        public static bool CheckChoiceDevice(string strCurrentSn, out string strReturnSn)
        {
            MxLog.Info("CheckChoiceDevice() BEGIN");
            strReturnSn = null;
            DevicesRegistry.DeviceProfileInfo  dev=new DevicesRegistry.DeviceProfileInfo();
            Boolean bGet = false;


            bGet = DevicesRegistry.GetExistDevice(out dev);

            if (!bGet)
            {
                bGet = DevicesRegistry.GetDevice(strCurrentSn, out dev);
            }
            if (!bGet)
            {
                bGet = DevicesRegistry.GetDefaultDevice(out dev);
                if (!bGet)
                {
                    return false;
                }
            }

            strReturnSn = dev.strSerialNo;
            if (strReturnSn == null || strReturnSn == "")
            { 
                return false;
            }
            try
            {
                MxLog.Info("\tCall ChoiceDev(...)");
                // A positive nIsConnected is passed as true, and zero or a negative value as
                // false.
                CmTray.GlobalManager.cmc.ChoiceDev(strReturnSn, (dev.nIsConnected > 0)? true: false);
                MxLog.Info(String.Format("SerialNo=\"{0}\"", strReturnSn));
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                MxLog.Error(ex.Message);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }
            MxLog.Info("CheckChoiceDevice() END");
            return true;
        }

        /// <summary>
        /// Unlike CheckChoiceDevice, only the given serial number is tried, with no fallback. It
        /// returns false for a null, empty or unregistered serial, and otherwise true even if
        /// ChoiceDev threw.
        /// </summary>
        public static bool RefreshChoiceDevice(string strSerialNo)
        {
            MxLog.Info("ChoiceDevice() BEGIN");

            if (strSerialNo == null || strSerialNo == "")
            {
                return false;
            }

            DevicesRegistry.DeviceProfileInfo dev;
            Boolean bGet = false;

            bGet = DevicesRegistry.GetDevice(strSerialNo, out dev);
            if (!bGet)
            {
                return false;
            }

            try
            {
                MxLog.Info("\tCall ChoiceDev(...)");
                CmTray.GlobalManager.cmc.ChoiceDev(strSerialNo, (dev.nIsConnected > 0) ? true : false);
                MxLog.Info(String.Format("SerialNo=\"{0}\"", strSerialNo));
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                MxLog.Error(ex.Message);
            }
            catch (Exception ex)
            {
                MxLog.Error(ex.Message);
            }
            MxLog.Info("ChoiceDevice() END");
            return true;
        }
    }
}
