#region Using Directives


using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Features.Effects;

#endregion

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of VoiceFocus feature.
    /// </summary>
    public class VoiceFocusFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the VoiceFocus feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            BasicToggleableFeature feature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "VoiceFocusFeatureId", 
                target.DeviceRepo.GetKey("VoiceFocusFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

            // Wedge angle is a float from 20 to 180 in steps of 1, defaulting to 30; the toggle
            // itself starts off.
            feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "VoiceFocusWedgeAngleParameterId",
                target.DeviceRepo.GetKey("VoiceFocusWedgeAngleParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                
                new EffectParameterRangeConfig<float>(20.0f, 180.0f, 1.0f, 30.0f)));

            return feature;
        }
    }
}
