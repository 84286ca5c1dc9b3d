using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// One endpoint of a device: what identifies it and the features it holds.
    /// </summary>
    public interface IDeviceEndpoint : IAudioEndpoint
    {
        IDeviceInformation DeviceInformation { get; }

        IFeature GetFeature(string featureId);

        FeatureSupportState IsFeatureSupported(string featureId);
    }
}
