using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builds voice activity detection: the first version with its detection settings, all read
    /// as floats; the second version is a plain toggle.
    /// </summary>
    public class VoiceActivityDetectionFeatureEnricher : AbstractFeatureEnricher
    {
        // Threshold modes 0 to 3 (1 manual preset, 3 auto-adjust, the default); voice and
        // environment levels 0 to 1; mute delay in milliseconds, 1500 by default; microphone
        // types 0 to 2 (0 headphones, 2 near).
        private static readonly Dictionary<string, EffectParameterRangeConfig<float>> DetectionParameters =
            new Dictionary<string, EffectParameterRangeConfig<float>>
        {
            { "VoiceActivityDetectionThresholdModeEffectParameterId", new EffectParameterRangeConfig<float>(0, 3, 1, 3) },
            { "VoiceActivityDetectionPresetVoiceEffectParameterId", new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0.5f) },
            { "VoiceActivityDetectionPresetEnvironmentEffectParameterId", new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0.5f) },
            { "VoiceActivityDetectionMuteDelayEffectParameterId", new EffectParameterRangeConfig<float>(0, 5000, 100, 1500) },
            { "VoiceActivityDetectionPresetMicrophoneEffectParameterId", new EffectParameterRangeConfig<float>(0, 2, 1, 0) },
        };

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = featureId,
                TogglePropKey = target.DeviceRepo.GetKey(featureId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = featureId != "VoiceActivityDetectionFeatureId" ? null : DetectionParameters
                    .Select(p => new SimpleEffectParamConfig()
                    {
                        EffectParameterId = p.Key,
                        EffectParamPropKey = target.DeviceRepo.GetKey(p.Key, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                        EffectParamRangeConfig = p.Value
                    }).ToList()
            };
            return FeatureEnricherUtils.EnrichSimpleToggleableFeature(config);
        }
    }
}
