/*
 * Parses a hardware info string into a DeviceEndpointHardwareInfo.
 */
namespace Talrerio.Platform.Devices.Models
{
    public interface IDeviceEndpointHardwareInfoParser
    {
        DeviceEndpointHardwareInfo Parse(string hardwareInfo);
    }
}
