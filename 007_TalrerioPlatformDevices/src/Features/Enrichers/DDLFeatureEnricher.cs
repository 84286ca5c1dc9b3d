/*
 * Offers the DDLive toggle only when the enrich target's repository is the same object as the
 * endpoint's SoundCore repository; any other repository yields null.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class DDLFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
			IFeature enrichedFeature = null;

			if (target.DeviceRepo == soundCoreRepo)
			{
				// The feature id and the toggle key name are the same string.
				BasicToggleableFeature ddlFeature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "DDLiveFeatureId", target.DeviceRepo.GetKey("DDLiveFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
				enrichedFeature = ddlFeature;
			}

			return enrichedFeature;
		}
	}

	#endregion
}
