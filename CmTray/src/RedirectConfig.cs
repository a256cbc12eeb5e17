/*
 * Holds the web addresses and the update check interval as static strings with built-in defaults,
 * which an INI file may override. Init opens the file and reads it only if it exists, so a missing
 * file leaves every default in place. Load replaces a value only when the file gives a non-blank
 * one, and Save writes all four values back. Init must run first, since Load and Save both go
 * through oIni.
 */
using System.IO;

namespace CmTray
{
    public static class RedirectConfig
    {
        public static string strSectionUrl = "URL";
        public static string strKeyHome = "Home";
        public static string strKeyNewAccount = "NewAccount";
        public static string strKeyAutoAuth = "AutoAuth";

        public static string strSectionUpdates = "Updates";
        public static string strKeyCheckInterval = "CheckInterval";

        //default url
        public static string strHomeWeb = "http://www.navdevice.example";
        public static string strNewAccountWeb = "https://www.navdevice.example/users/ssl_profileCountry.asp";
        public static string strAutoAuthWeb = "https://www.navdevice.example/users/autoauthen.asp";
        //default check interval
        public static string strCheckInterval = "1440";
        public static IniFile oIni;

        public static void Init(string strPath)
        {
            // oIni is set whether or not the file exists, so Save can still be called when no file
            // was found.
            oIni = new IniFile(strPath);
            if (File.Exists(strPath))
            {
                Load();
            }
        }

        public static void Load()
        {
            string sTmp;

            sTmp = oIni.ReadValue(strSectionUrl, strKeyHome);
            // A missing or whitespace-only entry keeps the current value: Home = "   " leaves
            // strHomeWeb unchanged. The three reads below follow the same rule.
            if (sTmp != null && sTmp.Trim() != "")
            {
                strHomeWeb = sTmp;
            }

            sTmp = oIni.ReadValue(strSectionUrl, strKeyNewAccount);
            if (sTmp != null && sTmp.Trim() != "")
            {
                strNewAccountWeb = sTmp;
            }

            sTmp = oIni.ReadValue(strSectionUrl, strKeyAutoAuth);
            if (sTmp != null && sTmp.Trim() != "")
            {
                strAutoAuthWeb = sTmp;
            }

            sTmp = oIni.ReadValue(strSectionUpdates, strKeyCheckInterval);
            if (sTmp != null && sTmp.Trim() != "")
            {
                strCheckInterval = sTmp;
            }
        }

        /// <summary>
        /// Writes the current values, defaults included, so calling Save after Init with no file
        /// stores every default.
        /// </summary>
        public static void Save()
        {
            oIni.WriteValue(strSectionUrl, strKeyHome, strHomeWeb);
            oIni.WriteValue(strSectionUrl, strKeyNewAccount, strNewAccountWeb);
            oIni.WriteValue(strSectionUrl, strKeyAutoAuth, strAutoAuthWeb);

            oIni.WriteValue(strSectionUpdates, strKeyCheckInterval, strCheckInterval);
        }


    }
}
