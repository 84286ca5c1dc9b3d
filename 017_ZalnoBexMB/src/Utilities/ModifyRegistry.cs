/*
 * Reads, writes and deletes named values under the subkey SubKey of the hive BaseRegistryKey,
 * which starts as CurrentUser. Both properties are plain fields shared by the three methods, so
 * SubKey must be set before any call and applies to every later one.
 */
using Microsoft.Win32;

namespace ZalnoBex.MB.Utilities
{
    public class ModifyRegistry
    {
        string subKey ;  
        RegistryKey baseRegistryKey =Registry.CurrentUser;

        public string SubKey
        {
            get { return subKey; }
            set { subKey = value; }
        }

        public RegistryKey BaseRegistryKey
        {
            get { return baseRegistryKey; }
            set { baseRegistryKey = value; }
        }

        /// <summary>
        /// Returns null when the subkey or value is missing, or when the value is not a string,
        /// because the cast then throws and the empty catch falls through.
        /// </summary>
        public string Read(string KeyName)
        {  
            //Opening the registry key  
            RegistryKey rk = baseRegistryKey ;  
            //Open a subKey as read-only  
            RegistryKey sk1 = rk.OpenSubKey(subKey);  
            //If the RegistrySubKey doesn't exist -> (null)  
            if (sk1 == null)  
            {  
                return null;  
            }  
            else  
            {  
                try  
                {  
                    return (string)sk1.GetValue(KeyName);  
                }  
                catch 
                {  
                }  
            }  
            return null;  
        }  
        /// <summary>
        /// CreateSubKey opens the subkey or creates the whole path, and SetValue picks the value
        /// kind from Value's type; any exception gives false.
        /// </summary>
        public bool Write(string KeyName, object Value)  
        {  
            try  
            {  
                //Setting  
                RegistryKey rk = baseRegistryKey ;  
                //Open or create the subKey  
                RegistryKey sk1 = rk.CreateSubKey(subKey);  
                //Save the value  
                sk1.SetValue(KeyName, Value);  

                return true;  
            }  
            catch 
            {  
            }  
            return false;  
        }  

        /// <summary>
        /// Deletes a named value, not a key; the subkey is created if it is missing, and deleting a
        /// value that does not exist throws, which gives false.
        /// </summary>
        public bool DeleteKey(string KeyName)
        {  
            try  
            {  
                //Setting  
                RegistryKey rk = baseRegistryKey ;  
                //Open or create the subKey  
                RegistryKey sk1 = rk.CreateSubKey(subKey);  
                //If the RegistrySubKey doesn't exists -> (True)  
                if (sk1 == null)  
                {  
                    return true;  
                }  
                else  
                    sk1.DeleteValue(KeyName);  

                return true;  
            }  
            catch 
            {  
            }  
            return false;  
        }  
    }  
}
