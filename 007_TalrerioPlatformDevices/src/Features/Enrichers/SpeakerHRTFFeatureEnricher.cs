/*
 * Builds the speaker HRTF feature on the target's repository with a single uint parameter, without
 * checking which repository that is, so a feature is always returned.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class SpeakerHRTFFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			BasicFeature speakerHRTFFeature = new BasicFeature(target.DeviceEndpoint, target.DeviceRepo, "SpeakerHRTFFeatureId");

			// The feature id and the parameter id are separate strings; only the parameter id is
			// resolved to a key.
			var rangeConfig = new EffectParameterRangeConfig<uint>(0, 1, 1, 0);
			speakerHRTFFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(uint), "SpeakerHRTFParameterId",
				target.DeviceRepo.GetKey("SpeakerHRTFParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
				rangeConfig));

			return speakerHRTFFeature;
		}
	}

	#endregion
}
