/*
 * Offers the non-essential LED toggle with a uint parameter, but only when the target repository
 * is the endpoint's SoundCore repository; any other repository yields null.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class NonEssentialLEDFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IFeature enrichedFeature = null;

			if (target.DeviceRepo == target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore))
			{
				// The toggle and its parameter use separate keys, NonEssentialLEDFeatureId and
				// NonEssentialLEDParameterId.
				BasicToggleableFeature nonEssentialLEDFeature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "NonEssentialLEDFeatureId", target.DeviceRepo.GetKey("NonEssentialLEDFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

				// The first three arguments match those of the SPDIF, HRTF and stereo direct
				// parameters; only the fourth differs, 1 instead of 0.
				var rangeConfig = new EffectParameterRangeConfig<uint>(0, 1, 1, 1);
				nonEssentialLEDFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "NonEssentialLEDParameterId",
					target.DeviceRepo.GetKey("NonEssentialLEDParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				enrichedFeature = nonEssentialLEDFeature;
			}

			return enrichedFeature;
		}
	}

	#endregion
}
