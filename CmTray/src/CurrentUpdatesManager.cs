/*
 * Keeps the ordered task list of updates being worked through, keyed by download key, with each
 * entry's status and whether it is selected for install. Entries come from
 * AllUpdatesManager.oUpdates through Add, AddToTop and the Add helpers. StartNotInstalledUpdates
 * hands the first pending entry's key to UpdatesManager.ActiveUpdates, and status changes come
 * back through UpdateStatus, UpdateInstalled and UpdateItem. An entry is pending when bInstallOpen
 * is set and its status is neither Stop nor Installed; the same test drives the count, the
 * first-pending lookup and IsAllInstalled. Moving an entry to Installed also clears its saved
 * update info in the registry.
 */
using System.Collections.Generic;

namespace CmTray
{
    public static class CurrentUpdatesManager
    {
        //
        // Start
        //
        public static void Init()
        {
            // Empties the task list only; strSelSerialNo and the AllUpdatesManager list are left
            // untouched.
            oUpdates.Clear();
        }

        //
        // Display
        //
        public static string strSelSerialNo = null;

        /// <summary>
        /// Stored by value in oUpdates, so a copy read in foreach cannot change the list; the for
        /// loops below read an entry, modify it and assign it back.
        /// </summary>
        public struct UpdatingProgressDetail
        {
            public string strSerialNo;
            public DevicesRegistry.UpdatingInfo oUi;
            public UpdatesManager.UpdatingStatus nStatus;
            public bool bInstallOpen;                      // Whether to install newly
        };

        /// <summary>
        /// Order matters: the first pending entry is the one started next, which is why several
        /// methods move entries to index 0.
        /// </summary>
        public static List<UpdatingProgressDetail> oUpdates = new List<UpdatingProgressDetail>();

        //
        // install
        //
        public static int GetNotInstalledTaskCount()
        {
            // Example: entries (open, Unknown), (open, Installed) and (closed, Unknown) give 1.
            int nRet = 0;
            foreach (UpdatingProgressDetail oItem in oUpdates)
            {
                if ( oItem.bInstallOpen && oItem.nStatus != UpdatesManager.UpdatingStatus.Stop && oItem.nStatus != UpdatesManager.UpdatingStatus.Installed)
                    nRet++;
            }
            return nRet;
        }

        public static bool StartNotInstalledUpdates()
        {
            int nAvailCnt = GetNotInstalledTaskCount();
            MxLog.Info(string.Format("[CurrentUpdatesManager.StartNotInstalledUpdates] - Available: {0} Task(s)", nAvailCnt));

            // Logs each pending entry with a running number; this loop only writes the log and
            // does not change the list.
            int nIndex = 0;
            foreach (UpdatingProgressDetail oItem in oUpdates)
            {
                if (oItem.bInstallOpen && oItem.nStatus != UpdatesManager.UpdatingStatus.Stop && oItem.nStatus != UpdatesManager.UpdatingStatus.Installed)
                {
                    MxLog.Info(string.Format("No:{0} - {1}", nIndex, oItem.oUi.strName));
                    nIndex++;
                }                    
            }


            DevicesRegistry.UpdatingInfo oUi;
            // If nothing is pending, the method returns false. A pending entry with an empty
            // download key also returns false without starting anything, and later entries are not
            // tried.
            bool bRet = GetFirstNotInstalled(out oUi );
            if (!bRet)
            {
                MxLog.Info("No updates in update list");
                return false;
            }
            
            if( oUi.strDownloadKey == null || oUi.strDownloadKey == "" )
                return false;

            // Only the first pending entry's key is passed on per call.
            UpdatesManager.ActiveUpdates(oUi.strDownloadKey );
            return true;
        }

        public static bool GetFirstNotInstalled(out DevicesRegistry.UpdatingInfo oItem )
        {
            // The out value is a default UpdatingInfo when nothing is pending, so the return value
            // must be checked before using it.
            oItem = new DevicesRegistry.UpdatingInfo();
            bool bRet = false;
            foreach (UpdatingProgressDetail oi in CurrentUpdatesManager.oUpdates )
            {
                if (oi.bInstallOpen && oi.nStatus != UpdatesManager.UpdatingStatus.Stop && oi.nStatus != UpdatesManager.UpdatingStatus.Installed)
                {
                    oItem = oi.oUi;
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }

        // When the pnd firmware has been updated, the group ids:1,2 in the oUpdates list will be set to installed too.
        public static void SetInstalledTaskDeviceRelated()
        {
            // Marks every firmware and free map entry Installed through UpdateInstalled, which
            // also clears their registry info. UpdateInstalled rescans the whole list for each
            // key, so all entries sharing a key are updated.
            int i = 0;
            int count = oUpdates.Count;
            for (i = count - 1; i >= 0; i--)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.PndFirmware || oInfo.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.DisplayableFreeMaps)
                {
                    CurrentUpdatesManager.UpdateInstalled(oInfo.oUi.strDownloadKey, true);
                }
            }
        }

