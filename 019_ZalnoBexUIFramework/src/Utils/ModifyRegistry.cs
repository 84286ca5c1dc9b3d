using Microsoft.Win32;

namespace ZalnoBex.UI.Framework.Utils
{
    public class ModifyRegistry
    {
        private RegistryKey baseRegistryKey = Registry.CurrentUser;

        private string subKey;

        public string SubKey
        {
            get { return this.subKey; }
            set { this.subKey = value; }
        }

        public RegistryKey BaseRegistryKey
        {
            get { return this.baseRegistryKey; }
            set { this.baseRegistryKey = value; }
        }

        /// <summary>
        /// Returns null when the subkey is missing, when the value is missing or not a string, or
        /// when reading fails.
        /// </summary>
        public string Read(string KeyName)
        {
            // Opening the registry key
            RegistryKey rk = baseRegistryKey;
            // Open a subKey as read-only
            RegistryKey sk1 = rk.OpenSubKey(subKey);
            // If the RegistrySubKey doesn't exist -> (null)
            if (sk1 == null) { return null; }
            else
            {
                try
                {
                    // If the RegistryKey exists I get its value
                    return (string)sk1.GetValue(KeyName);
                }
                catch
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Creates the subkey if needed; returns false on any failure, such as missing access
        /// rights.
        /// </summary>
        public bool Write(string KeyName, object Value)
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                // I have to use CreateSubKey 
                // (create or open it if already exits), 
                // 'cause OpenSubKey open a subKey as read-only
                RegistryKey sk1 = rk.CreateSubKey(subKey);
                // Save the value
                sk1.SetValue(KeyName, Value);

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true if the subkey is missing or the value was deleted; a missing value throws
        /// inside DeleteValue, so it returns false.
        /// </summary>
        public bool DeleteKey(string KeyName)
        {
            try
            {
                // Setting
                RegistryKey rk = baseRegistryKey;
                // CreateSubKey creates the subkey if absent, so the null branch below only runs if
                // creation yields null.
                RegistryKey sk1 = rk.CreateSubKey(subKey);
                // If the RegistrySubKey doesn't exists -> (true)
                if (sk1 == null) { return true; }
                // If the RegistryKey exists...
                else
                {
                    sk1.DeleteValue(KeyName);
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
