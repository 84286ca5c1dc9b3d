/*
 * Returns the master VIP on/off toggle only for endpoints that expose a SoundCore repository,
 * though the feature itself is built on target.DeviceRepo, which need not be that repository.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
	public class MasterVIPOnOffFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
			if (soundCoreRepo != null)
			{
				return new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "MasterVIPOnOffFeatureId", target.DeviceRepo.GetKey("MasterVIPOnOffFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
			}
			return null;
		}
	}
}
