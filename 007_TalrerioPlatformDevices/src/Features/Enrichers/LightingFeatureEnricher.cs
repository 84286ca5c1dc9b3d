/*
 * Builds the lighting feature as an asynchronous value-toggleable feature with one asynchronous
 * WPF Color parameter, both keyed under Apo on the target's device repository.
 */
using System.Windows.Media;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class LightingFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // A missing repository returns null before any key lookup is attempted.
            if (target.DeviceRepo != null)
            {
                BasicValueToggleableFeatureAsync feature = new BasicValueToggleableFeatureAsync(target.DeviceEndpoint, target.DeviceRepo,
                    "LightingFeatureId",
                    target.DeviceRepo.GetKey("LightingFeatureId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature),false);

                  feature.AddEffectParameter(new ByValueEffectParameterAsync<Color>(target.DeviceEndpoint,
                    target.DeviceRepo,
                    "LightingSingleColorParameterId",
                    target.DeviceRepo.GetKey("LightingSingleColorParameterId", DeviceEndpointType.Apo,
                        DeviceRepositoryKeyType.Feature)));
               
                return feature;
            }
            return null;
        }
    }
}
