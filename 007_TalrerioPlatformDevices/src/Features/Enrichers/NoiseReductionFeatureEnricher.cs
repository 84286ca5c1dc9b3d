/*
 * Builds a toggle-plus-strength feature whose ids come from the constructor, so one class serves
 * two registered features. The strength goes through the shared config helper. The optional auto
 * switch is attached afterwards as a by-value bool parameter.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builds noise reduction: the near-end one by default, the far-end one from its own ids. Both
    /// have a strength and, where the store keys it, an auto-adjust switch.
    /// </summary>
    public class NoiseReductionFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Set only in the constructors and used for the feature and every key, so the registered
        /// featureId argument never changes the result.
        /// </summary>
        private readonly string noiseReductionFeatureId;
        private readonly string strengthParameterId;
        private readonly string autoEnabledParameterId;

        /// <summary>
        /// The parameterless form supplies the near-end ids; the pool passes the far-end ids
        /// through the other constructor.
        /// </summary>
        public NoiseReductionFeatureEnricher() : this("NoiseReductionFeatureId", "NoiseReductionEffectParameterId", "NoiseReductionAutoEnabledEffectParameterId")
        {
        }

        public NoiseReductionFeatureEnricher(string featureId, string strengthParameterId, string autoEnabledParameterId)
        {
            noiseReductionFeatureId = featureId;
            this.strengthParameterId = strengthParameterId;
            this.autoEnabledParameterId = autoEnabledParameterId;
        }

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = noiseReductionFeatureId,
                TogglePropKey = target.DeviceRepo.GetKey(noiseReductionFeatureId,
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = new List<SimpleEffectParamConfig>()
                {
                    new SimpleEffectParamConfig()
                    {
                        // Same 0 to 1 span and 0.01 step as smart volume, but with a different
                        // final argument.
                        EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0.5f),
                        EffectParameterId = strengthParameterId,
                        EffectParamPropKey = target.DeviceRepo.GetKey(strengthParameterId,
                            DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)
                    },
                }
            };
            // Created as BasicValueToggleableFeature, so that type needs the five-argument
            // constructor the helper calls through reflection.
            var feature = FeatureEnricherUtils.EnrichSimpleToggleableFeature<BasicValueToggleableFeature>(config);
            var autoEnabledKey = target.DeviceRepo.GetKey(autoEnabledParameterId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
            // Added after the strength, so the auto switch always comes second among the feature's
            // parameters.
            if (autoEnabledKey != null)
            {
                feature.AddEffectParameter(new ByValueEffectParameter<bool>(target.DeviceEndpoint, target.DeviceRepo, autoEnabledParameterId, autoEnabledKey));
            }
            return feature;
        }
    }
}
