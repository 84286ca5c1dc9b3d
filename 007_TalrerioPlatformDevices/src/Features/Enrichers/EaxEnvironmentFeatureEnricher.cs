using System;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of EAX Environment feature.
    /// </summary>
    public class EaxEnvironmentFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the EAX Environment feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            BasicToggleableFeature feature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "EAXEnvironmentFeatureId",
                target.DeviceRepo.GetKey("EAXEnvironmentFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

            // Environment ranges from -6000 to 1200 in steps of 10, default 0; the immersion
            // feature repeats this range and must be kept in step with it.
            feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(Int64), "EaxEnvironmentEffectParameterId", target.DeviceRepo.GetKey("EaxEnvironmentEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),

                new EffectParameterRangeConfig<Int64>(-6000, 1200, 10, 0)));   

            return feature;
                        
        }        
    }
}
