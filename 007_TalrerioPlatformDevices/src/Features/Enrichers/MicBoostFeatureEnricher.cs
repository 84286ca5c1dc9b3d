/*
 * Offers the mic boost toggle, with a float level parameter, only when the target repository is
 * the endpoint's SoundCore repository; otherwise the result is null.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class MicBoostFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IFeature enrichedFeature = null;

			// Both sides are interface-typed, so this is a reference comparison: an equal but
			// distinct repository object would not match.
			if (target.DeviceRepo == target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore))
			{
				BasicToggleableFeature micBoostFeature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "MicBoostFeatureId", target.DeviceRepo.GetKey("MicBoostFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

				// The parameter is typed float, so its range configuration is
				// EffectParameterRangeConfig<float> to match.
				var rangeConfig = new EffectParameterRangeConfig<float>(0, 30, 10, 0);
				micBoostFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(float), "MicBoostLevelParameterId",
					target.DeviceRepo.GetKey("MicBoostLevelParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				enrichedFeature = micBoostFeature;
			}

			return enrichedFeature;
		}
	}

	#endregion
}
