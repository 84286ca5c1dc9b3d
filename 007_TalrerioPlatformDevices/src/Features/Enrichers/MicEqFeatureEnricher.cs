/*
 * Builds the mic EQ as a GraphicsEqFeature on the store the base class picked, with no CDC
 * override. The band level is an indexed float parameter whose last argument is the literal 10.
 * The preamp is created through the shared simple-parameter helper rather than by hand.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class MicEqFeatureEnricher : AbstractFeatureEnricher
    {

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // The feature id and every key id are fixed, so the featureId argument is not used.
            var feature = new GraphicsEqFeature(target.DeviceEndpoint, target.DeviceRepo, "MicEqFeatureId",
                target.DeviceRepo.GetKey("MicEqFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
            var bandLevelRangeConfig = new EffectParameterRangeConfig<float>(
                -24,
                24,
                1,
                0
            );

            // Same shape and range as the graphic EQ band level, but the trailing argument is a
            // fixed 10 instead of a pid-derived value.
            var bandLevelEffect = new BasicIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float),
                "MicEqBandLevelEffectParameterId",
                target.DeviceRepo.GetKey("MicEqBandLevelEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                bandLevelRangeConfig,
                10
            );
            feature.AddEffectParameter(bandLevelEffect);

            // The helper builds a non-indexed float parameter, matching the graphic EQ preamp but
            // set up from a config object.
            var preampLevelEffect = FeatureEnricherUtils.CreateSimpleEffectParam(target, new SimpleEffectParamConfig()
            {
                EffectParamRangeConfig = new EffectParameterRangeConfig<float>(-12, 12, 1, 0),
                EffectParamPropKey = target.DeviceRepo.GetKey("MicEqPreAmpEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParameterId = "MicEqPreAmpEffectParameterId"
            });

            feature.AddEffectParameter(preampLevelEffect);

            return feature;
        }
    }
}
