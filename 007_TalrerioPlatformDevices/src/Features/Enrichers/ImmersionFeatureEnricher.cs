/*
 * Builds the immersion feature from two parameters that other enrichers here also build: the CMSS
 * surround level and the EAX environment level, both resolved as Apo keys. It uses the same ids
 * and ranges as those enrichers but adds the parameters directly, not their features.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using System;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of immersion feature.
    /// </summary>
    public class ImmersionFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the immersion feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            ImmersionFeature feature = new ImmersionFeature(target.DeviceEndpoint, target.DeviceRepo, "ImmersionFeatureId",
                target.DeviceRepo.GetKey("ImmersionFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);


            // This uses the same id, range and 0.4 default as CmssSurroundFeatureEnricher. Here,
            // though, the key is fixed to Apo rather than taken from the target's endpoint type.
            feature.AddEffectParameter(FeatureEnricherUtils.CreateSimpleEffectParam(target, new SimpleEffectParamConfig() 
            { 
                EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0.0f, 1.0f, 0.01f, 0.4f), 
                EffectParamPropKey = target.DeviceRepo.GetKey(this.cmssSurroundEffectParameterId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), 
                EffectParameterId = this.cmssSurroundEffectParameterId
            }));

            // An Int64 level from -6000 to 1200 in steps of 10 with a default of 0, matching the
            // EAX environment enricher.
            feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(Int64), "EaxEnvironmentEffectParameterId",
                target.DeviceRepo.GetKey("EaxEnvironmentEffectParameterId",
                DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                
                new EffectParameterRangeConfig<Int64>(-6000, 1200, 10, 0)));
            
            return feature;
        }        
    }
}
