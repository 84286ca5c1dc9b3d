/*
 * Two checks on endpoints: one over parsed hardware info, the other over APO info.
 */
namespace Talrerio.Platform.Devices.Models.Apo
{
    public interface IDeviceEndpointFilter
    {
        bool IsTalrerioHardware(DeviceEndpointHardwareInfo hardwareInfo);
        bool IsApoSupported(DeviceEndpointApoInfo apoInfo);
    }
}
