/*
 * Builds the CMSS surround feature with one float level parameter and a watched mode key. The
 * feature's toggle key and the level key are looked up with the target endpoint's own type. The
 * mode key is always looked up as Apo.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class CmssSurroundFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            CmssSurroundFeature feature = new CmssSurroundFeature(target.DeviceEndpoint, target.DeviceRepo, "CMSSSurroundFeatureId",
                target.DeviceRepo.GetKey("CMSSSurroundFeatureId", target.DeviceEndpoint.DeviceEndpointType, DeviceRepositoryKeyType.Feature), false);

            // Level runs from 0 to 1 in 0.01 steps with a default of 0.4. The shared helper turns
            // this config into the parameter.
            feature.AddEffectParameter(FeatureEnricherUtils.CreateSimpleEffectParam(target, new SimpleEffectParamConfig()
            {
                EffectParamRangeConfig = new EffectParameterRangeConfig<float>(0.0f, 1.0f, 0.01f, 0.4f),
                EffectParamPropKey = target.DeviceRepo.GetKey(this.cmssSurroundEffectParameterId, target.DeviceEndpoint.DeviceEndpointType, DeviceRepositoryKeyType.Feature),
                EffectParameterId = this.cmssSurroundEffectParameterId

            }));
                                  
            // This must be assigned before the next line, which adds this same property to
            // InterestedKeys.
            feature.CMSSModePropKey = target.DeviceRepo.GetKey("CMSSModeAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);            
            feature.InterestedKeys.Add(feature.CMSSModePropKey);
                            

            return feature;
                        
        }        
    }
}