        /// <summary>
        /// Same as above, for the DisplayableFreeMaps entries.
        /// </summary>
        public static void SetInstalledTaskFreeMapsRelated()
        {
            // UpdateInstalled leaves entries that are already Installed as they are, so their
            // registry info is not cleared again.
            int i = 0;
            int count = oUpdates.Count;
            for (i = count - 1; i >= 0; i--)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.DisplayableFreeMaps)
                {
                    CurrentUpdatesManager.UpdateInstalled(oInfo.oUi.strDownloadKey, true);
                }
            }
        }

        /// <summary>
        /// Same as above, for the PurchasedMaps entries.
        /// </summary>
        public static void SetInstalledTaskPurchasedMapsRelated()
        {
            // Purchased map entries go through the per-key registry clear in ClearUpdatingInfo.
            int i = 0;
            int count = oUpdates.Count;
            for (i = count - 1; i >= 0; i--)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.PurchasedMaps)
                {
                    CurrentUpdatesManager.UpdateInstalled(oInfo.oUi.strDownloadKey, true);
                }
            }
        }

        public static bool IsExist( string strDownloadKey )
        {
            // A null or empty key never matches, even if an entry with an empty key is in the
            // list.
            if (strDownloadKey == null || strDownloadKey == "")
                return false;

            foreach (UpdatingProgressDetail oItem in oUpdates)
            {
                if (oItem.oUi.strDownloadKey == strDownloadKey)
                    return true;
            }
            return false;
        }

        public static void Add(string strSerialNo, DevicesRegistry.UpdatingInfo oItem)
        {
            // No duplicate check is made: adding an existing key creates a second entry, and the
            // update methods below then change both.
            MxLog.Info(string.Format("Add task: {0} - {1}", strSerialNo, oItem.strName ));

            UpdatingProgressDetail oInfo = new UpdatingProgressDetail()
            {
                strSerialNo = strSerialNo,
                oUi = oItem,
                nStatus = UpdatesManager.UpdatingStatus.Unknown,
                bInstallOpen = true
            };

            oUpdates.Add(oInfo);
        }

        public static void AddToTop( string strSerialNo, DevicesRegistry.UpdatingInfo oItem)
        {
            UpdatingProgressDetail oInfo = new UpdatingProgressDetail()
            {
                strSerialNo = strSerialNo,
                oUi = oItem,
                nStatus = UpdatesManager.UpdatingStatus.Unknown,
                bInstallOpen = true
            };

            // Each call pushes the earlier front entries down one place, so repeated calls leave
            // the last added item first.
            oUpdates.Insert(0, oInfo);
        }

        public static void AddDevicePurchasedMaps( string strSerialNo )
        {
            MxLog.Info(string.Format("AddDevicePurchasedMaps - {0} related", strSerialNo ));

            foreach (AllUpdatesManager.UpdatingDetail oUpdate  in AllUpdatesManager.oUpdates)
            {
                // Reads only entries that AllUpdatesManager.Reload added with the PurchasedMaps
                // bit; if that Reload did not include the group, nothing is added.
                if(oUpdate.strSerialNo == strSerialNo && oUpdate.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.PurchasedMaps)
                    CurrentUpdatesManager.Add(strSerialNo, oUpdate.oUi);
            }
        }

        /// <summary>
        /// Puts the device's PndFirmware entries at the front. If there are several, the last one
        /// found ends up first.
        /// </summary>
        public static bool AddPndSoftwareForNeedsToBeUpdated(string strSerialNo )
        {
            bool bAdded = false;

            foreach (AllUpdatesManager.UpdatingDetail oUpdate in AllUpdatesManager.oUpdates)
            {
                if (oUpdate.strSerialNo == strSerialNo && oUpdate.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.PndFirmware)
                {
                    CurrentUpdatesManager.AddToTop(strSerialNo, oUpdate.oUi);
                    bAdded = true;
                }
            }

            return bAdded;
        }

        /// <summary>
        /// Sets the status of every entry with this key without clearing registry info, unlike
        /// UpdateStatus. With bAddIfNotExist and no match, a new entry is appended with a null
        /// serial and bInstallOpen false, so it never counts as pending.
        /// </summary>
        public static void UpdateItem(DevicesRegistry.UpdatingInfo oItem, UpdatesManager.UpdatingStatus nStatus, bool bAddIfNotExist)
        {
            if (oItem.strDownloadKey == null || oItem.strDownloadKey == "")
                return;

            bool bFound = false;
            bool bChanged = false;

            for( int i = 0; i < oUpdates.Count; i++ )
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.strDownloadKey == oItem.strDownloadKey)
                {
                    if (oInfo.nStatus != nStatus)
                    {
                        oInfo.nStatus = nStatus;
                        bChanged = true;
                    }
                    // The copy is assigned back so the change reaches the list.
                    if( bChanged )
                        oUpdates[i] = oInfo;
                    bFound = true;
                }
            }

            if( !bFound && bAddIfNotExist )
            {
                UpdatingProgressDetail oInfo = new UpdatingProgressDetail()
                {
                    oUi = oItem,
                    nStatus = nStatus
                };

                oUpdates.Add(oInfo);
            }
        }

        public static bool UpdateItemToTop(string strDownloadKey)
        {
            bool bRet = false;

            if (strDownloadKey == null || strDownloadKey == "")
                return bRet;

            for (int i = 0; i < oUpdates.Count; i++)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];

                // Only the first match is moved. Example: keys [A, B, C] with C give [C, A, B];
                // with A the list stays as it is and true is still returned.
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                {
                    if( i != 0 )
                    {
                        oUpdates.RemoveAt(i);
                        oUpdates.Insert(0, oInfo);
                    }

                    bRet = true;
                    break;
                }
            }

            return bRet;
        }

        public static bool UpdatePndSoftwareItemToTop()
        {
            bool bRet = false;

            for (int i = 0; i < oUpdates.Count; i++)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];

                // Each firmware entry is moved to the front in turn. Moved items land before i, so
                // the loop never revisits them, and the last firmware entry found ends up first.
                if (oInfo.oUi.nGroupId == (int)UpdatesManager.UpdatingGroup.PndFirmware )
                {
                    if (i != 0)
                    {
                        oUpdates.RemoveAt(i);
                        oUpdates.Insert(0, oInfo);
                    }

                    bRet = true;
                }
            }

            return bRet;
        }

        public static bool UpdateStatus( string strDownloadKey, UpdatesManager.UpdatingStatus nStatus)
        {
            if (strDownloadKey == null || strDownloadKey == "")
                return false;

            bool bRet = false;

            // Every entry with the key is updated, and true is returned when any entry matches,
            // even if its status was already nStatus.
            for (int i = oUpdates.Count - 1; i >= 0; i--)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                {
                    if (oInfo.nStatus != nStatus)
                    {
                        oInfo.nStatus = nStatus;

                        // Registry info is cleared only on a change into Installed, once for each
                        // matching entry that changes.
                        if( nStatus == UpdatesManager.UpdatingStatus.Installed )
                        {
                            ClearUpdatingInfo(oInfo.oUi.nGroupId, strDownloadKey);
                        }

                        oUpdates[i] = oInfo;
                    }

                    bRet = true;
                }
            }
            return bRet;
        }

        public static bool UpdateInstalled(string strDownloadKey, bool bInstalled)
        {
            if (strDownloadKey == null || strDownloadKey == "")
                return false;

            bool bRet = false;

            for (int i = oUpdates.Count - 1; i >= 0; i--)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                {
                    // Entries that are already Installed are left alone, so the registry clear
                    // runs only on the first transition to Installed.
                    if (oInfo.nStatus != UpdatesManager.UpdatingStatus.Installed )
                    {
                        oInfo.nStatus = UpdatesManager.UpdatingStatus.Installed;

                        ClearUpdatingInfo(oInfo.oUi.nGroupId, strDownloadKey );

                        oUpdates[i] = oInfo;
                    }

                    bRet = true;
                }
            }

            return bRet;
        }

        static void ClearUpdatingInfo(int nGroupId, string strDownloadKey )
        {
            // The firmware, free map and purchased map clears use
            // GlobalManager.strDefaultSerialNo, not the entry's own strSerialNo, and the firmware
            // clear ignores the key. GooglePoi and any unlisted group clear nothing.
            switch( nGroupId )
            {
                case (int)UpdatesManager.UpdatingGroup.PndFirmware:
                    {
                        DevicesRegistry.ClearFirmwareUpdatingInfo(GlobalManager.strDefaultSerialNo);
                    }
                    break;
                case (int)UpdatesManager.UpdatingGroup.DisplayableFreeMaps:
                    {
                        DevicesRegistry.ClearFreeMapUpdatingInfo(GlobalManager.strDefaultSerialNo, strDownloadKey );
                    }
                    break;
                case (int)UpdatesManager.UpdatingGroup.CmApp:
                    {
                        UpdatesRegistry.ClearCmapUpdatingInfo();
                    }
                    break;
                case (int)UpdatesManager.UpdatingGroup.GooglePoi:
                    break;
                case (int)UpdatesManager.UpdatingGroup.PurchasedMaps:
                    {
                        DevicesRegistry.ClearPurchasedMapUpdatingInfo(GlobalManager.strDefaultSerialNo, strDownloadKey);
                    }
                    break;
            }
        }

        public static bool UpdateInstallOpen( string strDownloadKey, bool bInstallOpen )
        {
            if (strDownloadKey == null || strDownloadKey == "")
                return false;

            bool bRet = false;

            for (int i = 0; i < oUpdates.Count; i++)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                {
                    // As in UpdateInstalled, every entry with the key is changed, and true means a
                    // match was found, not that a value changed.
                    if (oInfo.bInstallOpen != bInstallOpen)
                    {
                        oInfo.bInstallOpen = bInstallOpen;
                        oUpdates[i] = oInfo;
                    }

                    bRet = true;
                }
            }

            return bRet;
        }

        public static void ClearInstallStatusForNotPurchasedMap()
        {
            bool bChanged = false;

            for (int i = 0; i < oUpdates.Count; i++)
            {
                UpdatingProgressDetail oInfo = oUpdates[i];
                // Every entry outside PurchasedMaps is deselected, so afterwards only purchased
                // map entries can be pending.
                if (oInfo.oUi.nGroupId != (int)UpdatesManager.UpdatingGroup.PurchasedMaps  )
                {
                    if (oInfo.bInstallOpen)
                    {
                        oInfo.bInstallOpen = false;
                        bChanged = true;
                    }

                    if( bChanged )
                        oUpdates[i] = oInfo;
                }
            }
        }

        public static bool GetItem(string strDownloadKey, out UpdatingProgressDetail oItem)
        {
            // Returns the first match only. On false, oItem stays a default struct whose oUi has a
            // null download key.
            oItem = new UpdatingProgressDetail();

            if (strDownloadKey == null || strDownloadKey == "")
                return false;

            foreach (UpdatingProgressDetail oInfo in oUpdates)
            {
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                {
                    oItem = oInfo;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unknown is returned both for a missing key and for an entry whose status is Unknown;
        /// IsExist tells the two apart.
        /// </summary>
        public static UpdatesManager.UpdatingStatus GetStatus(string strDownloadKey)
        {
            if (strDownloadKey == null || strDownloadKey == "")
                return UpdatesManager.UpdatingStatus.Unknown;

            foreach (UpdatingProgressDetail oInfo in oUpdates)
            {
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                    return oInfo.nStatus;
            }

            return UpdatesManager.UpdatingStatus.Unknown;
        }

        public static int GetGroupId(string strDownloadKey)
        {
            // Gives the first match's group id, and -1 for an empty or missing key.
            if (strDownloadKey == null || strDownloadKey == "")
                return -1;

            foreach (UpdatingProgressDetail oInfo in oUpdates)
            {
                if (oInfo.oUi.strDownloadKey == strDownloadKey)
                    return oInfo.oUi.nGroupId;
            }

            return -1;
        }

        public static bool IsAllInstalled()
        {
            bool bRet = false;
            foreach (UpdatingProgressDetail oInfo in CurrentUpdatesManager.oUpdates)
            {
                if (oInfo.bInstallOpen && oInfo.nStatus != UpdatesManager.UpdatingStatus.Stop && oInfo.nStatus != UpdatesManager.UpdatingStatus.Installed )
                {
                    bRet = true;
                    break;
                }
            }

            // Returns true when no entry is pending, including for an empty list.
            return !bRet;
        }

        public static bool IsUpdatesExist()
        {
            bool bRet = false;
            foreach (UpdatingProgressDetail oInfo in CurrentUpdatesManager.oUpdates)
            {
                // Returns true as soon as one entry passes this test; an empty list gives false.
                if ( oInfo.nStatus != UpdatesManager.UpdatingStatus.Stop || oInfo.nStatus == UpdatesManager.UpdatingStatus.Installed )
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }
    }
}
