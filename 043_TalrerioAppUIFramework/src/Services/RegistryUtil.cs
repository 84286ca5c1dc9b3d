using System;
using System.Reflection;
using log4net;
using Microsoft.Win32;

namespace Talrerio.App.UI.Framework.Services
{
    public interface IRegistryUtil
    {
        bool GetVADV2RegistryKey(string path, string key, string appId);
        void SetVADV2RegistryKey(string path, string key, bool value);
    }

    /// <summary>
    /// Reads and writes values under SubKey of BaseRegistryKey, and the machine-wide voice-activity
    /// monitoring switch.
    /// </summary>
    public class RegistryUtil : IRegistryUtil
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RegistryKey BaseRegistryKey { get; set; } = Registry.LocalMachine;

        public string SubKey { get; set; }

        /// <summary>
        /// Null when the key or value is missing or cannot be read.
        /// </summary>
        public object Read(string keyName)
        {
            try
            {
                using (var key = BaseRegistryKey.OpenSubKey(SubKey))
                    return key?.GetValue(keyName);
            }
            catch (Exception e)
            {
                Logger.Error($"Read {SubKey}\\{keyName}", e);
                return null;
            }
        }

        /// <summary>
        /// The switch is a DWORD under HKLM\path; missing or 0 means off. Where the value is
        /// missing, the copy under HKCU\SOFTWARE\Talrerio Tech\appId is used.
        /// </summary>
        public bool GetVADV2RegistryKey(string path, string key, string appId)
        {
            var value = new RegistryUtil { BaseRegistryKey = Registry.LocalMachine, SubKey = path }.Read(key)
                ?? new RegistryUtil { BaseRegistryKey = Registry.CurrentUser, SubKey = @"SOFTWARE\Talrerio Tech\" + appId }.Read(key);
            return value != null && Convert.ToInt32(value) != 0;
        }

        public void SetVADV2RegistryKey(string path, string key, bool value)
        {
            try
            {
                using (var subKey = Registry.LocalMachine.CreateSubKey(path))
                    subKey.SetValue(key, value ? 1 : 0, RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Logger.Error($"SetVADV2RegistryKey {path}\\{key}", e);
            }
        }
    }
}
