/*
 * Builds APO info for an endpoint from its device id and APO GUID string.
 */
namespace Talrerio.Platform.Devices.Models.Apo
{
    public interface IDeviceEndpointApoInfoBuilder
    {
        DeviceEndpointApoInfo Build(string deviceId, string apoGuid);
    }
}
