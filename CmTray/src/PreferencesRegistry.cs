/*
 * Keeps the tray application's user preferences as static fields and moves them to and from a
 * Preferences subkey under HKEY_CURRENT_USER, beneath the key named by
 * GlobalRegistry.strRegValnotixCm. Load reads one setting, or every setting with PiAll, into the
 * fields, and creates the subkey when it is missing. Save writes the fields back, either one
 * setting or, with PiAll, six of them. Callers set a field and then call Save for its item. They
 * should read a field only after Load has filled it, or they see the initial values. The password
 * goes through ReadPassword and WritePassword, and DeleteKey removes the whole subkey.
 */
using System;

namespace CmTray
{
    public static class PreferencesRegistry
    {
        /// <summary>
        /// Stored in the ConnWay value as the text of its number, so Direct is "0" and Proxy is
        /// "1".
        /// </summary>
        public enum ConnectionWay
        {
            Direct = 0,
            Proxy = 1
        }
        /// <summary>
        /// Selects the setting Load or Save handles; PiAll makes Load read all ten settings but
        /// makes Save write only the six that come before PiCurrentLanguage.
        /// </summary>
        public enum PreferenceItem
        {
            PiRunAtStartup = 0,
            PiRememberAccount = 1,
            PiUserId = 2,
            PiPassword = 3,
            PiAutoCheckUpdates = 4,
            PiAskMeBackup = 5,
            PiCurrentLanguage = 6,
            PiConnWay = 7,
            PiProxySettings = 8,
            PiUserToken = 9,
            PiAll = 10
        }

        /// <summary>
        /// Proxy values read from the ProxyServer, ProxyPort, ProxyUsername and ProxyPassword
        /// strings; the port is kept as text and is "0" when none is stored.
        /// </summary>
        public struct ProxyConnectionParam
        {
            public string Server;
            public string Port;
            public string Username;
            public string Password;
        }

        /// <summary>
        /// These initial values hold until Load replaces them. When a value is missing from the
        /// registry, Load uses its own defaults, which match these except RememberAccount, which it
        /// reads as true.
        /// </summary>
        public static bool bRunAtStartup = true;
        public static bool bRememberAccount = false;
        public static string strUserId = "";
        public static string strPassword = "";
        public static bool bAutoCheckUpdates = true;
        public static bool bAskMeBackup = true;
        public static string strCurrentLanguage = "en-US";
        public static ConnectionWay nConnWay = ConnectionWay.Direct;
        /// <summary>
        /// Its strings stay null until Load reads PiProxySettings or PiAll, and
        /// RegistryKey.SetValue rejects a null value, so saving PiProxySettings before that throws.
        /// </summary>
        public static ProxyConnectionParam oProxyParam;
        /// <summary>
        /// Subkey name that Load and Save join with a backslash to GlobalRegistry.strRegValnotixCm,
        /// and that DeleteKey removes as a whole.
        /// </summary>
        private static string strRegPreferences = "Preferences";

        public static string strUserToken = "";

