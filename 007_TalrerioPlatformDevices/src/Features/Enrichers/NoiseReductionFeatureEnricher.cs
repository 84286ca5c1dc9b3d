using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class NoiseReductionFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = "NoiseReductionFeatureId",
                TogglePropKey = target.DeviceRepo.GetKey("NoiseReductionFeatureId",
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = new List<SimpleEffectParamConfig>()
                {
                    new SimpleEffectParamConfig()
                    {
                        // Strength runs from 0 to 1 in steps of 0.01, which gives 101 positions.
                        // The default is 0.5.
                        EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0.5f),
                        EffectParameterId = "NoiseReductionEffectParameterId",
                        EffectParamPropKey = target.DeviceRepo.GetKey("NoiseReductionEffectParameterId",
                            DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)
                    },
                }
            };
            return FeatureEnricherUtils.EnrichSimpleToggleableFeature(config);
        }
    }
}
