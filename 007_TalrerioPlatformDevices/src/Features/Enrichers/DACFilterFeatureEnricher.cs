/*
 * Creates a DAC filter feature on the target's repository and registers its filter attribute key
 * as one the feature watches.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class DACFilterFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			DACFilterFeature dacFilterFeature = new DACFilterFeature(target.DeviceEndpoint, target.DeviceRepo, "DACFilterFeatureId");

			dacFilterFeature.DACFilterPropKey = target.DeviceRepo.GetKey("DACFilterAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
			// The key must be assigned first, because this line adds the property's current value.
			dacFilterFeature.InterestedKeys.Add(dacFilterFeature.DACFilterPropKey);

			return dacFilterFeature;
		}
	}

	#endregion
}
