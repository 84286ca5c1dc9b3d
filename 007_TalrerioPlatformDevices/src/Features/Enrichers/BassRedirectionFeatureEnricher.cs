/*
 * Builds the bass redirection feature when the endpoint has both CDC and PropertyStore
 * repositories, or a SoundCore one, and returns null otherwise. The repository lookups only decide
 * whether to build; the feature and its parameters use the target's device repository. It carries
 * a float crossover-frequency parameter and a bool subwoofer-gain parameter, and each of their
 * keys is also added to InterestedKeys.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class BassRedirectionFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            IDeviceRepository pscRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            IDeviceRepository scRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);

            // Example: CDC present, PropertyStore absent and no SoundCore gives null; SoundCore
            // alone is enough to build.
            if ((cdcRepo != null && pscRepo != null) ||
                scRepo != null)
            {
                BassRedirectionFeature bassFeature = new BassRedirectionFeature(target.DeviceEndpoint, target.DeviceRepo,
                  "BassRedirectionFeatureId",
                    target.DeviceRepo.GetKey("BassRedirectionFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),false);
                // The range config receives 10, 1000, 1, 80 in the constructor's order.
                bassFeature.AddEffectParameter(
                    new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float),
                        "BassMgmtCrossOverFreqEffectParameterId",
                        target.DeviceRepo.GetKey("BassMgmtCrossOverFreqEffectParameterId", DeviceEndpointType.Apo,
                            DeviceRepositoryKeyType.Feature),
                        new EffectParameterRangeConfig<float>(10f, 1000f, 1f, 80f)));

                // The key is fetched again with the same arguments as the parameter's own key and
                // put in the feature's InterestedKeys.
                bassFeature.InterestedKeys.Add(
                    target.DeviceRepo.GetKey("BassMgmtCrossOverFreqEffectParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature));

                bassFeature.AddEffectParameter(new ByValueEffectParameter<bool>(target.DeviceEndpoint, target.DeviceRepo,
                    "BassMgmtSubwooferGainId",
                    target.DeviceRepo.GetKey("BassMgmtSubwooferGainId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));

                bassFeature.InterestedKeys.Add(
                    target.DeviceRepo.GetKey("BassMgmtSubwooferGainId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature));

                return bassFeature;
            }
            // None of the accepted repository combinations was found.
            return null;
        }
    }
}
