/*
 * Builds the X-Bass feature with bass management from its own toggle key, the X-Bass enable key,
 * the speaker-configuration feature from the enricher pool, two crossover-frequency parameters and
 * a strength parameter. Both crossovers range from 10 to 1000 in steps of 1, default 80, and their
 * keys are watched. Strength runs from 0 to 1, default 0.5.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// X-Bass with bass management: the feature switches between the X-Bass and bass-management
    /// toggles and crossovers by the endpoint's speaker configuration.
    /// </summary>
    public class XBassXFi23FeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // SpeakerConfigFeature is null when the pool returns no ISpeakerConfigFeature for this
            // endpoint.
            var feature = new XBassXFi23Feature(target.DeviceEndpoint, target.DeviceRepo, "XBassXFi23FeatureId",
                GetKey(target, "XBassXFi23FeatureId"), false)
            {
                XBassTogglePropertykey = GetKey(target, "BassMgmtXBassEnableAttributeId"),
                SpeakerConfigFeature = FeatureEnricherPool.Instance.Enrich(target, "SpeakerConfigFeatureId") as ISpeakerConfigFeature
            };

            foreach (var id in new[] { "XBassCrossOverFrequencyEffectParameterId", "BassMgmtCrossOverFreqEffectParameterId" })
            {
                feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), id,
                    GetKey(target, id), new EffectParameterRangeConfig<float>(10f, 1000f, 1f, 80f)));
                feature.InterestedKeys.Add(GetKey(target, id));
            }
            // Unlike the crossover keys, the strength key is not added to the watched keys.
            feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "XBassStrengthEffectParameterId",
                GetKey(target, "XBassStrengthEffectParameterId"), new EffectParameterRangeConfig<float>(0f, 1f, 0.01f, 0.5f)));

            return feature;
        }

        /// <summary>
        /// Every key here is looked up as an APO feature key.
        /// </summary>
        private static IDeviceRepositoryKey GetKey(FeatureEnrichTarget target, string id)
        {
            return target.DeviceRepo.GetKey(id, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }
    }
}
