/*
 * Builds the multiplex output feature on whichever of the SoundCore or CDC repositories the
 * endpoint has, preferring SoundCore. Both variants carry a uint MultiplexOutputParameterId, and
 * the CDC variant also carries a speaker configuration firmware parameter. Each variant binds to
 * its chosen repository rather than to target.DeviceRepo.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class MultiplexOutputFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
			IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);

			// An endpoint with both repositories takes this branch.
			if (soundCoreRepo != null)
			{
				BasicFeature multiplexFeature = new BasicFeature(target.DeviceEndpoint, soundCoreRepo, "MultiplexOutputFeatureId");

				// The SoundCore and CDC configurations for this parameter differ only in the
				// fourth argument, which is 2 here and 1 for CDC.
				var rangeConfig = new EffectParameterRangeConfig<uint>(1, 4, 1, 2);

				multiplexFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, soundCoreRepo, typeof(uint), "MultiplexOutputParameterId",
					soundCoreRepo.GetKey("MultiplexOutputParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				return multiplexFeature;
			}
			else if (cdcRepo != null)
			{
				BasicFeature multiplexFeature = new BasicFeature(target.DeviceEndpoint, cdcRepo, "MultiplexOutputFeatureId");

				var rangeConfig = new EffectParameterRangeConfig<uint>(1, 4, 1, 1);

				multiplexFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, cdcRepo, typeof(uint), "MultiplexOutputParameterId",
					cdcRepo.GetKey("MultiplexOutputParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				// This is a fresh configuration for the second CDC parameter; the one already
				// passed above is unaffected.
				rangeConfig = new EffectParameterRangeConfig<uint>(1, 8, 1, 2);

				multiplexFeature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, cdcRepo, typeof(uint), "SpeakerConfigFirmwareParameterId",
					cdcRepo.GetKey("SpeakerConfigFirmwareParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
					rangeConfig));

				return multiplexFeature;
			}

			// With no SoundCore or CDC repository, the result is null.
			return null;
		}
	}

	#endregion
}
