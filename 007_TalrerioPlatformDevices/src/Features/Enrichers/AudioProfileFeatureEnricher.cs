/*
 * Builds the audio-profile feature with one uint effect parameter, bound to the endpoint's HID
 * repository rather than to target.DeviceRepo; endpoints without an HID repository get no feature.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System.Windows;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class AudioProfileFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IFeature enrichedFeature = null;

			IDeviceRepository hidRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.HID);

			// A null result tells the caller this endpoint has no such feature; featureId is not
			// read.
			if (hidRepo != null)
			{
				BasicFeature audioProfileFeature = new BasicFeature(target.DeviceEndpoint, hidRepo, "AudioProfileFeatureId");

				var rangeConfig = new EffectParameterRangeConfig<uint>(0, 3, 1, 0xFF);
				// The same string serves as the feature id, the parameter id and the key name.
				audioProfileFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, hidRepo, typeof(uint), "AudioProfileFeatureId",
					hidRepo.GetKey("AudioProfileFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				enrichedFeature = audioProfileFeature;
			}

			return enrichedFeature;
		}
	}

	#endregion
}
