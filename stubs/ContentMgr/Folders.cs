// Part of the stand-in of the native ContentMgr control (see ContentMgrCtrlStub.cs): the device and
// the content server, played by two folders of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ContentMgrStub
{
    /// <summary>
    /// The navigation device: a folder, present while plugged in, whose device.txt holds
    /// "key=value" lines: serial, model, firmware, map.NAME=version for each installed map and
    /// unlock.NAME=code for each authorized map for sale.
    /// </summary>
    public class DeviceFolder
    {
        public readonly string strPath;

        public DeviceFolder(string strPath)
        {
            this.strPath = strPath;
        }

        public bool IsPresent
        {
            get { return strPath != null && File.Exists(InfoFile); }
        }

        string InfoFile
        {
            get { return Path.Combine(strPath, "device.txt"); }
        }

        public List<KeyValuePair<string, string>> Read()
        {
            return File.ReadAllLines(InfoFile)
                .Where(l => l.Contains("=") && !l.TrimStart().StartsWith("#"))
                .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf('=')).Trim(), l.Substring(l.IndexOf('=') + 1).Trim()))
                .ToList();
        }

        public string Get(string strKey)
        {
            foreach (KeyValuePair<string, string> kv in Read())
                if (kv.Key == strKey) return kv.Value;
            return null;
        }

        public void Set(string strKey, string strValue)
        {
            List<KeyValuePair<string, string>> aValues = Read();
            int i = aValues.FindIndex(kv => kv.Key == strKey);
            KeyValuePair<string, string> oValue = new KeyValuePair<string, string>(strKey, strValue);
            if (i >= 0) aValues[i] = oValue; else aValues.Add(oValue);
            File.WriteAllLines(InfoFile, aValues.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    /// <summary>One line of the server's catalog.txt: kind|name|version|size|package|needs firmware|unlock code.</summary>
    public class CatalogItem
    {
        public string strKind, strName, strVersion, strSize, strPackage, strNeedsFirmware, strUnlock;

        // The download key names the item and the version it offers.
        public string DownloadKey
        {
            get { return strKind + ":" + strName + ":" + strVersion; }
        }
    }

    /// <summary>One line of the server's accounts.txt: e-mail|password|bought unlock codes|registered serials|token.</summary>
    public class Account
    {
        public string strEMail, strPassword, strToken;
        public List<string> aUnlocks, aSerials;
    }

    /// <summary>
    /// The content server: a folder with catalog.txt, accounts.txt and the packages (zip files) in
    /// packages/. Kinds in the catalog: firmware (name = device model), freemap, salemap, cmapp.
    /// </summary>
    public class ServerFolder
    {
        public readonly string strPath;

        public ServerFolder(string strPath)
        {
            this.strPath = strPath;
        }

        static IEnumerable<string[]> Lines(string strFile, int nFields)
        {
            if (!File.Exists(strFile)) return new string[0][];
            return File.ReadAllLines(strFile)
                .Where(l => l.Trim() != "" && !l.TrimStart().StartsWith("#"))
                .Select(l => l.Split('|').Select(s => s.Trim()).Concat(Enumerable.Repeat("", nFields)).Take(nFields).ToArray());
        }

        static List<string> List(string strField)
        {
            return strField.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        public List<CatalogItem> Catalog()
        {
            return Lines(Path.Combine(strPath, "catalog.txt"), 7).Select(f => new CatalogItem
            {
                strKind = f[0], strName = f[1], strVersion = f[2], strSize = f[3], strPackage = f[4], strNeedsFirmware = f[5], strUnlock = f[6]
            }).ToList();
        }

        public string PackagePath(CatalogItem oItem)
        {
            return Path.Combine(Path.Combine(strPath, "packages"), oItem.strPackage);
        }

        public List<Account> Accounts()
        {
            return Lines(Path.Combine(strPath, "accounts.txt"), 5).Select(f => new Account
            {
                strEMail = f[0], strPassword = f[1], aUnlocks = List(f[2]), aSerials = List(f[3]), strToken = f[4]
            }).ToList();
        }

        public void SaveAccounts(List<Account> aAccounts)
        {
            File.WriteAllLines(Path.Combine(strPath, "accounts.txt"), new[] { "# e-mail|password|bought unlock codes|registered serials|token" }
                .Concat(aAccounts.Select(a => string.Join("|", a.strEMail, a.strPassword, string.Join(",", a.aUnlocks), string.Join(",", a.aSerials), a.strToken))));
        }
    }
}
