/*
 * Builds the dialog advantage feature by describing it as a SimpleToggleableFeatureEnrichConfig
 * and passing that to the shared FeatureEnricherUtils helper. It then attaches a mode key that the
 * helper does not set. The toggle key, the single level parameter and the mode key are all
 * resolved as Apo keys.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of DialogAdvantage feature.
    /// </summary>
    public class DialogAdvantageFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the DialogAdvantage feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            SimpleToggleableFeatureEnrichConfig config = new SimpleToggleableFeatureEnrichConfig() 
            {                 
                Target = target,
                FeatureId = "DialogAdvantageFeatureId", 
                TogglePropKey = target.DeviceRepo.GetKey("DialogAdvantageFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                EffectParamConfigs = new List<SimpleEffectParamConfig>() 
                { 
                    new SimpleEffectParamConfig 
                    { 
                        // Level spans 0 to 1 in 0.01 steps, with a default of 0.05.
                        EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0.0f, 1.0f, 0.01f, 0.05f), 
                        EffectParameterId = this.dialogAdvantageEffectParameterId, 
                        EffectParamPropKey = target.DeviceRepo.GetKey(this.dialogAdvantageEffectParameterId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature) 
                    } 
                } 
            };


            // The as-cast yields null unless the helper returns a DialogAdvantageFeature. The next
            // line uses the result without a null check.
            DialogAdvantageFeature feature = FeatureEnricherUtils.EnrichSimpleSupportedToggleableFeature<DialogAdvantageFeature>(config) as DialogAdvantageFeature;
            feature.DialogAdvantageModePropKey = target.DeviceRepo.GetKey("DialogAdvantageModeAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
            // This reads back the key stored just above, so the two assignments must stay in this
            // order.
            feature.InterestedKeys.Add(feature.DialogAdvantageModePropKey);

            return feature;            
        }        
    }
}
