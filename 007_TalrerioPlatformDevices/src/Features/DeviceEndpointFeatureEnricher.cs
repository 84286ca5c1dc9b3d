/*
 * Singleton with a private constructor that hands each target to
 * FeatureEnricherPool.Instance.EnrichAll. It keeps no state of its own.
 */
using Talrerio.Platform.Devices.Features.Enrichers;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class DeviceEndpointFeatureEnricher
    {
        public static readonly DeviceEndpointFeatureEnricher Instance = new DeviceEndpointFeatureEnricher();
        private DeviceEndpointFeatureEnricher() { }

        public void Enrich(FeatureEnrichTarget target)
        {
            FeatureEnricherPool.Instance.EnrichAll(target);
        }
    }
}
