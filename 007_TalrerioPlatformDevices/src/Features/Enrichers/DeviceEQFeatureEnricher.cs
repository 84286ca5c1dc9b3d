/*
 * Builds a CDCDeviceEQFeature only when the endpoint has a CDC repository, otherwise returns null.
 * Unlike most enrichers here, the feature, its parameters and their keys all use that CDC
 * repository rather than the target's repository. Two UInt32 parameters, DeviceEQParameterId and
 * DeviceEQCountParameterId, get ranges bounded by the supported EQ count, and two indexed
 * DeviceProfileDataFormat parameters, one for speaker and one for headphone, get one slot per
 * supported EQ.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class DeviceEQFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            if (cdcRepo != null)
            {
                // The feature is created first because every range and slot count below is read
                // from its GetSupportedDeviceEQCount.
                CDCDeviceEQFeature undefinedFeatureResult = new CDCDeviceEQFeature(target.DeviceEndpoint, cdcRepo,
                    "DeviceEQFeatureId");

                // Example: with 5 supported EQs this range config receives 0, 5, 1, 0 in the
                // constructor's order; the count parameter below gets the same values.
                undefinedFeatureResult.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint,
                    cdcRepo, typeof(UInt32),
                    "DeviceEQParameterId",
                    cdcRepo.GetKey(
                        "DeviceEQParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature),
                    new EffectParameterRangeConfig<UInt32>(0, undefinedFeatureResult.GetSupportedDeviceEQCount(), 1, 0)));

                undefinedFeatureResult.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint,
                    cdcRepo, typeof(UInt32),
                    "DeviceEQCountParameterId",
                    cdcRepo.GetKey(
                        "DeviceEQCountParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature),
                    new EffectParameterRangeConfig<UInt32>(0, undefinedFeatureResult.GetSupportedDeviceEQCount(), 1, 0)));

                // No range config is given; the supported count is cast to Int32 for the slot
                // count, so the speaker and headphone tables each hold one entry per supported EQ.
                BasicIndexedEffectParameter speakerEffectPara = new BasicIndexedEffectParameter(target.DeviceEndpoint,
                    cdcRepo, typeof(DeviceProfileDataFormat),
                    "DeviceEQInfoSpeakerParameterId",
                    cdcRepo.GetKey(
                        "DeviceEQInfoSpeakerParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature),
                    null, (Int32) undefinedFeatureResult.GetSupportedDeviceEQCount());

                BasicIndexedEffectParameter headphoneEffectPara = new BasicIndexedEffectParameter(target.DeviceEndpoint,
                    cdcRepo, typeof(DeviceProfileDataFormat),
                    "DeviceEQInfoHeadphoneParameterId",
                    cdcRepo.GetKey(
                        "DeviceEQInfoHeadphoneParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature),
                    null, (Int32) undefinedFeatureResult.GetSupportedDeviceEQCount());

                undefinedFeatureResult.AddEffectParameter(speakerEffectPara);
                undefinedFeatureResult.AddEffectParameter(headphoneEffectPara);

                return undefinedFeatureResult;
            }

            // Without a CDC repository the caller gets no feature.
            return null;
        }
    }
}
