/*
 * Builds the UAC2 feature as a CDCUAC2Feature when the endpoint has a CDC repository, else as a
 * SoundCoreUAC2Feature when it has a SoundCore one, else returns null. Both branches build the
 * same shape: a feature keyed by UAC2AttributeId under the endpoint's own type, plus one UInt32
 * parameter keyed by the same name under Apo.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class UAC2FeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            IDeviceRepository scRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
			
            // CDC wins when both repositories exist; the SoundCore branch runs only when there is
            // no CDC repository.
            if (cdcRepo != null)
            {
                // The looked-up repositories only choose the class; the feature and its parameter
                // are both built on target.DeviceRepo.
                CDCUAC2Feature uac2Feature = new CDCUAC2Feature(target.DeviceEndpoint, target.DeviceRepo,
                "UAC2FeatureId",
                target.DeviceRepo.GetKey("UAC2AttributeId", target.DeviceEndpoint.DeviceEndpointType,
                    DeviceRepositoryKeyType.Feature),false);

                // The range config receives 0, 1, 1, 0 in the constructor's order.
                uac2Feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo,
                                                                                 typeof(UInt32),
                                                                                 "UAC2AttributeId",
                                                                                 target.DeviceRepo.GetKey(
                                                                                     "UAC2AttributeId",
                                                                                     DeviceEndpointType.Apo,
                                                                                     DeviceRepositoryKeyType.Feature),
                                                                                 new EffectParameterRangeConfig
                                                                                     <uint>(0, 1, 1, 0)));

                return uac2Feature;
			} else if (scRepo != null) {
                // Takes the same arguments as the CDC branch and differs only in the feature
                // class, so a change to the parameter here leaves the CDC branch as it was unless
                // it is made there too.
                SoundCoreUAC2Feature uac2Feature = new SoundCoreUAC2Feature(target.DeviceEndpoint, target.DeviceRepo,
                "UAC2FeatureId",
                target.DeviceRepo.GetKey("UAC2AttributeId", target.DeviceEndpoint.DeviceEndpointType,
                    DeviceRepositoryKeyType.Feature),false);

                uac2Feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo,
                                                                                 typeof(UInt32),
                                                                                 "UAC2AttributeId",
                                                                                 target.DeviceRepo.GetKey(
                                                                                     "UAC2AttributeId",
                                                                                     DeviceEndpointType.Apo,
                                                                                     DeviceRepositoryKeyType.Feature),
                                                                                 new EffectParameterRangeConfig
                                                                                     <uint>(0, 1, 1, 0)));

                return uac2Feature;
            }
            // Neither a CDC nor a SoundCore repository was found, so no UAC2 feature is built.
            return null;
        }
    }
}
