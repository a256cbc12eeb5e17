using Microsoft.Win32;
using System.Windows.Forms;

namespace CmTray
{
    public static class GlobalRegistry
    {
        /// <summary>
        /// HKCU subkey under which the control and every registry class keep their data.
        /// </summary>
        public static string strRegValnotixCm = "Software\\Valnotix\\ContentManager";
        private static string strRegRun = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private static string strRunValue = "CmTray";

        /// <summary>
        /// Writes the program's path into HKCU's Run key, or removes it when bRun is false.
        /// </summary>
        public static void SetRunAtStartup(bool bRun)
        {
            using (RegistryKey rkRun = Registry.CurrentUser.CreateSubKey(strRegRun))
            {
                if (bRun)
                {
                    rkRun.SetValue(strRunValue, "\"" + Application.ExecutablePath + "\"", RegistryValueKind.String);
                }
                else
                {
                    rkRun.DeleteValue(strRunValue, false);
                }
            }
        }
    }
}
