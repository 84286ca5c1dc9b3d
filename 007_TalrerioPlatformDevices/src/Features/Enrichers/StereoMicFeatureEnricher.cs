/*
 * Builds the stereo mic feature with one UInt32 parameter on the target's device repository,
 * without a repository check, so it returns a feature or throws but never returns null.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class StereoMicFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            

            // The feature's key uses StereoMicParameterId under the endpoint's own type; the
            // parameter below has a key of the same name but under Apo.
            StereoMicFeature stereoMicFeature = new StereoMicFeature(target.DeviceEndpoint, target.DeviceRepo,
                "StereoMicFeatureId",
                target.DeviceRepo.GetKey("StereoMicParameterId", target.DeviceEndpoint.DeviceEndpointType,
                    DeviceRepositoryKeyType.Feature),false);

            // The range config receives 0, 1, 1, 0 in the constructor's order, the same values as
            // the other single-UInt32 enrichers.
            stereoMicFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo,
                                                                                 typeof (UInt32),
                                                                                 "StereoMicParameterId",
                                                                                 target.DeviceRepo.GetKey(
                                                                                     "StereoMicParameterId",
                                                                                     DeviceEndpointType.Apo,
                                                                                     DeviceRepositoryKeyType.Feature),
                                                                                 new EffectParameterRangeConfig
                                                                                     <uint>(0, 1, 1, 0)));

                return stereoMicFeature;
        }
    }
}
