/*
 * Builds the device status feature as a BasicByValueFeature with four by-value parameters on the
 * target's device repository: two Boolean battery flags, for charging and low battery, a UInt32
 * battery level and a UInt32 connection mode, all keyed under Apo.
 */
using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class DeviceStatusFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // Checked first because every key lookup below goes through DeviceRepo; without a
            // repository the method returns null instead of a feature.
            if (target.DeviceRepo != null)
            {
                BasicByValueFeature byValueFeature = new BasicByValueFeature(target.DeviceEndpoint, target.DeviceRepo,
                    "DeviceStatusFeatureId");

                byValueFeature.AddEffectParameter(new ByValueEffectParameter<Boolean>(target.DeviceEndpoint,
                    target.DeviceRepo,
                    "BatteryStatusChargingParameterId", target.DeviceRepo.GetKey("BatteryStatusChargingParameterId",
                        DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));

                byValueFeature.AddEffectParameter(new ByValueEffectParameter<Boolean>(target.DeviceEndpoint,
                    target.DeviceRepo,
                    "BatteryStatusLowBatteryParameterId",
                    target.DeviceRepo.GetKey("BatteryStatusLowBatteryParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));

                byValueFeature.AddEffectParameter(new ByValueEffectParameter<UInt32>(target.DeviceEndpoint,
                    target.DeviceRepo,
                    "BatteryLevelParameterId",
                    target.DeviceRepo.GetKey("BatteryLevelParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));
                
                byValueFeature.AddEffectParameter(new ByValueEffectParameter<UInt32>(target.DeviceEndpoint,
                    target.DeviceRepo,
                    "DeviceConnectionModeParameterId",
                    target.DeviceRepo.GetKey("DeviceConnectionModeParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));

                return byValueFeature;
            }
            return null;
        }
    }
}
