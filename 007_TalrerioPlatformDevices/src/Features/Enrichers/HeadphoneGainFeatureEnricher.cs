using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	/// <summary>
	/// Builds the headphone gain feature for any repository; unlike the sound core enrichers it
	/// never returns null.
	/// </summary>
	public class HeadphoneGainFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			// The feature key and the parameter key below are both looked up as Apo, so the two
			// resolve to the same entry.
			var hgainFeature = new HeadphoneGainFeature(target.DeviceEndpoint, target.DeviceRepo, "HeadphoneGainFeatureId", target.DeviceRepo.GetKey("HeadphoneGainParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

			// Gain is a 0..1 step 1 value defaulting to 0, so only two levels exist.
			var rangeConfig = new EffectParameterRangeConfig<uint>(0, (1), 1, 0);
			hgainFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "HeadphoneGainParameterId",
				target.DeviceRepo.GetKey("HeadphoneGainParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
				rangeConfig));//feature specific init

			return hgainFeature;
		}
	}

	#endregion
}
