/*
 * Wraps a Core Audio IMMDevice into a DeviceEndpoint and builds the enrich target for a
 * DeviceEndpoint.
 */
namespace Talrerio.Platform.Devices.Models
{
    public interface IDeviceEndpointFactory
    {
        DeviceEndpoint CreateDeviceEndPoint(
            CoreAudio.Interfaces.IMMDevice mmDevice);
        Features.Enrichers.FeatureEnrichTarget CreateFeatureEnrichTarget(DeviceEndpoint deviceEndpoint);
    }
}
