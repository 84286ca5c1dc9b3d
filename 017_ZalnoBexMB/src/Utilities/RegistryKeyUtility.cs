/*
 * Reads, writes and deletes registry values under SOFTWARE\Talrerio Tech\<appId>, optionally
 * extended by a subpath, in the current user hive, and reads string values from LocalMachine. Each
 * method opens or creates its key, acts on one value and closes the key. Exceptions are caught:
 * the two current-user getters log them at debug level, and the rest drop them silently. Strings
 * and longs are kept apart, and longs are stored as QWORD so the long getter can read them back.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.Win32;

namespace ZalnoBex.MB.Utilities
{
    public static class RegistryKeyUtility
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The trailing backslash lets appId be appended directly. For example, appId "B" gives
        /// SOFTWARE\Talrerio Tech\B. GetHKLMAppRegistryKey also uses this path, under LocalMachine.
        /// </summary>
        public const string RegistryKeyCurrentUserSoftwareTalrerioTech = @"SOFTWARE\Talrerio Tech\";

        /// <summary>
        /// Returns the string value, or sDefaultValue when the key or value is missing. If reading
        /// throws, for example because the value is a DWORD and the string cast fails, the result
        /// is the empty string, not the default.
        /// </summary>
        public static string GetCurrentUserRegistryKey(string sPath, string sKey, string appId, string sDefaultValue)
        {
            string sSubKey = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            // An empty sPath reads the app key itself. For example, sPath "A" with appId "B" gives
            // ...\Talrerio Tech\B\A.
            if (sPath != "")
            {
                sSubKey = sSubKey + "\\" + sPath;
            }

            string sValue = "";

            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(sSubKey);

                if (rk != null)
                {
                    var value = (string)rk.GetValue(sKey);

                    if (value != null)
                    {
                        sValue = value;
                    }
                    else
                    {
                        sValue = sDefaultValue;
                    }

                    rk.Close();
                }
                else
                {
                    sValue = sDefaultValue;
                }
            }
            catch (Exception exception)
            {
                Logger.Debug(string.Format("Exception when trying to get current user regkey, exception is {0}", exception));
            }

            return sValue;
        }

        public static long GetCurrentUserRegistryKey(string APath, string AKey, string appId, long ADefaultValue)
        {
            string sSubKey = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (APath != "")
            {
                sSubKey = sSubKey + "\\" + APath;
            }

            Object value = ADefaultValue;

            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(sSubKey);
                if (rk != null)
                {
                    var rkValue = rk.GetValue(AKey);
                    if (rkValue != null)
                    {
                        value = rkValue;
                    }

                    rk.Close();
                }
            }
            catch (Exception exception)
            {
                Logger.Debug("Get Current User Registry Key Error: " + exception);
            }

            // Keeps the stored value only if it comes back as a boxed long, which the registry
            // gives for QWORD values. A DWORD comes back as int and a string stays a string, so
            // both fall to ADefaultValue, as do a missing key or value and any error.
            if (value is long)
            {
                return (long)value;
            }

            return ADefaultValue;
        }

        /// <summary>
        /// Creates the whole path if needed, then stores sValue; SetValue infers the String kind
        /// from the argument.
        /// </summary>
        public static void SetCurrentUserRegistryKey(string sPath, string sKey, string appId, string sValue)
        {
            string sSubKey = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (sPath != "")
            {
                sSubKey = sSubKey + "\\" + sPath;
            }

            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(sSubKey);
                if (rk != null)
                {
                    rk.SetValue(sKey, sValue);

                    rk.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes QWord explicitly, because SetValue without a kind stores a long as a string,
        /// which the long getter would reject and replace with its default.
        /// </summary>
        public static void SetCurrentUserRegistryKey(string sPath, string sKey, string appId, long AValue)
        {
            SetCurrentUserRegistryKey(sPath, sKey, appId, AValue, RegistryValueKind.QWord);
        }

        private static void SetCurrentUserRegistryKey(string APath, string AKey, string appId, Object AValue, RegistryValueKind AValueKind)
        {
            string sSubKey = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (APath != "")
            {
                sSubKey = sSubKey + "\\" + APath;
            }

            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(sSubKey);
                if (rk != null)
                {
                    rk.SetValue(AKey, AValue, AValueKind);

                    rk.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the key writable, which DeleteValue needs. A missing key does nothing, and a
        /// missing value throws and is ignored.
        /// </summary>
        public static void DeleteCurrentUserRegistryKey(string sPath, string sKey, string appId)
        {
            string sSubKey = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (sPath != "")
            {
                sSubKey = sSubKey + "\\" + sPath;
            }

            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(sSubKey, true);
                if (rk != null)
                {
                    rk.DeleteValue(sKey);

                    rk.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads from LocalMachine using the same app path as the current-user methods, but takes
        /// no subpath.
        /// </summary>
        public static string GetHKLMAppRegistryKey(string sKey, string appId)
        {
            string sSubKey = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            return GetHKLMRegistryKey(sSubKey, sKey);
        }

        /// <summary>
        /// For softwareName "X" this reads the value Version from SOFTWARE\Talrerio Tech\Software
        /// Installed\X\1033.
        /// </summary>
        public static string GetSoftwareInstalledVersion(string softwareName)
        {
            string sSubKey = @"SOFTWARE\Talrerio Tech\Software Installed\" + softwareName + @"\1033";
            return GetHKLMRegistryKey(sSubKey, "Version");
        }

        /// <summary>
        /// Returns the string value, or the empty string when the key or value is missing, the
        /// value is not a string, or reading fails; this method has no default parameter.
        /// </summary>
        public static string GetHKLMRegistryKey(string APath, string AKey)
        {
            string sValue = "";

            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(APath);
                if (rk != null)
                {
                    var value = (string)rk.GetValue(AKey);
                    if (value != null)
                    {
                        sValue = value;
                    }

                    rk.Close();
                }
            }
            catch (Exception)
            {
            }

            return sValue;
        }
    }
}
