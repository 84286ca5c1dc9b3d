/*
 * Builds the second version of far-end noise reduction for an endpoint whose support is still
 * undetermined. The result is one toggleable feature keyed in the APO repository, with one bool
 * parameter for each switch id.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builds far-end noise reduction's second version (smart cleaning): a toggle with two on/off
    /// settings, cleaning of communication audio and speech detection.
    /// </summary>
    public class FarEndNoiseReductionV2FeatureEnricher : AbstractFeatureEnricher
    {
        private static readonly string[] SwitchParameterIds =
        {
            "FarEndNoiseReductionV2CommAudioEnableEffectParameterId",
            "FarEndNoiseReductionV2SpeechDetectEffectParameterId",
        };

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var feature = new BasicValueToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, featureId,
                target.DeviceRepo.GetKey(featureId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
            // Adding an id to SwitchParameterIds adds another bool parameter with its own APO
            // feature key.
            foreach (var id in SwitchParameterIds)
            {
                feature.AddEffectParameter(new ByValueEffectParameter<bool>(target.DeviceEndpoint, target.DeviceRepo, id,
                    target.DeviceRepo.GetKey(id, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));
            }
            return feature;
        }
    }
}
