/*
 * Builds the voice-effects feature: a toggle on its own feature key plus one indexed float
 * parameter whose eight slots map, in order, to the eight pitch-shift attribute keys. Every slot
 * gets the same range: 0 to 1, step 0.01, default 0.5. Each of those keys is also added to the
 * keys the feature watches.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Voice effects: a toggle and eight float settings, index i on the i-th pitch-shift key
    /// (formant frequencies 1-3, pitch factor, formant factor, pitch variability, quiver and
    /// contour depth).
    /// </summary>
    public class VoiceFxFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// The order here fixes the slot index: index 3, for example, reads and writes the
        /// pitch-factor key.
        /// </summary>
        private static readonly string[] SettingIds =
        {
            AttributeIds.PitchShiftFormantFreq1AttributeId, AttributeIds.PitchShiftFormantFreq2AttributeId,
            AttributeIds.PitchShiftFormantFreq3AttributeId, AttributeIds.PitchShiftPitchFactorAttributeId,
            AttributeIds.PitchShiftFormantFactorAttributeId, AttributeIds.PitchShiftPitchVariabilityAttributeId,
            AttributeIds.PitchShiftQuiverDepthAttributeId, AttributeIds.PitchShiftContourDepthAttributeId
        };

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var feature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "VoiceFxFeatureId",
                target.DeviceRepo.GetKey("VoiceFxFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

            // keys and configs are parallel arrays of the same length, and the indexed parameter
            // pairs entry i of each.
            var keys = new IDeviceRepositoryKey[SettingIds.Length];
            var configs = new object[SettingIds.Length];
            for (int i = 0; i < SettingIds.Length; i++)
            {
                keys[i] = target.DeviceRepo.GetKey(SettingIds[i], DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
                configs[i] = new EffectParameterRangeConfig<float>(0f, 1f, 0.01f, 0.5f);
                feature.InterestedKeys.Add(keys[i]);
            }
            feature.AddEffectParameter(new BasicIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float),
                "VoiceFxEffectParameterId", keys, configs));

            return feature;
        }
    }
}
