/*
 * Builds the speaker EQ as one of two subtypes, chosen by whether the base class picked the
 * endpoint's SoundCore store or its PropertyStore. Any other store gets null, which is cached as
 * NotSupported.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
    using PropKeys;
    using Models;
    internal class SpeakerEqFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var soundCoreDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            var apoDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            if (target.DeviceRepo == soundCoreDeviceRepo)
            {
                // Both subtypes receive the same key lookup and the same trailing true; only the
                // class differs.
                return new SoundCoreSpeakerEqFeature(target.DeviceEndpoint,
                    soundCoreDeviceRepo, "SpeakerEqFeatureId",
                    target.DeviceRepo.GetKey("SpeakerEqFeatureId",
                        DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), true);

            } else if (target.DeviceRepo == apoDeviceRepo)
            {
                return new ApoSpeakerEqFeature(target.DeviceEndpoint,
                    apoDeviceRepo, "SpeakerEqFeatureId",
                    target.DeviceRepo.GetKey("SpeakerEqFeatureId",
                        DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), true);

            }
            // Reached when the picked store is neither of the two, for example a CDC store.
            return null;
        }
    }
}
