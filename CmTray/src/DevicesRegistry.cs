/*
 * Keeps per-device profiles under a DevProfile key beneath the application's current-user key,
 * with one subkey per profile whose name is the profile name. Load reads every subkey into the
 * shared static DeviceProfiles list and parses firmware and map entries with StringToUpdatingInfo.
 * Reload empties the list first, because Load only appends. The Clear, rename, remove and
 * not-remind methods work on the registry directly: they find a device by scanning each profile
 * for a Serial# value equal to the given serial, and they leave DeviceProfiles untouched, so
 * callers need Reload to see their changes. GetDefaultDevice, GetExistDevice and GetDevice search
 * only the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace CmTray
{
	public static class DevicesRegistry
	{
		// Group
		public const int GROUP_UNKNOWN			= 0x00;
		/// <summary>
		/// Each group is a separate power of two, so groups combine with OR into masks;
		/// GROUP_UNKNOWN (0) means no group, and ClearAllUpdatingInfo rejects it.
		/// </summary>
		public const int GROUP_PND_SOFTWARE		= 0x01;
		public const int GROUP_FREE_MAP			= 0x02;
		public const int GROUP_CM_AP			= 0x04;
		public const int GROUP_PURCHASED_MAP	= 0x08;
		/// <summary>
		/// Worked values: GROUP_ACTIVATE = 0x01|0x08 = 0x09, GROUP_CHECK = 0x02|0x04|0x08 = 0x0E,
		/// and GROUP_ALL = 0x0E|0x01 = 0x0F, which sets every group bit.
		/// </summary>
		public const int GROUP_ACTIVATE			= (GROUP_PND_SOFTWARE | GROUP_PURCHASED_MAP);
		public const int GROUP_CHECK			= (GROUP_FREE_MAP | GROUP_CM_AP | GROUP_PURCHASED_MAP);
		public const int GROUP_ALL				= (GROUP_CHECK | GROUP_PND_SOFTWARE);

		// What ClearAllUpdatingInfo clears, on the GROUP_ bits.
		[Flags]
		public enum OperationType
		{
			/// <summary>
			/// The members reuse the group bits, so (int)(Update | PurchasedContent) equals 0x09
			/// and can be passed straight to ClearAllUpdatingInfo.
			/// </summary>
			Update				= GROUP_PND_SOFTWARE,
			NewContent			= GROUP_FREE_MAP,
			NewUpdate			= GROUP_CM_AP,
			PurchasedContent	= GROUP_PURCHASED_MAP
		}

		// Private window message after GlobalConstants' own, and the answer MainForm gives it
		// while updating.
		public enum MessageValue
		{
			WM_DEVICEFORMCLOSED = GlobalConstants.WM_USER + 259
		}
		public enum MessageExit
		{
			WM_DEVICEFORMCLOSED_UPDATING = 1
		}

		// Profiles
		public static List<DeviceProfileInfo> DeviceProfiles = new List<DeviceProfileInfo>();

		// PathString
		private static string strRegDevices		= "DevProfile";
		/// <summary>
		/// Value and subkey names inside each device subkey; Load matches the same names as
		/// literals in its switch, so renaming one here also needs a change there.
		/// </summary>
		private static string strRegSerialNo	= "Serial#";
		private static string strRegIsNew		= "IsNew";
		private static string strRegFirmware	= "Firmware";
		private static string strRegFirmVerNotRemind = "FirmVer_NotRemind";
		private static string strRegPurchasedMap	= "PurchaseMap";
		private static string strRegFreeMap			= "FreeMap";

		// Functions
		// Load all configuration data
		public static void Load()
		{
			// The key is opened read-only; when the DevProfile key is missing the method returns
			// silently and DeviceProfiles keeps whatever it already held.
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return;

			// Each subkey is one profile, and the subkey name becomes strProfileName.
			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach(string strDev in strDevListKey)
			{
				DeviceProfileInfo dpiInfo = new DeviceProfileInfo();
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev);

				try
				{
					dpiInfo.strProfileName = strDev;

					// Every value goes through ToString, so DWORD values arrive as decimal text,
					// which Convert.ToUInt32 then parses for IsExist and IsNew; value names not
					// listed in the switch are ignored.
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach(string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						switch (strValue)
						{
							case "Serial#":
								dpiInfo.strSerialNo = strEach;
								break;
							case "ModelName":
								dpiInfo.strModelName = strEach;
								break;
							case "IsExist":
								dpiInfo.nIsConnected = Convert.ToUInt32(strEach);
								break;
							case "IsNew":
								dpiInfo.nIsNew = Convert.ToUInt32(strEach);
								break;
							case "DriveLetter":
								dpiInfo.strDriveLetter = strEach;
								break;
							case "PndToken":
								dpiInfo.strPndToken = strEach;
								break;

							case "Firmware":
								// StringToUpdatingInfo leaves nGroupId at 0, so the group is
								// stamped here; when there is no Firmware value, oUiFirmware stays
								// a default struct whose nGroupId is 0.
								dpiInfo.oUiFirmware = StringToUpdatingInfo(strEach);
								dpiInfo.oUiFirmware.nGroupId = GROUP_PND_SOFTWARE;
								break;
							case "FirmVer":
								dpiInfo.strFirmVer = strEach;
								break;
							case "FirmVer_NotRemind":
								dpiInfo.strFirmVerNotRemind = strEach;
								break;

							default:
								break;
						}
					}

					// Purchased Map Data.
					dpiInfo.aPurchasedMaps = new List<UpdatingInfo>();
					// The map subkey holds one value per map. Empty values are skipped, and those
					// are exactly what the Clear methods leave, so a cleared entry drops out of
					// the list on the next load. Both lists are created even when the subkey is
					// absent, so they are never null after Load.
					RegistryKey regKeyPurchasedMaps = regDeviceInfo.OpenSubKey(strRegPurchasedMap);
					try
					{
						if (regKeyPurchasedMaps != null)
						{
							string[] strPurchasedMaps = regKeyPurchasedMaps.GetValueNames();
							foreach (string strPurchasedMap in strPurchasedMaps)
							{
								string strEach = regKeyPurchasedMaps.GetValue(strPurchasedMap).ToString();
								if (strEach != null && strEach.Length > 0)
								{
									UpdatingInfo uiData = StringToUpdatingInfo(strEach);
									uiData.nGroupId = GROUP_PURCHASED_MAP;
									dpiInfo.aPurchasedMaps.Add(uiData);
								}
							}
						}
					}
					finally
					{
						if (regKeyPurchasedMaps != null) regKeyPurchasedMaps.Dispose();
					}

					// Free Map Data
					dpiInfo.aFreeMaps = new List<UpdatingInfo>();
					RegistryKey regKeyFreeMaps = regDeviceInfo.OpenSubKey(strRegFreeMap);
					try
					{
						if (regKeyFreeMaps != null)
						{
							string[] strFreeMaps = regKeyFreeMaps.GetValueNames();
							foreach (string strFreeMap in strFreeMaps)
							{
								string strEach = regKeyFreeMaps.GetValue(strFreeMap).ToString();
								if (strEach != null && strEach.Length > 0)
								{
									UpdatingInfo uiData = StringToUpdatingInfo(strEach);
									uiData.nGroupId = GROUP_FREE_MAP;
									dpiInfo.aFreeMaps.Add(uiData);
								}
							}
						}
					}
					finally
					{
						if (regKeyFreeMaps != null) regKeyFreeMaps.Dispose();
					}
				}
				finally
				{
					// Disposal sits in finally so the handle is released even when parsing throws,
					// for example Convert.ToUInt32 on non-numeric text. The exception still
					// propagates, this profile is not added, and profiles added earlier in the
					// loop stay in the list.
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}

				// Add to deivce profiles.
				DeviceProfiles.Add(dpiInfo);
			}
			regCmSubTree.Dispose();
		}

		// Reload all configuration data
		public static void Reload()
		{
			// The list has to be cleared first, because Load appends and would otherwise duplicate
			// every profile.
			DeviceProfiles.Clear();
			Load();
		}

		// Clear device updatign infomation
		public static bool ClearAllUpdatingInfo(int nGroupIds)
		{
			// nGroupIds is a mask of GROUP_ bits. For example, GROUP_CHECK (0x0E) blanks all free
			// and purchased map values of every device and calls
			// UpdatesRegistry.ClearCmapUpdatingInfo, but leaves Firmware alone because bit 0x01 is
			// clear. Returns false for 0 or when the DevProfile key is missing.
			if (nGroupIds == GROUP_UNKNOWN) return false;

			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				// Opened writable because values are overwritten. Values are set to an empty
				// string rather than deleted, so their names remain and Load skips them.
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					if ((nGroupIds & GROUP_PND_SOFTWARE) > 0)
					{
						regDeviceInfo.SetValue(strRegFirmware, "");
					}
					if ((nGroupIds & GROUP_FREE_MAP) > 0)
					{
						RegistryKey regKeyFreeMaps = regDeviceInfo.OpenSubKey(strRegFreeMap, true);
						try
						{
							if (regKeyFreeMaps != null)
							{
								string[] strFreeMaps = regKeyFreeMaps.GetValueNames();
								foreach (string strFreeMap in strFreeMaps)
								{
									regKeyFreeMaps.SetValue(strFreeMap, "");
								}
							}
						}
						finally
						{
							if (regKeyFreeMaps != null) regKeyFreeMaps.Dispose();
						}
					}
					if ((nGroupIds & GROUP_PURCHASED_MAP) > 0)
					{
						RegistryKey regKeyPurchasedMaps = regDeviceInfo.OpenSubKey(strRegPurchasedMap, true);
						try
						{
							if (regKeyPurchasedMaps != null)
							{
								string[] strPurchasedMaps = regKeyPurchasedMaps.GetValueNames();
								foreach (string strPurchasedMap in strPurchasedMaps)
								{
									regKeyPurchasedMaps.SetValue(strPurchasedMap, "");
								}
							}
						}
						finally
						{
							if (regKeyPurchasedMaps != null) regKeyPurchasedMaps.Dispose();
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
			}
			regCmSubTree.Dispose();

			// Clear "CM" LastUpdated.
			if ((nGroupIds & GROUP_CM_AP) > 0)
			{
				// The CM bit does not depend on any device, so it is handled once after the device
				// loop.
				UpdatesRegistry.ClearCmapUpdatingInfo();
			}
			
			return true;
		}

		// Clear firmware of specified deivce update information
		public static bool ClearFirmwareUpdatingInfo(string strSerialNo)
		{
			// Blanks Firmware on the first profile, in subkey order, whose Serial# matches; later
			// profiles with the same serial are left alone. Returns true only when a match was
			// found.
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						// The value name and the serial are compared with exact, case-sensitive
						// string equality.
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							regDeviceInfo.SetValue(strRegFirmware, "");
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				// Stops scanning the remaining profiles once the device has been handled.
				if (blResult) break;
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Clear specified free map of specified deivce update information
		public static bool ClearFreeMapUpdatingInfo(string strSerialNo, string strDownloadKey)
		{
			// Finds the device by serial, then walks the FreeMap value names, parses each name
			// with StringToUpdatingInfo, and blanks the first entry whose strDownloadKey equals
			// strDownloadKey.
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							RegistryKey regKeyFreeMaps = regDeviceInfo.OpenSubKey(strRegFreeMap, true);
							try
							{
								if (regKeyFreeMaps != null)
								{
									string[] strFreeMaps = regKeyFreeMaps.GetValueNames();
									foreach (string strFreeMap in strFreeMaps)
									{
										if (strFreeMap != null && strFreeMap != "")
										{
											UpdatingInfo uiData = StringToUpdatingInfo(strFreeMap);
											if (uiData.strDownloadKey == strDownloadKey)
											{
												regKeyFreeMaps.SetValue(strFreeMap, "");
												break;
											}
										}
									}
								}
							}
							finally
							{
								if (regKeyFreeMaps != null) regKeyFreeMaps.Dispose();
							}
							// true only means the device was found; it is set whether or not the
							// FreeMap key exists and whether or not any entry was blanked.
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Clear all free maps of specified deivce update information
		public static bool ClearAllFreeMapUpdatingInfo(string strSerialNo)
		{
			// Does for the first profile with this serial what ClearAllUpdatingInfo does with
			// GROUP_FREE_MAP for all profiles, and returns true once the device is found, even if
			// it has no FreeMap key.
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							RegistryKey regKeyFreeMaps = regDeviceInfo.OpenSubKey(strRegFreeMap, true);
							try
							{
								if (regKeyFreeMaps != null)
								{
									string[] strFreeMaps = regKeyFreeMaps.GetValueNames();
									foreach (string strFreeMap in strFreeMaps)
									{
										regKeyFreeMaps.SetValue(strFreeMap, "");
									}
								}
							}
							finally
							{
								if (regKeyFreeMaps != null) regKeyFreeMaps.Dispose();
							}
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Clear specified purchased map of specified deivce update information
		public static bool ClearPurchasedMapUpdatingInfo(string strSerialNo, string strDownloadKey)
		{
			// Purchased-map counterpart of ClearFreeMapUpdatingInfo, with the same name parsing,
			// the same first-match blanking and the same meaning for the return value.
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							RegistryKey regKeyPurchased = regDeviceInfo.OpenSubKey(strRegPurchasedMap, true);
							try
							{
								if (regKeyPurchased != null)
								{
									string[] strPurchasedMaps = regKeyPurchased.GetValueNames();
									foreach (string strPurchased in strPurchasedMaps)
									{
										if (strPurchased != null && strPurchased != "")
										{
											UpdatingInfo uiData = StringToUpdatingInfo(strPurchased);
											if (uiData.strDownloadKey == strDownloadKey)
											{
												regKeyPurchased.SetValue(strPurchased, "");
												break;
											}
										}
									}
								}
							}
							finally
							{
								if (regKeyPurchased != null) regKeyPurchased.Dispose();
							}
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Clear all purchased maps of specified deivce update information
		public static bool ClearAllPurchasedMapUpdatingInfo(string strSerialNo)
		{
			// Blanks every PurchaseMap value of the first profile with this serial; returns true
			// once the device is found, even if it has no PurchaseMap key.
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							RegistryKey regKeyPurchased = regDeviceInfo.OpenSubKey(strRegPurchasedMap, true);
							try
							{
								if (regKeyPurchased != null)
								{
									string[] strPurchasedMaps = regKeyPurchased.GetValueNames();
									foreach (string strPurchased in strPurchasedMaps)
									{
										regKeyPurchased.SetValue(strPurchased, "");
									}
								}
							}
							finally
							{
								if (regKeyPurchased != null) regKeyPurchased.Dispose();
							}
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Clear "New" mark of specified device
		public static bool ClearNewMark(string strSerialNo)
		{
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							// The int 0 is stored as a DWORD; Load later reads it back through
							// ToString and Convert.ToUInt32 into nIsNew.
							regDeviceInfo.SetValue(strRegIsNew, 0);

							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Whether specified profile name is exist.
		public static bool IsExistName(string strProfileName)
		{
			// Returns false both when no profile has the name and when the DevProfile key is
			// missing.
			bool blResult = false;

			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				// Registry key names are not case sensitive, so neither is the comparison.
				if (string.Equals(strDev, strProfileName, StringComparison.OrdinalIgnoreCase))
				{
					blResult = true;
					break;
				}
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Update specified device profile name as strNewProfileName.
		// The specified profile name must not exist another device in the profiles.
		public static bool UpdateName(string strSerialNo, string strNewProfileName)
		{
			if (strSerialNo == null || strSerialNo == "") return false;
			if (strNewProfileName == null || strNewProfileName == "") return false;

			bool blResult = false;
			// Checked before the search, and case-insensitively, so renaming "Car" to "CAR"
			// returns false, because the device's own subkey already matches.
			if (IsExistName(strNewProfileName)) return false;

			string strProfileName = null;
			RegistryKey regSoftware = Registry.CurrentUser;
			// The parent is opened with full control because RenameSubKey works on this key; the
			// device subkeys are only read, so they are opened read-only.
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							strProfileName = strDev;
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			if (blResult)
			{
				RegistryUtility regUtility = new RegistryUtility();
				// RenameSubKey's own result is not checked, so blResult reports only that the
				// device was found.
				regUtility.RenameSubKey(regCmSubTree, strProfileName, strNewProfileName);
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// Remove specified device.
		public static bool Remove(string strSerialNo)
		{
			// Deletes the whole subkey tree of the first profile with this serial, including its
			// FreeMap and PurchaseMap subkeys; profiles with the same serial further on are kept.
			if (strSerialNo == null || strSerialNo == "") return false;

			bool blResult = false;
			string strProfileName = null;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
			if (regCmSubTree == null) return false;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							strProfileName = strDev;
							blResult = true;
							break;
						}
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
				if (blResult) break;
			}

			if (blResult)
			{
				regCmSubTree.DeleteSubKeyTree(strProfileName);
			}

			regCmSubTree.Dispose();
			return blResult;
		}

		// GetFirmwareNotRemind
		public static string GetFirmwareNotRemind(string strSerialNo)
		{
			// "0" is returned when the serial is empty, the DevProfile key is missing, no profile
			// matches, or the matching profile has no FirmVer_NotRemind value.
			string strResult = "0";
			if (strSerialNo == null || strSerialNo == "") return strResult;

			bool blFind = false;
			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
			if (regCmSubTree == null) return strResult;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue).ToString();
						if (strValue == strRegSerialNo && strEach == strSerialNo)
						{
							blFind = true;
							break;
						}
					}

					if (blFind)
					{
						strResult = regDeviceInfo.GetValue(strRegFirmVerNotRemind, "0").ToString();
						break;
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
			}

			regCmSubTree.Dispose();
			return strResult;
		}

		// SetFirmwareNotRemind
		public static void SetFirmwareNotRemind(string strSerialNo, string strValue)
		{
			if (strSerialNo == null || strSerialNo == "") return;
			// An empty or null value is stored as "0", the same default GetFirmwareNotRemind
			// returns, so writing "" and reading back gives "0".
			if (strValue == null || strValue == "") strValue = "0";
			bool blFind = false;

			RegistryKey regSoftware = Registry.CurrentUser;
			RegistryKey regCmSubTree = regSoftware.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegDevices);
			if (regCmSubTree == null) return;

			string[] strDevListKey = regCmSubTree.GetSubKeyNames();
			foreach (string strDev in strDevListKey)
			{
				RegistryKey regDeviceInfo = regCmSubTree.OpenSubKey(strDev, true);
				try
				{
					string[] strValues = regDeviceInfo.GetValueNames();
					foreach (string strValue1 in strValues)
					{
						string strEach = regDeviceInfo.GetValue(strValue1).ToString();
						if (strValue1 == strRegSerialNo && strEach == strSerialNo)
						{
							blFind = true;
							break;
						}
					}

					if (blFind)
					{
						// The value kind is set explicitly, so the value is stored as a string
						// whatever strValue holds.
						regDeviceInfo.SetValue(strRegFirmVerNotRemind, strValue, RegistryValueKind.String);
						break;
					}
				}
				finally
				{
					if (regDeviceInfo != null) regDeviceInfo.Dispose();
				}
			}
		}

		// Get default device( prior to connected )
		public static bool GetDefaultDevice(out DeviceProfileInfo dpiDefault)
		{
			// Returns false only for an empty list, in which case dpiDefault is a default struct
			// with null strings and null lists.
			bool blResult = false;
			dpiDefault = new DeviceProfileInfo();

			if (DeviceProfiles.Count == 0) return false;

			// Return the connected device if one is found
			foreach (DeviceProfileInfo dpi in DeviceProfiles)
			{
				if (dpi.nIsConnected > 0)
				{
					dpiDefault = dpi;
					blResult = true;
					break;
				}
			}

			// No connected device, but the list is not empty.
			if (!blResult)
			{
				dpiDefault = DeviceProfiles[0];
			}

			// true whenever the list is non-empty: it returns the first connected profile in list
			// order, or else DeviceProfiles[0].
			return true;
		}

		// Check if the connected device exists and return device information.
		public static bool GetExistDevice(out DeviceProfileInfo dpiReturn)
		{
			bool blResult = false;
			// Unlike GetDefaultDevice there is no fallback: this returns true only when some
			// profile has nIsConnected above 0, and it logs when the list is empty.
			dpiReturn = new DeviceProfileInfo();

			if (DeviceProfiles.Count == 0)
			{
				MxLog.Info("DeviceProfiles.Count == 0");
				return false;
			}

			foreach (DeviceProfileInfo dpi in DeviceProfiles)
			{
				if (dpi.nIsConnected > 0)
				{
					dpiReturn = dpi;
					blResult = true;
					break;
				}
			}

			return blResult;
		}

		// Return device profiles infomation that specified device serial no.
		public static bool GetDevice(string strSerialNo, out DeviceProfileInfo dpiReturn)
		{
			bool blResult = false;
			// DeviceProfileInfo is a struct, so the returned value is a copy. Changing its scalar
			// fields does not alter the list entry, but its List fields refer to the same lists
			// that the entry holds.
			dpiReturn = new DeviceProfileInfo();
			if (strSerialNo == null || strSerialNo == "") return false;
			if (DeviceProfiles.Count == 0) return false;

			foreach (DeviceProfileInfo dpi in DeviceProfiles)
			{
				if (dpi.strSerialNo == strSerialNo)
				{
					dpiReturn = dpi;
					blResult = true;
					break;
				}
			}

			return blResult;
		}

		// UpdatingInfo structure
		public struct UpdatingInfo
		{
			/// <summary>
			/// StringToUpdatingInfo fills every field except nGroupId, which the caller sets from
			/// the GROUP_ bits.
			/// </summary>
			public int	nGroupId;
			public string strName;
			public bool bIsUpdate;
			public string strLocalVer;
			public string strServerVer;
			public int	nSize;
			public string strDownloadKey;
		}

		// DeviceProfileInfo structure
		public struct DeviceProfileInfo
		{
			/// <summary>
			/// Load fills these fields from the registry; values that are missing stay null or 0.
			/// </summary>
			public string strProfileName;
			public string strSerialNo;
			public string strModelName;
			/// <summary>
			/// Read from the IsExist value; any value above 0 counts as connected in
			/// GetDefaultDevice and GetExistDevice.
			/// </summary>
			public uint nIsConnected;
			public uint nIsNew;
			public string strDriveLetter;
			public string strPndToken;
			public UpdatingInfo oUiFirmware;
			public string strFirmVer;
			public string strFirmVerNotRemind;
			public List<UpdatingInfo> aPurchasedMaps;
			public List<UpdatingInfo> aFreeMaps;
		}

		// StringToUpdatingInfo
		public static UpdatingInfo StringToUpdatingInfo(string strUpdate)
		{
			char[] cReg = {'|'};
			// With a count of 6, Split returns at most six parts, and any extra '|' stays in the
			// last part. For example, "Map|1|1.0|2.0|1024|a|b" gives the name "Map", bIsUpdate
			// true, local version "1.0", server version "2.0", nSize 1024 and strDownloadKey
			// "a|b".
			string[] strUpdateValues = strUpdate.Split(cReg, 6);

			string strOneValue = null;
			UpdatingInfo oUpdatingInfo = new UpdatingInfo();

			// Input with fewer than six fields, such as "Map|1|1.0", returns a default struct with
			// null strings, false and 0.
			if (strUpdateValues.Length == 6)
			{
				if (strUpdateValues[0] != null) oUpdatingInfo.strName = strUpdateValues[0].Trim();

				strOneValue = strUpdateValues[1];
				if (strOneValue != null)
				{
					strOneValue = strUpdateValues[1].Trim();
					// Any trimmed value other than "0", including an empty field, counts as an
					// update.
					oUpdatingInfo.bIsUpdate = (strOneValue == "0") ? false : true;
				}
				else
				{
					oUpdatingInfo.bIsUpdate = false;
				}

				if (strUpdateValues[2] != null) oUpdatingInfo.strLocalVer = strUpdateValues[2].Trim();
				if (strUpdateValues[3] != null) oUpdatingInfo.strServerVer = strUpdateValues[3].Trim();

				strOneValue = strUpdateValues[4];
				if (strOneValue != null)
				{
					strOneValue = strUpdateValues[4].Trim();
					if (strOneValue != "")
					{
						// Convert.ToInt32 throws FormatException on text such as "1k", which
						// propagates to the caller; a field of only spaces trims to empty and
						// gives 0.
						oUpdatingInfo.nSize = Convert.ToInt32(strOneValue);
					}
					else
					{
						oUpdatingInfo.nSize = 0;
					}
				}
				else
				{
					oUpdatingInfo.nSize = 0;
				}

				if (strUpdateValues[5] != null) oUpdatingInfo.strDownloadKey = strUpdateValues[5].Trim();
			}

			return oUpdatingInfo;
		}
	}
}
