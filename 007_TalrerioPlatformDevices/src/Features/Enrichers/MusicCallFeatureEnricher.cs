/*
 * Builds the music/call feature only when the endpoint has a CDC repository, adding an
 * asynchronous UInt32 device-mode parameter and an asynchronous String feature-mode parameter;
 * otherwise returns null.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class MusicCallFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            if (cdcRepo != null)
            {
                // The feature and both parameters are built on cdcRepo, but their keys are fetched
                // through target.DeviceRepo, so both repositories must be present.
                BasicByValueFeatureAsync feature = new BasicByValueFeatureAsync(target.DeviceEndpoint, cdcRepo,
                    "MusicCallFeatureId");

                feature.AddEffectParameter(new ByValueEffectParameterAsync<UInt32>(target.DeviceEndpoint, cdcRepo,
                    "MusicCallDeviceModeParameterId",
                    target.DeviceRepo.GetKey("MusicCallDeviceModeParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));

                feature.AddEffectParameter(new ByValueEffectParameterAsync<String>(target.DeviceEndpoint, cdcRepo,
                    "MusicCallFeatureModeParameterId",
                    target.DeviceRepo.GetKey("MusicCallFeatureModeParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));

                return feature;
            }
            return null;
        }
    }
}
