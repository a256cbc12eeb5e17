/*
 * Holds the Win32 message numbers and the codes that the content manager control reports, along
 * with a PostMessage import for queueing window messages. Nothing here keeps state: every member
 * except the extern call is a compile-time constant.
 */
using System;
using System.Runtime.InteropServices;

namespace CmTray
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Imports Win32 PostMessage, which puts the message in the target window's queue and
        /// returns without waiting for it to be handled. The IntPtr result is nonzero when posting
        /// succeeded.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Unicode, EntryPoint="PostMessage")]
        public static extern IntPtr PostMessage(IntPtr nHwnd, Int32 nMsg, IntPtr wParam, IntPtr lParam);
        
        // POWERBROADCAST
        public const Int32 WM_POWERBROADCAST = 0x0218; // = 536;
        /// <summary>
        /// This is the wParam of WM_POWERBROADCAST when the system asks whether it may suspend.
        /// Answering with BROADCAST_QUERY_DENY refuses that request.
        /// </summary>
        public const Int32 PBT_APMQUERYSUSPEND = 0;
        public const Int32 BROADCAST_QUERY_DENY = 0x424D5144; // = 1112363332;

        // USER DEFINED
        public const Int32 WM_USER = 0x400; // = 1024;
        /// <summary>
        /// Private messages sit above WM_USER: this one is 1024 + 257 = 1281 and the next is 1282,
        /// so neither collides with system messages below 0x400.
        /// </summary>
        public const Int32 WM_CMNOTIFY = WM_USER + 257;
        public const Int32 WM_CMCONTENTUPDATE = WM_USER + 258;

        //CM Callback MSG
        public const Int32 DLLM_INITDLL_PASS = 512;
        /// <summary>
        /// In each pair here and in the next group, the FAIL code is the PASS code plus 512, e.g.
        /// 512 and 1024, or 528 and 1040.
        /// </summary>
        public const Int32 DLLM_INITDLL_FAIL = 1024;
        public const Int32 DLLM_DISPOSE_PASS = 528;
        public const Int32 DLLM_DISPOSE_FAIL = 1040;

        public const Int32 DLLM_CONNECT_PASS = 544;
        public const Int32 DLLM_CONNECT_FAIL = 1056;
        public const Int32 DLLM_DISCONNECT_PASS = 560;
        public const Int32 DLLM_DISCONNECT_FAIL = 1072;
        public const Int32 DLLM_GET_SERIAL_NUMBER_FAIL = 1088;

        /// <summary>
        /// Across all the DLLM codes, values below 1024 report success or progress, while values
        /// from 1024 up report failures or conditions such as a needed update or a missing SD card.
        /// </summary>
        public const Int32 DLLM_AUTHORIZE_MAP_FAILURE = 1089;
        public const Int32 DLLM_PND_NEEDS_TO_BE_UPDATED = 1090;
        public const Int32 DLLM_SD_CARD_NEEDS_TO_BE_INSERTED = 1091;
        public const Int32 DLLM_GET_POWER_STATUS_FAIL = 1104;
        public const Int32 DLLM_GET_FIRMWARE_VERSION_FAIL = 1120;
        public const Int32 DLLM_RESET_TFF_FAIL = 1136;
        public const Int32 DLLM_GET_ALL_CONTENT_INFO_FAIL = 1152;
        public const Int32 DLLM_GET_MAP_PATH_FAIL = 1168;
        public const Int32 DLLM_SAVE_BACKUP_FAIL = 1184;
        public const Int32 DLLM_RESTORE_BACKUP_FAIL = 1200;

        /// <summary>
        /// Download, unzip and update each use four consecutive codes for start, status, complete
        /// and seconds left (704–707, 720–723, 736–739). Each also has an error code in the
        /// 1024-and-up range.
        /// </summary>
        public const Int32 DLLM_DOWNLOAD_START = 704;
        public const Int32 DLLM_DOWNLOAD_STATUS = 705;
        public const Int32 DLLM_DOWNLOAD_COMPLETE = 706;
        public const Int32 DLLM_DOWNLOAD_STATUS_SECONDS_LEFT = 707;
        public const Int32 DLLM_DOWNLOAD_ERROR = 1216;
        public const Int32 DLLM_LOW_DISK_ERROR = 1217;
        public const Int32 DLLM_URL_CONNECTION = 1218;

        public const Int32 DLLM_UNZIP_START = 720;
        public const Int32 DLLM_UNZIP_STATUS = 721;
        public const Int32 DLLM_UNZIP_COMPLETE = 722;
        public const Int32 DLLM_UNZIP_STATUS_SECONDS_LEFT = 723;
        public const Int32 DLLM_UNZIP_ERROR = 1232;

        public const Int32 DLLM_UPDATE_START = 736;
        public const Int32 DLLM_UPDATE_STATUS = 737;
        public const Int32 DLLM_UPDATE_COMPLETE = 738;
        public const Int32 DLLM_UPDATE_STATUS_SECONDS_LEFT = 739;
        /// <summary>
        /// Further update outcomes follow the four-code block at 740 and 744–746, and they stay
        /// below 1024.
        /// </summary>
        public const Int32 DLLM_MAP_UPDATE_COMPLETE = 740;
        public const Int32 DLLM_NEW_CM_DOWNLOAD_COMPLETED = 744;
        public const Int32 DLLM_UPDATE_FORMATING_PND = 745;
        public const Int32 DLLM_UPDATE_VALIDATING_DOWNLOADED_FILE = 746;

        /// <summary>
        /// Update error codes run consecutively from 1248 to 1254.
        /// </summary>
        public const Int32 DLLM_UPDATE_ERROR = 1248;
        public const Int32 DLLM_UPDATE_ID_ERROR = 1249;
        public const Int32 DLLM_UPDATE_SOFTWARE_ERROR = 1250;
        public const Int32 DLLM_UPDATE_POWER_ERROR = 1251;
        public const Int32 DLLM_REMOVE_DATA_PARTITION_ERROR = 1252;
        public const Int32 DLLM_CONVERT_PND_ERROR = 1253;
        public const Int32 DLLM_UPDATE_PARTITION_ERROR = 1254;

        public const Int32 DLLM_SCRIPT_COMPLETE = 767;

        //CM Device Callback MSG
        public const Int32 CM_DEVCHANGE         = 1;
        /// <summary>
        /// The device callback kinds are small numbers kept apart from the DLLM range, and 3 is not
        /// among them.
        /// </summary>
        public const Int32 CM_ERRORMSG          = 2;
        public const Int32 CM_LOGINMSG          = 4;
        public const Int32 CM_REGISTERMSG       = 5;
    }
}
