/*
 * Builds a Fentetia feature on the target's repository with two uint effect parameters, a
 * dynamic-range one and an indicator one, each with its own range configuration. No repository
 * check is made, so a feature is always returned.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class FentetiaFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);

			BasicFeature fentetiaFeature = new BasicFeature(target.DeviceEndpoint, target.DeviceRepo, "FentetiaFeatureId");

			var rangeConfig = new EffectParameterRangeConfig<uint>(1, 3, 1, 2);
			fentetiaFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "FentetiaDynamicRangeParameterId",
				target.DeviceRepo.GetKey("FentetiaDynamicRangeParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
				rangeConfig));

			// Reassigning rangeConfig does not touch the object already handed to the
			// dynamic-range parameter; the indicator parameter gets a new one.
			rangeConfig = new EffectParameterRangeConfig<uint>(0, 1, 1, 0);
			fentetiaFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "FentetiaIndicatorParameterId",
				target.DeviceRepo.GetKey("FentetiaIndicatorParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
				rangeConfig));

			return fentetiaFeature;
		}
	}

	#endregion
}
