/*
 * Reads, writes and deletes values under the Talrerio Tech software key in HKEY_CURRENT_USER, and
 * reads string values from HKEY_LOCAL_MACHINE. Each current-user method builds its key path the
 * same way: the fixed prefix, the app id, then an optional subpath. Every method catches
 * exceptions: the getters fall back to a result value, and the setters and delete fail silently. A
 * long written with the long setter is stored as QWORD, which is the only form the long getter
 * returns unchanged.
 */
using Microsoft.Win32;
using log4net;
using System.Reflection;
using System;

namespace Talrerio.Platform.Storage.Utils
{
    public static class RegistryKeyUtility
    {
        /// <summary>
        /// The trailing backslash lets callers append an app id directly; for example, app id "App"
        /// with subpath "Audio" gives "SOFTWARE\Talrerio Tech\App\Audio".
        /// </summary>
        public const string RegistryKeyCurrentUserSoftwareTalrerioTech = @"SOFTWARE\Talrerio Tech\";

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the stored string, or sDefaultValue when the key or value is absent. If anything
        /// throws, for example a cast of a non-string value, the result stays an empty string
        /// rather than the default.
        /// </summary>
        public static string GetCurrentUserRegistryKey(string sPath, string sKey, string appId, string sDefaultValue)
        {
            string Spath = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            // Only an empty string skips the subpath; the value is joined with a single backslash.
            if (sPath != "")
            {
                Spath += @"\" + sPath;
            }

            string result = "";
            try
            {
                RegistryKey subkey = Registry.CurrentUser.OpenSubKey(Spath);
                if (subkey != null)
                {
                    String val = (String)subkey.GetValue(sKey);
                    if (val != null)
                    {
                        result = val;
                    }
                    else
                    {
                        result = sDefaultValue;
                    }
                    
                    subkey.Close();
                }
                else
                {
                    result = sDefaultValue;
                }
            }
            catch (Exception E)
            {
                // The exception is only logged at debug level; callers receive the empty result.
                Logger.Debug(string.Format("Exception when trying to get current user regkey, exception is {0}", E));
            }
            return result;
        }

        /// <summary>
        /// Starts from the default and replaces it only with a value that is actually read. Errors
        /// are logged and also leave the default.
        /// </summary>
        public static long GetCurrentUserRegistryKey(string APath, string AKey, string appId, long ADefaultValue)
        {
            string path = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (APath != "")
            {
                path += @"\" + APath;
            }
            object val = ADefaultValue;
            try
            {
                RegistryKey subkey = Registry.CurrentUser.OpenSubKey(path);
                if (subkey != null)
                {
                    var readVal = subkey.GetValue(AKey);
                    if (readVal != null)
                    {
                        val = readVal;
                    }
                    subkey.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("Get Current User Registry Key Error: " + ex);
            }

            // Only a boxed long, which is what a QWORD value reads back as, is returned; a DWORD
            // reads back as int and so yields ADefaultValue.
            if (val is long)
            {
                return (long)val;
            }
            else
            {
                return ADefaultValue;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it along with any missing parent keys. A string
        /// passed to SetValue without a kind is stored as a registry string.
        /// </summary>
        public static void SetCurrentUserRegistryKey(string sPath, string sKey, string appId, string sValue)
        {
            string Spath = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (sPath != "")
            {
                Spath += @"\" + sPath;
            }
            try
            {
                RegistryKey subkey = Registry.CurrentUser.CreateSubKey(Spath);
                if (subkey != null)
                {
                    subkey.SetValue(sKey, sValue);
                    subkey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes explicitly as QWORD so the long overload of GetCurrentUserRegistryKey can read
        /// the value back.
        /// </summary>
        public static void SetCurrentUserRegistryKey(string sPath, string sKey, string appId, long AValue)
        {
            SetCurrentUserRegistryKey(sPath, sKey, appId, AValue, RegistryValueKind.QWord);
        }

        /// <summary>
        /// Shares the path rule of the public setters and, like them, ignores any failure.
        /// </summary>
        private static void SetCurrentUserRegistryKey(string APath, string AKey, string appId, object AValue, RegistryValueKind AValueKind)
        {
            string path = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (APath != "")
            {
                path += @"\" + APath;
            }
            try
            {
                RegistryKey subkey = Registry.CurrentUser.CreateSubKey(path);
                if (subkey != null)
                {
                    subkey.SetValue(AKey, AValue, AValueKind);
                    subkey.Close();
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// The key is opened writable, which DeleteValue needs.
        /// </summary>
        public static void DeleteCurrentUserRegistryKey(string sPath, string sKey, string appId)
        {
            string Spath = RegistryKeyCurrentUserSoftwareTalrerioTech + appId;
            if (sPath != "")
            {
                Spath += @"\" + sPath;
            }
            try
            {
                RegistryKey subkey = Registry.CurrentUser.OpenSubKey(Spath, true);
                if (subkey != null)
                {
                    // DeleteValue throws when the value does not exist; the catch below turns that
                    // into a silent no-op.
                    subkey.DeleteValue(sKey);
                    subkey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reuses the current-user prefix, but the lookup runs under HKEY_LOCAL_MACHINE through
        /// GetHKLMRegistryKey.
        /// </summary>
        public static string GetHKLMAppRegistryKey(string sKey, string appId)
        {
            string path = RegistryKeyCurrentUserSoftwareTalrerioTech
                        + appId;
            return GetHKLMRegistryKey(path, sKey);
        }

        /// <summary>
        /// Reads the "Version" value under the Software Installed key for softwareName; the result
        /// is empty when that value is absent.
        /// </summary>
        public static string GetSoftwareInstalledVersion(string softwareName)
        {
            string path = "SOFTWARE\\Talrerio Tech\\Software Installed\\" + softwareName + "\\1033";
            return GetHKLMRegistryKey(path, "Version");
        }

        /// <summary>
        /// Returns an empty string when the key or value is missing or when reading throws; there
        /// is no default parameter.
        /// </summary>
        public static string GetHKLMRegistryKey(string APath, string AKey)
        {
            string result = "";

            try
            {
                RegistryKey subkey = Registry.LocalMachine.OpenSubKey(APath);
                if (subkey != null)
                {
                    string val = (string)subkey.GetValue(AKey);
                    if (val != null)
                    {
                        result = val;
                    }

                  
                    subkey.Close();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

    }
}
