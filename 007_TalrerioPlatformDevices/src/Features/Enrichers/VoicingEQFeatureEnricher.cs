/*
 * Returns a voicing EQ feature whose preset attribute key is registered as watched, but only for
 * endpoints with a SoundCore repository; the feature itself uses target.DeviceRepo.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class VoicingEQFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);

			if (soundCoreRepo != null)
			{
				VoicingEQFeature voicingEQFeature = new VoicingEQFeature(target.DeviceEndpoint, target.DeviceRepo, "VoicingEqFeatureId");

				voicingEQFeature.VoicingEQPresetPropKey = target.DeviceRepo.GetKey("VoicingEqAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
				// The key is added after assignment so that InterestedKeys holds the resolved key.
				voicingEQFeature.InterestedKeys.Add(voicingEQFeature.VoicingEQPresetPropKey);
				return voicingEQFeature;
			}
			return null;
		}
	}

	#endregion
}
