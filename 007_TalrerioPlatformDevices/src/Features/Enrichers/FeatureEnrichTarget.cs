/*
 * Pairs an endpoint with the one device store that a feature's keys are looked up in and read and
 * written through; the base enricher builds a new one once it has chosen a store.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class FeatureEnrichTarget
    {
        public DeviceEndpoint DeviceEndpoint { get; set; }
        public IDeviceRepository DeviceRepo { get; set; }
        public FeatureEnrichTarget(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepo)
        {
            DeviceEndpoint = deviceEndpoint;
            DeviceRepo = deviceRepo;
        }
    }
}
