/*
 * Picks the stereo direct feature type from the endpoint's repositories. When both the
 * PropertyStore and CDC repositories exist, it builds the Apo-CDC variant, which receives both;
 * otherwise it builds a plain StereoDirectFeature on the target's repository. Either way the
 * feature gets one uint StereoDirectParameterId parameter with the same range configuration, and a
 * feature is always returned.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class StereoDirectFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository propStoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
			IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);

			// Both repositories are required; with only one present, the plain variant is used.
			if (propStoreRepo != null && cdcRepo != null)
			{
				#region init ApoCDCStereoDirectFeature
				// The toggle key and the parameter key are both looked up as Apo, so the two
				// resolve to the same entry.
				ApoCDCStereoDirectFeature apoCDCStereoDirectFeature = new ApoCDCStereoDirectFeature(target.DeviceEndpoint, cdcRepo, propStoreRepo, "StereoDirectFeatureId",
					target.DeviceRepo.GetKey("StereoDirectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

				var rangeConfig = new EffectParameterRangeConfig<uint>(0, 1, 1, 0);
				// The parameter is bound to target.DeviceRepo, not to either repository handed to
				// the feature above.
				apoCDCStereoDirectFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "StereoDirectParameterId",
					target.DeviceRepo.GetKey("StereoDirectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				return apoCDCStereoDirectFeature;
				#endregion
			}
			else
			{
				#region init default SimpleNonIndexedFeature

				// This uses the same key lookup and parameter as the Apo-CDC branch; only the
				// feature type and its repositories differ.
				StereoDirectFeature simpleStereoDirectFeature = new StereoDirectFeature(target.DeviceEndpoint, target.DeviceRepo, "StereoDirectFeatureId",
					target.DeviceRepo.GetKey("StereoDirectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

				var rangeConfig = new EffectParameterRangeConfig<uint>(0, 1, 1, 0);
				simpleStereoDirectFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "StereoDirectParameterId",
					target.DeviceRepo.GetKey("StereoDirectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				return simpleStereoDirectFeature;
				#endregion
			}
		}
	}
	#endregion
}
