/*
 * Builds the bass redirection feature for an endpoint only when the endpoint exposes both a CDC
 * and a PropertyStore repository; otherwise the enricher returns null. The feature starts
 * disabled. It gets two parameters, a float crossover frequency and a subwoofer gain read by value
 * as bool, each keyed as an Apo feature key in the target's repository.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class ApoBassRedirectionFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var cdcDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            var propertyStoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);

            // Both repositories are only checked for presence; the feature and its parameters read
            // and write through target.DeviceRepo.
            if (cdcDeviceRepo != null && propertyStoreRepo != null)
            {
                var f = new CDCApoXBassXFi23Feature(target.DeviceEndpoint, target.DeviceRepo, "ApoBassRedirectionFeatureId",
                    target.DeviceRepo.GetKey("ApoBassRedirectionFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
                f.AddEffectParameter(
                    new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "BassMgmtCrossOverFreqEffectParameterId",
                        target.DeviceRepo.GetKey("BassMgmtCrossOverFreqEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                        new EffectParameterRangeConfig<float>(10, 1000, 1, 80)));
                // The crossover key is listed in InterestedKeys as well, so each added parameter
                // has a matching entry there.
                f.InterestedKeys.Add(target.DeviceRepo.GetKey("BassMgmtCrossOverFreqEffectParameterId",
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));

                // Registered as ByValueEffectParameter<bool>, so CDCApoXBassXFi23Feature serves
                // this id only for T = bool. Any other T falls back to the base class on reads and
                // is ignored on writes.
                f.AddEffectParameter(
                    new ByValueEffectParameter<bool>(target.DeviceEndpoint, target.DeviceRepo, "BassMgmtSubwooferGainId",
                        target.DeviceRepo.GetKey("BassMgmtSubwooferGainId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));
                f.InterestedKeys.Add(target.DeviceRepo.GetKey("BassMgmtSubwooferGainId",
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
                return f;
            }
            return null;
        }
    }
}
