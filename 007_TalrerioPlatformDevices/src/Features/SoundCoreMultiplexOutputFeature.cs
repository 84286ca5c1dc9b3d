/*
 * Adds nothing to SoundCoreEnumerableFeature. The selected output is stored under the effect key
 * as its position in the list read from the enum key.
 */
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreMultiplexOutputFeature : SoundCoreEnumerableFeature
    {
        public SoundCoreMultiplexOutputFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enumKey, IDeviceRepositoryKey effectKey) : base(deviceEndpoint, deviceRepository, featureId, enumKey, effectKey)
        {
        }
    }
}
