/*
 * Builds the mic smart volume as a basic toggle with one float parameter, entirely through the
 * shared config helper. Both keys are looked up as Apo feature keys, whatever type the endpoint
 * itself has.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class MicSmartVolumeFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = "MicSVMFeatureId",
                TogglePropKey = target.DeviceRepo.GetKey("MicSVMFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = new List<SimpleEffectParamConfig>()
                {
                    new SimpleEffectParamConfig()
                    {
                        // The same range values as the playback smart volume parameter.
                        EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0.74f),
                        EffectParameterId = "MicSmartVolumeEffectParameterId",
                        EffectParamPropKey = target.DeviceRepo.GetKey("MicSmartVolumeEffectParameterId",
                            DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)
                    }
                }
            };
            // With no type argument, the non-generic helper creates a plain
            // BasicToggleableFeature.
            return FeatureEnricherUtils.EnrichSimpleToggleableFeature(config);
        }
    }
}
