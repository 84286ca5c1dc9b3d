/*
 * Reads and writes values under a per-application key in the current user's registry hive. Both
 * methods build the same key path and append the extra path segment only when it is not the empty
 * string.
 */
using Microsoft.Win32;
using System;
using System.Reflection;

namespace Talrerio.SXFiConnect.Utilities
{
    public class RegistryUtils
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Reads HKCU\SOFTWARE\Talrerio Tech\&lt;appId&gt;[\&lt;path&gt;] and never throws:
        /// registry errors are logged and the default is returned.
        /// </summary>
        public static long GetCurrentUserRegistryKey(string appId, string APath, string AKey, long ADefaultValue)
        {
            string reg_key_path = "SOFTWARE\\Talrerio Tech\\" + appId;
            if (APath != "")
            {
                reg_key_path += "\\" + APath;
            }
            // Starts from the default, so a missing key, a missing value or a caught exception all
            // fall through to it.
            object value = ADefaultValue;
            try
            {
                RegistryKey reg_key = Registry.CurrentUser.OpenSubKey(reg_key_path);
                if (reg_key != null)
                {
                    object regValue = reg_key.GetValue(AKey);
                    if (regValue != null)
                    {
                        value = regValue;
                    }
                    // Close runs only when reading succeeds; if GetValue throws, the key is left
                    // open.
                    reg_key.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Get Current User Registry Key Error: " + ex);
            }
            // Only values stored as 64-bit integers come back. A QWORD is read as long, while a
            // DWORD is read as int and so yields the default.
            if (value is long)
            {
                return (long)value;
            }

            return ADefaultValue;
        }

        /// <summary>
        /// Creates the key path if it is absent, then writes the value with the given kind. Unlike
        /// the reader, it discards any exception without logging.
        /// </summary>
        public static void SetCurrentUserRegistryKey(string appId, string APath, string AKey, object AValue, RegistryValueKind AValueKind)
        {
            string reg_key_path = "SOFTWARE\\Talrerio Tech\\" + appId;
            if (APath != "")
            {
                reg_key_path += "\\" + APath;
            }
            try
            {
                RegistryKey reg_key = Registry.CurrentUser.CreateSubKey(reg_key_path);
                if (reg_key != null)
                {
                    reg_key.SetValue(AKey, AValue, AValueKind);
                    reg_key.Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
