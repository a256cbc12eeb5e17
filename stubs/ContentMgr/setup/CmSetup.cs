// Stand-in of the installer of a new CmTray version (Cm_Setup.exe in the sample's cmtray-1.1.zip,
// built with: mcs -out:Cm_Setup.exe CmSetup.cs). It installs nothing: it records that it ran, with
// its arguments, in the temp folder's ContentManager/Cm_Setup.log, and exits.
using System;
using System.IO;

static class CmSetup
{
    static void Main(string[] aArgs)
    {
        string strDir = Path.Combine(Path.GetTempPath(), "ContentManager");
        Directory.CreateDirectory(strDir);
        File.AppendAllText(Path.Combine(strDir, "Cm_Setup.log"), DateTime.Now.ToString("s") + " " + string.Join(" ", aArgs) + Environment.NewLine);
    }
}
