/*
 * Builds the audio enhancement feature as a BasicToggleableFeature on the target's device
 * repository, with its key looked up under the Apo endpoint type, and returns it without any
 * repository check.
 */
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class AudioEnhancementFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            BasicToggleableFeature feature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo,
                "AudioEnhancementFeatureId",
                target.DeviceRepo.GetKey("AudioEnhancementFeatureId", DeviceEndpointType.Apo,
                    DeviceRepositoryKeyType.Feature),false);

            return feature;
        }
    }
}