        /// <summary>
        /// Opens the key for reading only and copies the chosen stored values into the static
        /// fields. For PiAll it also rewrites the six core values when any of them was absent,
        /// which is how defaults get stored on first run.
        /// </summary>
        public static void Load(PreferenceItem item)
        {
            bool bOverRide = false;
            string sTmp;
            int nTmp;
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
            // When the subkey is missing it is created, so every later GetValue returns its
            // default instead of failing on a null key.
            Microsoft.Win32.RegistryKey rksubPreference = rk.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegPreferences);
            if (rksubPreference == null)
            {
                rksubPreference = rk.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegPreferences);
            }
            switch (item)
            {
                case PreferenceItem.PiRunAtStartup:
                    // The unboxing cast needs a DWORD, as Save writes; a string stored here throws
                    // InvalidCastException. Any number above zero counts as true.
                    nTmp = (int)rksubPreference.GetValue("RunAtStartup", 1);
                    bRunAtStartup = (nTmp > 0 ? true : false);
                    break;
                case PreferenceItem.PiRememberAccount:
                    // Convert.ToBoolean accepts "True" or "False" in any case, the form
                    // bool.ToString writes; any other text throws FormatException.
                    sTmp = rksubPreference.GetValue("RememberAccount", true.ToString()).ToString();
                    bRememberAccount = Convert.ToBoolean(sTmp);
                    break;
                case PreferenceItem.PiUserId:
                    strUserId = rksubPreference.GetValue("UserId", "").ToString();
                    break;
                case PreferenceItem.PiPassword:
                    strPassword = ReadPassword(rksubPreference);
                    break;
                case PreferenceItem.PiAutoCheckUpdates:
                    nTmp = (int)rksubPreference.GetValue("AutoCheckUpdates", 1);
                    bAutoCheckUpdates = (nTmp > 0 ? true : false);
                    break;
                case PreferenceItem.PiAskMeBackup:
                    sTmp = rksubPreference.GetValue("AskMeBackup", true.ToString()).ToString();
                    bAskMeBackup = Convert.ToBoolean(sTmp);
                    break;
                case PreferenceItem.PiCurrentLanguage:
                    strCurrentLanguage = rksubPreference.GetValue("CurrentLanguage", "en-US").ToString();
                    break;
                case PreferenceItem.PiConnWay:
                    sTmp = rksubPreference.GetValue("ConnWay", "0").ToString();
                    // Convert.ToByte takes text from "0" to "255", and the cast accepts numbers
                    // outside the enum without error; "1" gives Proxy.
                    nConnWay = (ConnectionWay)Convert.ToByte(sTmp);
                    break;
                case PreferenceItem.PiProxySettings:

                    oProxyParam.Server = rksubPreference.GetValue("ProxyServer", "").ToString();
                    oProxyParam.Port = rksubPreference.GetValue("ProxyPort", "0").ToString();
                    oProxyParam.Username = rksubPreference.GetValue("ProxyUsername", "").ToString();
                    oProxyParam.Password = rksubPreference.GetValue("ProxyPassword", "").ToString();
                    break;
                case PreferenceItem.PiUserToken:
                    strUserToken = rksubPreference.GetValue("UserToken", "").ToString();
                    break;
                // Each presence check comes before the read of the same value; GetValue without a
                // default returns null only when the value is missing.
                case PreferenceItem.PiAll:
                    //if some of the preference are not saved, we init all of them
                    if (rksubPreference.GetValue("RunAtStartup") == null)
                        bOverRide = true;

                    nTmp = (int)rksubPreference.GetValue("RunAtStartup", 1);
                    bRunAtStartup = (nTmp > 0 ? true : false);

                    if (rksubPreference.GetValue("RememberAccount") == null)
                        bOverRide = true;

                    sTmp = rksubPreference.GetValue("RememberAccount", true.ToString()).ToString();
                    bRememberAccount = Convert.ToBoolean(sTmp);

                    if (rksubPreference.GetValue("UserId") == null)
                        bOverRide = true;
                    strUserId = rksubPreference.GetValue("UserId", "").ToString();

                    // The check passes for either a protected binary password or an older string
                    // one.
                    if (rksubPreference.GetValue("Password") == null)
                        bOverRide = true;
                    strPassword = ReadPassword(rksubPreference);

                    if (rksubPreference.GetValue("AutoCheckUpdates") == null)
                        bOverRide = true;
                    nTmp = (int)rksubPreference.GetValue("AutoCheckUpdates", 1);
                    bAutoCheckUpdates = (nTmp > 0 ? true : false);

                    if (rksubPreference.GetValue("AskMeBackup") == null)
                        bOverRide = true;
                    sTmp = rksubPreference.GetValue("AskMeBackup", true.ToString()).ToString();
                    bAskMeBackup = Convert.ToBoolean(sTmp);

                    // The language, connection, proxy and token values are read with defaults but
                    // not checked, so their absence alone does not cause a rewrite.
                    strCurrentLanguage = rksubPreference.GetValue("CurrentLanguage", "en-US").ToString();

                    sTmp = rksubPreference.GetValue("ConnWay", "0").ToString();
                    nConnWay = (ConnectionWay)Convert.ToByte(sTmp);

                    oProxyParam.Server = rksubPreference.GetValue("ProxyServer", "").ToString();
                    oProxyParam.Port = rksubPreference.GetValue("ProxyPort", "0").ToString();
                    oProxyParam.Username = rksubPreference.GetValue("ProxyUsername", "").ToString();
                    oProxyParam.Password = rksubPreference.GetValue("ProxyPassword", "").ToString();

                    strUserToken = rksubPreference.GetValue("UserToken", "").ToString();
                    break;
            }
            // The read handle is closed before Save opens its own writable one. On first run the
            // subkey is new and every check finds null. Save then writes RunAtStartup 1,
            // RememberAccount "True", an empty UserId, the protected empty password,
            // AutoCheckUpdates 1 and AskMeBackup "True".
            rksubPreference.Close();
            if (bOverRide)
                Save(PreferenceItem.PiAll);
        }

        /// <summary>
        /// Writes the current field values for the chosen item in the kinds Load expects: DWORD 1
        /// or 0 for RunAtStartup and AutoCheckUpdates, bool text for the other two flags, and plain
        /// strings elsewhere.
        /// </summary>
        public static void Save(PreferenceItem item)
        {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
            // The second argument opens the key writable; a newly created key is writable as well.
            Microsoft.Win32.RegistryKey rksubPreference = rk.OpenSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegPreferences, true);
            if (rksubPreference == null)
            {
                rksubPreference = rk.CreateSubKey(GlobalRegistry.strRegValnotixCm + "\\" + strRegPreferences);
            }

            switch (item)
            {
                case PreferenceItem.PiRunAtStartup:
                    rksubPreference.SetValue("RunAtStartup", (bRunAtStartup ? 1 : 0), Microsoft.Win32.RegistryValueKind.DWord);
                    break;
                case PreferenceItem.PiRememberAccount:
                    rksubPreference.SetValue("RememberAccount", bRememberAccount.ToString(), Microsoft.Win32.RegistryValueKind.String);
                    break;
                case PreferenceItem.PiUserId:
                    rksubPreference.SetValue("UserId", strUserId, Microsoft.Win32.RegistryValueKind.String);
                    break;
                case PreferenceItem.PiPassword:
                    WritePassword(rksubPreference);
                    break;
                case PreferenceItem.PiAutoCheckUpdates:
                    rksubPreference.SetValue("AutoCheckUpdates", (bAutoCheckUpdates ? 1 : 0), Microsoft.Win32.RegistryValueKind.DWord);
                    break;
                case PreferenceItem.PiAskMeBackup:
                    rksubPreference.SetValue("AskMeBackup", bAskMeBackup.ToString(), Microsoft.Win32.RegistryValueKind.String);
                    break;
                // The control writes these four too (SetLang, SetHTTPProxy, Register), in the same
                // form, so PiAll leaves them to it.
                case PreferenceItem.PiCurrentLanguage:
                    rksubPreference.SetValue("CurrentLanguage", strCurrentLanguage, Microsoft.Win32.RegistryValueKind.String);
                    break;
                case PreferenceItem.PiConnWay:
                    // The enum's number is stored as text, matching the string Load parses with
                    // Convert.ToByte.
                    rksubPreference.SetValue("ConnWay", ((int)nConnWay).ToString(), Microsoft.Win32.RegistryValueKind.String);
                    break;
                case PreferenceItem.PiProxySettings:
                    rksubPreference.SetValue("ProxyServer", oProxyParam.Server, Microsoft.Win32.RegistryValueKind.String);
                    rksubPreference.SetValue("ProxyPort", oProxyParam.Port, Microsoft.Win32.RegistryValueKind.String);
                    rksubPreference.SetValue("ProxyUsername", oProxyParam.Username, Microsoft.Win32.RegistryValueKind.String);
                    rksubPreference.SetValue("ProxyPassword", oProxyParam.Password, Microsoft.Win32.RegistryValueKind.String);
                    break;
                case PreferenceItem.PiUserToken:
                    rksubPreference.SetValue("UserToken", strUserToken, Microsoft.Win32.RegistryValueKind.String);
                    break;
                // Any item value outside the named cases also lands here and writes the six core
                // settings.
                case PreferenceItem.PiAll:
                default:
                    rksubPreference.SetValue("RunAtStartup", (bRunAtStartup ? 1 : 0), Microsoft.Win32.RegistryValueKind.DWord);
                    rksubPreference.SetValue("RememberAccount", bRememberAccount.ToString(), Microsoft.Win32.RegistryValueKind.String);
                    rksubPreference.SetValue("UserId", strUserId, Microsoft.Win32.RegistryValueKind.String);
                    WritePassword(rksubPreference);
                    rksubPreference.SetValue("AutoCheckUpdates", (bAutoCheckUpdates ? 1 : 0), Microsoft.Win32.RegistryValueKind.DWord);
                    rksubPreference.SetValue("AskMeBackup", bAskMeBackup.ToString(), Microsoft.Win32.RegistryValueKind.String);
                    break;
            }
            rksubPreference.Close();
        }

        /// <summary>
        /// Removes the Preferences subkey and everything under it. Returns false only when the
        /// parent key is missing. If the Preferences subkey itself is missing, DeleteSubKeyTree
        /// throws; the finally block still closes the handle and the exception reaches the caller.
        /// The static fields keep their values, so a later Save writes them back.
        /// </summary>
        public static bool DeleteKey()
        {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
            // Asks for full control over the subtree, because deleting a subkey tree needs write
            // access on the parent.
            Microsoft.Win32.RegistryKey rksubPreference = rk.OpenSubKey(GlobalRegistry.strRegValnotixCm, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree,
                System.Security.AccessControl.RegistryRights.FullControl);
            if (rksubPreference == null)
                return false;
            try
            {
                rksubPreference.DeleteSubKeyTree(strRegPreferences);
            }
            finally
            {
                rksubPreference.Close();
            }
            return true;
        }

        // The password is kept protected for the user (DPAPI), not as plain text. A string value
        // is one saved before that, and is read as it is until the next save.
        private static string ReadPassword(Microsoft.Win32.RegistryKey rksubPreference)
        {
            // The as cast yields null both when the value is missing and when it is stored as a
            // string, so both cases go to the plain read.
            byte[] aPassword = rksubPreference.GetValue("Password") as byte[];
            if (aPassword == null)
                return rksubPreference.GetValue("Password", "").ToString();
            // Unprotect succeeds only for the Windows user who protected the bytes; otherwise it
            // throws CryptographicException, which Load does not catch. No extra entropy is
            // passed, matching WritePassword.
            return System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(aPassword, null,
                System.Security.Cryptography.DataProtectionScope.CurrentUser));
        }

        private static void WritePassword(Microsoft.Win32.RegistryKey rksubPreference)
        {
            // The password is encoded as UTF-8 before it is protected, the same encoding
            // ReadPassword decodes with. Saving replaces any older string value of the same name
            // with the binary form.
            byte[] aPassword = System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(strPassword), null,
                System.Security.Cryptography.DataProtectionScope.CurrentUser);
            rksubPreference.SetValue("Password", aPassword, Microsoft.Win32.RegistryValueKind.Binary);
        }
    }
}
