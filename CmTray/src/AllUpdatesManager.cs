/*
 * Builds a flat list of pending updates for all known devices plus the CM application, and asks
 * the COM component to fetch fresh update info. Reload clears the static oUpdates list and refills
 * it from DevicesRegistry profiles and UpdatesRegistry, filtered by the nGroup bit mask.
 * CurrentUpdatesManager later copies entries from that list into its own task list. GetUpdates and
 * GetActivateUpdates only issue the COM queries and log any exception, while IsRemindMe compares
 * server versions against stored "don't remind" versions. Count and any read of oUpdates reflect
 * the registry only as of the last Reload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CmTray
{
    public static class AllUpdatesManager
    {
        /// <summary>
        /// Masks for Reload, over the UpdatesManager.UpdatingGroup bits.
        /// </summary>
        [Flags]
        public enum UpdateMask
        {
            /// <summary>
            /// Each mask is a union of UpdatingGroup bits meant to be passed to Reload as nGroup;
            /// for example, Reload with ServerUpdatingMask adds firmware and CM application entries
            /// but no map entries.
            /// </summary>
            ServerUpdatingMask = UpdatesManager.UpdatingGroup.PndFirmware | UpdatesManager.UpdatingGroup.CmApp,
            DevicesUpdatingMask = UpdatesManager.UpdatingGroup.DisplayableFreeMaps,
            ServerPurchasableMask = UpdatesManager.UpdatingGroup.PurchasedMaps,
            ServerPurchasedMask = UpdatesManager.UpdatingGroup.PurchasedMaps
        }

        //
        // updates and installed maps
        //
        public struct UpdatingDetail
        {
            /// <summary>
            /// Device serial the entry belongs to; it is empty for the CM application entry, which
            /// is not tied to a device.
            /// </summary>
            public string strSerialNo;
            public DevicesRegistry.UpdatingInfo oUi;
        };

        /// <summary>
        /// Shared static list rebuilt by Reload and read directly by CurrentUpdatesManager; entries
        /// are structs, so changing one means writing the modified copy back by index.
        /// </summary>
        public static List<UpdatingDetail> oUpdates = new List<UpdatingDetail>();

        /// <summary>
        /// nGroup is tested bit by bit, so several groups can be requested at once. Entries go in
        /// per device as firmware, then purchased maps, then free maps, and the CM application
        /// entry, if any, is appended last.
        /// </summary>
        public static void Reload( int nGroup )
        {
            // Starts from empty each time, so a Reload with a narrower mask drops entries added by
            // an earlier, wider one.
            oUpdates.Clear();

            foreach (DevicesRegistry.DeviceProfileInfo oInfo in DevicesRegistry.DeviceProfiles)
            {
                if ((nGroup & (int)UpdatesManager.UpdatingGroup.PndFirmware) > 0)
                {
                    if (oInfo.oUiFirmware.bIsUpdate && oInfo.oUiFirmware.strDownloadKey != null && oInfo.oUiFirmware.strDownloadKey.Length > 0)
                    {
                        // Firmware needs the update flag, a non-empty download key and differing
                        // local and server version strings; the comparison is textual, so "1.0"
                        // and "1.00" count as different.
                        if ( oInfo.oUiFirmware.strLocalVer != oInfo.oUiFirmware.strServerVer )
                        {
                            UpdatingDetail oDetail = new UpdatingDetail()
                            {
                                strSerialNo = oInfo.strSerialNo,
                                oUi = oInfo.oUiFirmware
                            };

                            oUpdates.Add(oDetail);
                        }
                    }
                }


                //
                // get purchased map list from the host pc
                //
                if ( (nGroup & (int)UpdatesManager.UpdatingGroup.PurchasedMaps) > 0)
                {
                    foreach (DevicesRegistry.UpdatingInfo oUi in oInfo.aPurchasedMaps)
                    {
                        // Purchased maps need the update flag and a download key, but no version
                        // comparison.
                        if (oUi.bIsUpdate && oUi.strDownloadKey != null && oUi.strDownloadKey.Length > 0)
                        {
                            UpdatingDetail oDetail = new UpdatingDetail()
                            {
                                strSerialNo = oInfo.strSerialNo,
                                oUi = oUi
                            };

                            oUpdates.Add(oDetail);
                        }
                    }
                }

                //
                // get free map list from the host pc
                //
                if ( (nGroup & (int)UpdatesManager.UpdatingGroup.DisplayableFreeMaps ) > 0)
                {
                    foreach (DevicesRegistry.UpdatingInfo oUi in oInfo.aFreeMaps)
                    {
                        // Free maps are listed whenever they have a download key, whether or not
                        // bIsUpdate is set.
                        if (oUi.strDownloadKey != null && oUi.strDownloadKey.Length > 0)
                        {
                            UpdatingDetail oDetail = new UpdatingDetail()
                            {
                                strSerialNo = oInfo.strSerialNo,
                                oUi = oUi
                            };

                            oUpdates.Add(oDetail);
                        }
                    }
                }
            }


            // Check CMAP updates
            if ((nGroup & (int)UpdatesManager.UpdatingGroup.CmApp) > 0)
            {
                DevicesRegistry.UpdatingInfo uiCmap;
                bool bHasNewCmap = UpdatesRegistry.GetCmapUpdate(out uiCmap);
                // The out value's fields are consulted only when GetCmapUpdate returns true,
                // because && stops evaluation on false.
                if (bHasNewCmap && uiCmap.bIsUpdate && uiCmap.strLocalVer != uiCmap.strServerVer)
                {
                    UpdatingDetail oDetail = new UpdatingDetail()
                    {
                        strSerialNo = "",
                        oUi = uiCmap
                    };

                    oUpdates.Add(oDetail);
                }
            }
        }

        /// <summary>
        /// Reflects the last Reload: 0 before any Reload or when nothing matched.
        /// </summary>
        public static int Count()
        {
            return oUpdates.Count;
        }

        public static void GetUpdates()
        {
            // Cleared before the queries start, so it is reset even if a query then throws.
            UpdatesManager.bCmapInstallConfirmed = false;

            try
            {
                // The same placeholder object receives every call's out array.
                object o = new object();

                //
                // get update pnd info
                //
                foreach (DevicesRegistry.DeviceProfileInfo i in DevicesRegistry.DeviceProfiles)
                {
                    string strSerialNo = i.strSerialNo;
                    if (strSerialNo != null && strSerialNo.Length > 0)
                    {
                        // Devices with a null or empty serial are skipped. Any exception on one
                        // device ends the loop and also skips the content group query, since both
                        // catch blocks only log.
                        GlobalManager.cmc.GetUpdatePNDInfo(strSerialNo, out o);
                        GlobalManager.cmc.GetUpdateOpenContentInfo(strSerialNo, out o);
                    }
                }

                //
                // get update content group info
                //
                GlobalManager.cmc.GetUpdateCGInfo(out o);
            }
            catch(System.Runtime.InteropServices.COMException e)
            {
                MxLog.Error( e.Message );
            }
            catch( Exception e )
            {
                MxLog.Error(e.Message);
            }
        }

        public static void GetActivateUpdates()
        {
            try
            {
                object o = new object();

                //
                // get update pnd info
                //
                {
                    // Only the default device is queried here, unlike GetUpdates, and
                    // bCmapInstallConfirmed is left as it is. When the default serial is empty,
                    // only the content query runs.
                    string strSerialNo = GlobalManager.strDefaultSerialNo;
                    if (strSerialNo != null && strSerialNo.Length > 0)
                        GlobalManager.cmc.GetUpdatePNDInfo(strSerialNo, out o);
                }

                //
                // get update content group info
                //
                GlobalManager.cmc.GetUpdateContentInfo(out o);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                MxLog.Error(e.Message);
            }
            catch (Exception e)
            {
                MxLog.Error(e.Message);
            }
        }

        /// <summary>
        /// Returns true as soon as any firmware or app update has a server version numerically
        /// above the stored "don't remind" version. Versions are read with a dot as the decimal
        /// point, whatever the system's culture; an empty, null or non-numeric string (such as
        /// "1.2.3") counts as 0. For example, a server version of "2.5" against a not-remind value
        /// of "2.4" returns true.
        /// </summary>
        public static bool IsRemindMe()
        {
            string strNotRemindVer = null;
            string strServerVer = null;

            double dNotRemindVer = 0;
            double dServerVer = 0;

            // Chcek PND firmware
            foreach (DevicesRegistry.DeviceProfileInfo oInfo in DevicesRegistry.DeviceProfiles)
            {
                // Reset on every pass: TryParse is skipped for empty strings, so without this a
                // value parsed for the previous device would carry over.
                dNotRemindVer = 0;
                dServerVer = 0;
                strNotRemindVer = DevicesRegistry.GetFirmwareNotRemind(oInfo.strSerialNo);
                if (strNotRemindVer != null && strNotRemindVer != "")
                    double.TryParse(strNotRemindVer, NumberStyles.Float, CultureInfo.InvariantCulture, out dNotRemindVer);


                strServerVer = oInfo.oUiFirmware.strServerVer;
                if (strServerVer != null && strServerVer != "")
                    double.TryParse(strServerVer, NumberStyles.Float, CultureInfo.InvariantCulture, out dServerVer);


                // A device whose not-remind value is at least its server version, or whose
                // bIsUpdate is false, triggers no reminder, and the loop moves on to the next
                // device.
                if ( (dServerVer > dNotRemindVer) && oInfo.oUiFirmware.bIsUpdate )
                {
                    return true;
                }
            }


            {
                // Check CMAP updates
                dNotRemindVer = 0;
                dServerVer = 0;
                strNotRemindVer = UpdatesRegistry.GetCmapVerNotRemind();
                if (strNotRemindVer != null && strNotRemindVer != "")
                    double.TryParse(strNotRemindVer, NumberStyles.Float, CultureInfo.InvariantCulture, out dNotRemindVer);

                DevicesRegistry.UpdatingInfo uiCmap;
                bool bHasNewCmap = UpdatesRegistry.GetCmapUpdate(out uiCmap);
                if (bHasNewCmap)
                {
                    strServerVer = uiCmap.strServerVer;
                    if (strServerVer != null && strServerVer != "")
                        double.TryParse(strServerVer, NumberStyles.Float, CultureInfo.InvariantCulture, out dServerVer);
                }

                // If GetCmapUpdate returned false, dServerVer stays 0, so this test fails unless
                // the not-remind value parsed as negative.
                if ((dServerVer > dNotRemindVer) && uiCmap.bIsUpdate)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
