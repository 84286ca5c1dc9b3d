using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builds voice activity detection: the first version with its detection settings, all read
    /// as floats; the second version is a plain toggle.
    /// </summary>
    public class VoiceActivityDetectionFeatureEnricher : AbstractFeatureEnricher
    {
        private static readonly string[] DetectionParameterIds =
        {
            "VoiceActivityDetectionThresholdModeEffectParameterId",
            "VoiceActivityDetectionPresetVoiceEffectParameterId",
            "VoiceActivityDetectionPresetEnvironmentEffectParameterId",
            "VoiceActivityDetectionMuteDelayEffectParameterId",
            "VoiceActivityDetectionPresetMicrophoneEffectParameterId",
        };

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = featureId,
                TogglePropKey = target.DeviceRepo.GetKey(featureId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = featureId != "VoiceActivityDetectionFeatureId" ? null : DetectionParameterIds
                    .Select(id => new SimpleEffectParamConfig()
                    {
                        EffectParameterId = id,
                        EffectParamPropKey = target.DeviceRepo.GetKey(id, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)
                    }).ToList()
            };
            return FeatureEnricherUtils.EnrichSimpleToggleableFeature(config);
        }
    }
}
