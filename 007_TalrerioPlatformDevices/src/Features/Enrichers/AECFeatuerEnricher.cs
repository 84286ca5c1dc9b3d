/*
 * Builds the AECFeatureId feature as a plain on/off toggle with no effect parameters. Its one key
 * is looked up as an Apo feature key in the store the base class picked.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features.PropKeys;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class AECFeatuerEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = "AECFeatureId",
                TogglePropKey = target.DeviceRepo.GetKey("AECFeatureId",
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
            };
            return FeatureEnricherUtils.EnrichSimpleToggleableFeature(config);
        }
    }
}
