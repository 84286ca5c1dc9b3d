/*
 * Builds the playback smart volume from one shared config whose toggle and strength keys use the
 * endpoint's own endpoint type rather than Apo. The store the base class picked then decides the
 * subtype. The SoundCore store gets a feature with mode and plus-mode keys; the PropertyStore gets
 * one with only the mode key. Any other store returns null, which is cached as NotSupported.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class SmartVolumeFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var soundCoreDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            var apoDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            // The config is built before the store check, so its keys are looked up even when the
            // result is null.
            var config = new SimpleToggleableFeatureEnrichConfig()
            {
                Target = target,
                FeatureId = "SVMFeatureId",
                TogglePropKey = target.DeviceRepo.GetKey("SVMFeatureId", target.DeviceEndpoint.DeviceEndpointType,
                DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = new List<SimpleEffectParamConfig>()
                {
                    new SimpleEffectParamConfig()
                    {
                        EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0.74f),
                        EffectParameterId = "SmartVolumeEffectParameterId",
                        EffectParamPropKey = target.DeviceRepo.GetKey("SmartVolumeEffectParameterId",
                        target.DeviceEndpoint.DeviceEndpointType, DeviceRepositoryKeyType.Feature)
                    }
                }
            };

            IFeature feature = null;
            // Reference comparisons: a CDC or other store matches neither branch and leaves
            // feature null.
            if (target.DeviceRepo == soundCoreDeviceRepo)
            {
                var sbxFeature = FeatureEnricherUtils.EnrichSimpleSupportedToggleableFeature<SoundCoreSmartVolumeFeature>(config) as SoundCoreSmartVolumeFeature;
                // The mode keys are looked up as Apo keys, unlike the toggle and strength keys
                // above.
                sbxFeature.SvmModePropKey = target.DeviceRepo.GetKey("SvmModeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
                // Each extra key is added to InterestedKeys right after it is assigned, next to
                // the toggle set up by the helper.
                sbxFeature.InterestedKeys.Add(sbxFeature.SvmModePropKey);
                sbxFeature.SvmPlusModePropKey = target.DeviceRepo.GetKey("SvmPlusModeAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
                sbxFeature.InterestedKeys.Add(sbxFeature.SvmPlusModePropKey);
                feature = sbxFeature;
            } else if (target.DeviceRepo == apoDeviceRepo)
            {
                // The cast cannot fail, because the helper creates an instance of exactly the
                // requested type.
                var apoSVMFeature = FeatureEnricherUtils.EnrichSimpleSupportedToggleableFeature<ApoSmartVolumeFeature>(config) as ApoSmartVolumeFeature;
                apoSVMFeature.SvmModePropKey = target.DeviceRepo.GetKey("SvmModeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
                apoSVMFeature.InterestedKeys.Add(apoSVMFeature.SvmModePropKey);
                feature = apoSVMFeature;
            }
            return feature;
        }
    }
}
