/*
 * Builds the audio prompt feature with one UInt32 effect parameter, both built on the target's
 * device repository, and returns it without any repository check.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class AudioPromptFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // The feature's key is looked up under the endpoint's own type, while the parameter's
            // key of the same name below uses Apo.
            AudioPromptFeature audioPromptFeature = new AudioPromptFeature(target.DeviceEndpoint,
                target.DeviceRepo,
                "AudioPromptFeatureId",
                target.DeviceRepo.GetKey("AudioPromptParameterId", target.DeviceEndpoint.DeviceEndpointType,
                    DeviceRepositoryKeyType.Feature),false);

            // The range config receives 0, 1, 1, 0 in the constructor's order.
            audioPromptFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint,
                target.DeviceRepo, typeof (UInt32),
                "AudioPromptParameterId",
                target.DeviceRepo.GetKey(
                    "AudioPromptParameterId", DeviceEndpointType.Apo,
                    DeviceRepositoryKeyType.Feature),
                new EffectParameterRangeConfig<UInt32>(0, 1, 1, 0)));

            return audioPromptFeature;
        }
    }
}
