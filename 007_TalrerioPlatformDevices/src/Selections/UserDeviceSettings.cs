/*
 * One shared settings object is created when the type is first used, wrapped by
 * ApplicationSettingsBase.Synchronized so access is serialized, and exposed through Default.
 */
using System.Configuration;

namespace Talrerio.Platform.Devices.Selections
{
    public class UserDeviceSettings : ApplicationSettingsBase
    {
        private static UserDeviceSettings defaultInstance = ((UserDeviceSettings)(ApplicationSettingsBase.Synchronized(new UserDeviceSettings())));

        public static UserDeviceSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
