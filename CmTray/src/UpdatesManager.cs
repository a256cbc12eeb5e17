/*
 * Holds shared static update state and starts or cancels a download through GlobalManager.cmc.
 * ActiveUpdates records the key and asks cmc to activate it; on success it marks that key as the
 * latest and clears bCancelUpdates. CancelUpdates calls cmc only while that flag is false, so it
 * sends a cancel only after a successful activation. The other fields are flags and progress
 * values that other code sets and reads.
 */
using System;
using ContentMgrLib;

namespace CmTray
{
    public static class UpdatesManager
    {
        /// <summary>
        /// Starts true, so a CancelUpdates before any successful ActiveUpdates makes no cmc call.
        /// </summary>
        public static bool bCancelUpdates = true;
        public static bool bActivate = false;
        public static bool bGetNow = false;     // Should immediately update

        public static int nUpdatePercent = -2;
        public static int nUpdateSecondsLeft = 0;

        public static string strCurrentDownloadKey = null;
        public static string strLatestDownloadKey = null;

        public static bool bCmapInstallConfirmed = false;
        public static bool bPndNeedsToBeUpdated = false;
        public static bool bPrepareExit = false;
        public static bool bPrepareUpdateCm = false;

        public static bool bLowDiskError = false;
        public static bool bUpdateCompleted = false;
        public static bool bMapUpdateCompleted = false;

        public static bool bPndNeedsToRestart = false;

        /// <summary>
        /// Group ids of the updates, on DevicesRegistry's GROUP_ bits.
        /// </summary>
        public enum UpdatingGroup
        {
            PndFirmware = DevicesRegistry.GROUP_PND_SOFTWARE,
            DisplayableFreeMaps = DevicesRegistry.GROUP_FREE_MAP,
            CmApp = DevicesRegistry.GROUP_CM_AP,
            PurchasedMaps = DevicesRegistry.GROUP_PURCHASED_MAP,
            GooglePoi = 0x10
        }

        public enum UpdatingStatus
        {
            Unknown,
            Downloading,
            Downloaded,
            Unzipping,
            Unzipped,
            Installing,
            Installed,
            Stop
        }

        public static void ActiveUpdates(string strDownloadKey)
        {
            // Null or empty keys return before any state changes.
            if (strDownloadKey == null || strDownloadKey == "")
                return;

            try
            {
                // Set before the cmc call, so it keeps the new key even if ActiveDownload throws,
                // while strLatestDownloadKey and bCancelUpdates change only on success.
                strCurrentDownloadKey = strDownloadKey;
                string strItem = null;
                // Shortens the key only for the log: an 80-character key is logged as its first 50
                // characters plus "...", 53 in all, and a 50-character key is logged whole.
                if (strDownloadKey.Length > 50)
                {
                    strItem = strDownloadKey.Substring(0, 50);
                    strItem += "...";
                }
                else
                {
                    strItem = strDownloadKey;
                }
                MxLog.Info(string.Format("call cmc.ActiveUpdates() DownloadKey={0}", strItem));
                GlobalManager.cmc.ActiveDownload(strCurrentDownloadKey);
                strLatestDownloadKey = strCurrentDownloadKey;
                bCancelUpdates = false;
            }
            catch (System.Runtime.InteropServices.COMException oError)
            {
                MxLog.Error(oError.Message);
            }
            catch (System.Exception oError)
            {
                MxLog.Error(oError.Message);
            }
        }

        public static void CancelUpdates()
        {
            try
            {
                // Cleared first, whether or not a cancel is sent or succeeds.
                strCurrentDownloadKey = null;
                if (bCancelUpdates == false)
                {
                    MxLog.Info("call cmc.CancelUpdates()");
                    GlobalManager.cmc.CancelUpdates();
                    // Reached only if cmc.CancelUpdates returns; after a throw the flag stays
                    // false and the next call tries again.
                    bCancelUpdates = true;
                }
            }
            catch (System.Runtime.InteropServices.COMException oError)
            {
                MxLog.Error(oError.Message);
            }
            catch (System.Exception oError)
            {
                MxLog.Error(oError.Message);
            }
        }
    }

}// namespace CmTray
