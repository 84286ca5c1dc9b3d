/*
 * Builds the crystalizer as a BasicToggleableFeature. Its on/off key and both of its float
 * parameters are resolved against the Apo endpoint type. The parameters are non-indexed, each
 * bound to its own repository key, and are added in a fixed order: level first, then
 * pre-attenuation. The featureId argument is ignored.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of crystalizer feature.
    /// </summary>
    public class CrystalizerFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the crystalizer feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            BasicToggleableFeature feature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "CrystalizerFeatureId",
                target.DeviceRepo.GetKey("CrystalizerFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

            // Level ranges from 0 to 1 in 0.01 steps and starts at 0.65.
            feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "CrystalizerLevelEffectParameterId", target.DeviceRepo.GetKey("CrystalizerLevelEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),

                new EffectParameterRangeConfig<float>(0.0f, 1.0f, 0.01f, 0.65f)));

            // Pre-attenuation shares the 0 to 1 range but defaults to 1, the top of that range.
            feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "CrystalizerPreAttenuationEffectParameterId",
                target.DeviceRepo.GetKey("CrystalizerPreAttenuationEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                
                new EffectParameterRangeConfig<float>(0.0f, 1.0f, 0.01f, 1f)));

                     

            return feature;
                        
        }        
    }
}
