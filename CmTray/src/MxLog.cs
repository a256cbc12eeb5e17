using System;
using System.IO;

namespace CmTray
{
    /// <summary>
    /// Appends timestamped lines to ContentManager\CmTray.log in the temp folder while OnOff is set.
    /// A failed write is dropped, so logging never stops the program.
    /// </summary>
    internal static class MxLog
    {
        public static bool OnOff = true;
        private static readonly object oLock = new object();
        private static readonly string strLogFile = Path.Combine(Path.Combine(Path.GetTempPath(), "ContentManager"), "CmTray.log");

        public static void Info(string strMessage)
        {
            Write(MxLogLevel.Info, strMessage);
        }

        public static void Warning(string strMessage)
        {
            Write(MxLogLevel.Warning, strMessage);
        }

        public static void Error(string strMessage)
        {
            Write(MxLogLevel.Error, strMessage);
        }

        private static void Write(MxLogLevel nLevel, string strMessage)
        {
            if (!OnOff) return;
            try
            {
                lock (oLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strLogFile));
                    File.AppendAllText(strLogFile, String.Format("{0:s} [{1}] {2}{3}", DateTime.Now, nLevel, strMessage, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
