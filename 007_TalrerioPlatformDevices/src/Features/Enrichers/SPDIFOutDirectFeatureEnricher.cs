/*
 * Builds the SPDIF out direct feature unconditionally on the target's repository, with one uint
 * parameter. No repository type is checked, so the caller always gets a feature.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class SPDIFOutDirectFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			BasicFeature spdifOutDirectFeature = new BasicFeature(target.DeviceEndpoint, target.DeviceRepo, "SPDIFOutDirectFeatureId");

			// These are the same configuration values as the speaker HRTF and stereo direct
			// parameters.
			var rangeConfig = new EffectParameterRangeConfig<uint>(0, 1, 1, 0);
			spdifOutDirectFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "SPDIFOutDirectParameterId",
				target.DeviceRepo.GetKey("SPDIFOutDirectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
				rangeConfig));

			return spdifOutDirectFeature;
		}
	}

	#endregion
}
