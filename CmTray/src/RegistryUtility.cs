using Microsoft.Win32;

namespace CmTray
{
    /// <summary>
    /// Copies and renames registry keys with all their values and subkeys.
    /// </summary>
    public class RegistryUtility
    {
        /// <summary>
        /// Copies first and deletes after, so a failure during the copy leaves the original key in
        /// place. An existing target key is merged into, not replaced.
        /// </summary>
        public bool RenameSubKey(RegistryKey parentKey,string subKeyName,  string newSubKeyName)
        {
            CopyKey( parentKey, subKeyName, newSubKeyName);
            parentKey.DeleteSubKeyTree(subKeyName);
            return true;
        }

        /// <summary>
        /// OpenSubKey opens the source read-only, which is enough for copying. Both key handles
        /// are closed once the copy is done.
        /// </summary>
        public bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
        {
            //Create new key
            RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName);

            //Open the sourceKey we are copying from
            RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy);

            RecurseCopyKey(sourceKey, destinationKey);
            sourceKey.Close();
            destinationKey.Close();

            return true;
        }

        void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            //copy all the values
            foreach (string valueName in sourceKey.GetValueNames())
            {
                // Read unexpanded, so an ExpandString keeps its %VARIABLE% references.
                object objValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Passing the value kind keeps types such as ExpandString and Binary intact
                // instead of letting SetValue infer them.
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destinationKey.SetValue(valueName, objValue, valKind);
            }

            //For Each subKey 
            //Create a new subKey in destinationKey 
            //Call myself 

            foreach (string sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                // Recurses depth-first, so a very deep tree uses one stack frame per level.
                RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);
                RecurseCopyKey(sourceSubKey, destSubKey);
                sourceSubKey.Close();
                destSubKey.Close();
            }
        }
    }
}
