/*
 * Chooses between the SoundCore and CDC variants of the enumerable DAC filter feature, depending
 * on which repository the endpoint exposes, and wires each variant to its own repository's feature
 * and parameter keys.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class DACFilterEnumerableFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
			IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);

			// SoundCore is checked first, so an endpoint with both repositories gets the SoundCore
			// variant; target.DeviceRepo plays no part in the choice.
			if (soundCoreRepo != null)
			{
				return new SoundCoreDACFilterEnumerableFeature(target.DeviceEndpoint, soundCoreRepo, "DACFilterEnumerableFeatureId",
					soundCoreRepo.GetKey("DACFilterEnumerableFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					soundCoreRepo.GetKey("DACFilterEnumerableParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
			}
			else if (cdcRepo != null)
			{
				return new CDCDACFilterEnumerableFeature(target.DeviceEndpoint, cdcRepo, "DACFilterEnumerableFeatureId",
					cdcRepo.GetKey("DACFilterEnumerableFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					cdcRepo.GetKey("DACFilterEnumerableParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
			}

			// Neither repository is present, so there is no feature.
			return null;
		}
	}

	#endregion
}
