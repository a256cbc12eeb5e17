/*
 * Reads and writes INI file entries at strPath through the Win32 private profile functions, one
 * call per value.
 */
using System.Text;

using System.Runtime.InteropServices;


namespace CmTray
{
    public class IniFile
    {
         public string strPath;
         [DllImport("kernel32")]
         private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
         [DllImport("kernel32")]
         private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
            int size, string filePath);

          public IniFile( string strName )
          { 
              strPath = strName;
          }


          public void WriteValue(string Section, string Key, string Value )
          {
              WritePrivateProfileString(Section, Key, Value, strPath);
          }

          public string ReadValue(string Section, string Key )
          {
              // Values longer than 254 characters come back cut off, and a missing key or section
              // returns "" through the default argument.
              StringBuilder temp = new StringBuilder(255);
              GetPrivateProfileString(Section, Key, "", temp, 255, strPath);
              return temp.ToString();
          }
    }
}
