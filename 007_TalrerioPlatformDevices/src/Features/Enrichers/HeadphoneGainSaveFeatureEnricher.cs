/*
 * Builds the headphone gain save feature with one UInt32 parameter on the target's device
 * repository, with no repository check.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class HeadphoneGainSaveFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // The feature's key comes from HeadphoneGainParameterId under the endpoint's own type,
            // while its parameter uses HeadphoneGainSaveParameterId under Apo; the range config
            // receives 0, 1, 1, 0.
            HeadphoneGainSaveFeature gainSaveFeature = new HeadphoneGainSaveFeature(target.DeviceEndpoint,
                target.DeviceRepo,
                "HeadphoneGainSaveFeatureId",
                target.DeviceRepo.GetKey("HeadphoneGainParameterId", target.DeviceEndpoint.DeviceEndpointType,
                    DeviceRepositoryKeyType.Feature),false);

            gainSaveFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint,
                target.DeviceRepo, typeof (UInt32),
                "HeadphoneGainSaveParameterId",
                target.DeviceRepo.GetKey(
                    "HeadphoneGainSaveParameterId", DeviceEndpointType.Apo,
                    DeviceRepositoryKeyType.Feature),
                new EffectParameterRangeConfig<UInt32>(0, 1, 1, 0)));

            return gainSaveFeature;
        }
    }
}
