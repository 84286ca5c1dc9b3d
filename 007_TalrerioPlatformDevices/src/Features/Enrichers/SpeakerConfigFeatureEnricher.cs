/*
 * Chooses a speaker configuration feature type based on which repositories the endpoint exposes,
 * comparing each one by reference with the target's repository. When both a PropertyStore and a
 * CDC repository exist, the Apo variant wins whatever target.DeviceRepo is. Otherwise the first
 * match among CDC, SoundCore and PropertyStore decides, and null is returned if nothing matches.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of SpeakerConfig feature.
    /// </summary>
    public class SpeakerConfigFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the speaker configuration feature for the repo that the target uses.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            IDeviceRepository soundcoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            IDeviceRepository ApoRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            IDeviceRepository CdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);

            // This check runs first, so an endpoint with both repositories never reaches the CDC
            // branch.
            if ((ApoRepo != null) && (CdcRepo != null))
            {
                return new ApoSpeakerConfigFeature(target.DeviceEndpoint, ApoRepo, "SpeakerConfigFeatureId");
            }
            else if (target.DeviceRepo == CdcRepo)
            {
                return new CDCSpeakerConfigFeature(target.DeviceEndpoint, CdcRepo, "SpeakerConfigFeatureId");
            }
            else if (target.DeviceRepo == soundcoreRepo)
            {
                // The as-cast passes null as the service when the SoundCore repository does not
                // implement ISpeakerConfigService.
                return new SoundCoreSpeakerConfigFeature(target.DeviceEndpoint, soundcoreRepo, "SpeakerConfigFeatureId", soundcoreRepo as ISpeakerConfigService);
            }
            else if (target.DeviceRepo == ApoRepo)
            {
                return new ApoSpeakerConfigFeature(target.DeviceEndpoint, ApoRepo, "SpeakerConfigFeatureId");
            }


            return null;
        }
    }
}
