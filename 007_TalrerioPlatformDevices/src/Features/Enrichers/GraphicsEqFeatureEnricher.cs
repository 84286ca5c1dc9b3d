/*
 * Builds the graphic EQ feature with two parameters: an indexed float band level and a non-indexed
 * float preamp level. If the endpoint has both a PropertyStore and a CDC store, the CDC store is
 * used for the feature and every key. This overrides the store the base class picked. Otherwise
 * the picked store is used.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class GraphicsEqFeatureEnricher : AbstractFeatureEnricher
    {
        #region Public functions
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var apoDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            var cdcDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            IDeviceRepository deviceRepo = target.DeviceRepo;
            // Both stores must be present for the override; having only one of them leaves
            // target.DeviceRepo in use.
            if (apoDeviceRepo != null && cdcDeviceRepo != null)
            {
                deviceRepo = cdcDeviceRepo;
            }

            // The feature id is fixed, so the featureId argument does not affect the result.
            var feature = new GraphicsEqFeature(target.DeviceEndpoint, deviceRepo, "GraphicEqFeatureId", deviceRepo.GetKey("GraphicEqFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));

            var bandLevelRangeConfig = new EffectParameterRangeConfig<float>(
                -24,
                24,
                1,
                0
            );
            // Built as an indexed parameter, one value per index, instead of the simple
            // non-indexed helper used elsewhere.
            var bandLevelEffect = new BasicIndexedEffectParameter(target.DeviceEndpoint, deviceRepo, typeof(float),
                "GraphicEqBandLevelEffectParameterId",
                deviceRepo.GetKey("GraphicEqBandLevelEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                bandLevelRangeConfig,
                CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain9.pid + 1
            );
            feature.AddEffectParameter(bandLevelEffect);

            var preampLevelRangeConfig = new EffectParameterRangeConfig<float>(
                -12,
                12,
                1,
                0
            );

            // The preamp is a single non-indexed value with its own key and a range half as wide
            // as the band levels.
            var preampLevelEffect = new BasicNonIndexedEffectParameter(target.DeviceEndpoint, deviceRepo, typeof(float),
                "GraphicPreAmpEffectParameterId",
                deviceRepo.GetKey("GraphicPreAmpEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                preampLevelRangeConfig
            );

            feature.AddEffectParameter(preampLevelEffect);

            return feature;
        }
        #endregion
    }
}
