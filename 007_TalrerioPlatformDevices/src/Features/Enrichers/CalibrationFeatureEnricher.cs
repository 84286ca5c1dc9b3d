/*
 * Builds the calibration feature as a BasicFeature holding two indexed float effect parameters, a
 * level and a delay. Both keys are looked up as Apo keys, whatever type the target's endpoint has.
 * The featureId argument is not used.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class CalibrationFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            BasicFeature feature = new BasicFeature(target.DeviceEndpoint, target.DeviceRepo, "CalibrationFeatureId");

            // Level spans -20 to 20 in steps of 1 with a default of 0, which gives 41 settable
            // values.
            EffectParameterRangeConfig<float> calibrationLevelRangeConfig = new EffectParameterRangeConfig<float>(-20.0f, 20.0f, 1.0f, 0.0f);
            // The last argument is the pid of the SurroundRight calibrator level key plus one. The
            // delay parameter below uses the matching delay pid in the same way.
            BasicIndexedEffectParameter calibrationLevelEffectParam =
                new BasicIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "CalibrationLevelEffectParameterId",
                target.DeviceRepo.GetKey("CalibrationLevelEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                
                calibrationLevelRangeConfig,

                CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_SurroundRight.pid + 1);

            // Delay spans 0 to 0.015 in steps of 0.001 and starts at 0, which gives 16 values.
            EffectParameterRangeConfig<float> calibrationDelayRangeConfig = new EffectParameterRangeConfig<float>(0.0f, 0.015f, 0.001f, 0.0f);
            BasicIndexedEffectParameter calibrationDelayEffectParam =
              new BasicIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "CalibrationDelayEffectParameterId",
                target.DeviceRepo.GetKey("CalibrationDelayEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),

                calibrationDelayRangeConfig,

                CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_SurroundRight.pid + 1);

            feature.AddEffectParameter(calibrationLevelEffectParam);
            feature.AddEffectParameter(calibrationDelayEffectParam);

            return feature;
        }
        
    }
}
