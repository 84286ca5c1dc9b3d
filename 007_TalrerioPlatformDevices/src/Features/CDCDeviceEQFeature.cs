using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Equalizer feature to set the values for apo parameters
    /// </summary>
    public class CDCDeviceEQFeature : BasicFeature
    {
        public CDCDeviceEQFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) :
            base(deviceEndpoint, deviceRepository, featureId)
        {
        }

        /// <summary>
        /// Get supported device EQ count
        /// </summary>
        /// <returns>Device EQ count</returns>
        public virtual uint GetSupportedDeviceEQCount()
        {
            // The count is read from the repository on every call and is not cached.
            return DeviceRepository.GetValue<uint>(DeviceRepository.GetKey("DeviceEQCountParameterId"), DeviceRepositoryLocation.Talrerio);
        }
    }
}
