using Talrerio.SBConnect2.DeviceLibrary;

namespace ZalnoBex.DeviceLibrary
{
    /// <summary>
    /// A product view model config of the built-in device list: device name, assembly name,
    /// expected version, view model type and update package path; it carries no hash.
    /// </summary>
    public class DeviceViewModelConfig : ProductViewModelConfig
    {
        public DeviceViewModelConfig(string deviceName, string deviceAssemblyName, string deviceAssemblyVersion, string deviceViewModelClassPath, string updateUrl)
            : base(deviceName, deviceAssemblyName, deviceAssemblyVersion, deviceViewModelClassPath, updateUrl, null)
        {
        }
    }
}
