/*
 * Builds the DTS Interactive feature for SoundCore repositories. A shared helper creates the
 * toggleable feature from a config, then three attribute keys are attached and registered as
 * watched keys. Other repositories get null.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class DTSInteractiveFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);

			// The toggle key is resolved with the endpoint's own endpoint type, unlike the
			// attribute keys below, which are always resolved as Apo. The empty parameter list
			// means the config asks for no effect parameters.
			var t = new SimpleToggleableFeatureEnrichConfig()
			{
				Target = target,
				FeatureId = "DTSInteractiveFeatureId",
				TogglePropKey = target.DeviceRepo.GetKey("DTSInteractiveFeatureId", target.DeviceEndpoint.DeviceEndpointType, DeviceRepositoryKeyType.Feature),
				EffectParamConfigs = new System.Collections.Generic.List<SimpleEffectParamConfig>()
			};

			IFeature enrichedFeature = null;

			if (target.DeviceRepo == soundCoreRepo)
			{
				// The cast recovers the SoundCore subtype so that its extra key properties can be
				// set.
				SoundCoreDTSInteractiveFeature soundCoreDTSInteractiveFeature = FeatureEnricherUtils.EnrichSimpleSupportedToggleableFeature<SoundCoreDTSInteractiveFeature>(t) as SoundCoreDTSInteractiveFeature;

				// Each key is set on its property before being added to InterestedKeys, so the
				// value added is the resolved key.
				soundCoreDTSInteractiveFeature.NeoPCEnablePropKey = target.DeviceRepo.GetKey("DTSInteractiveEnableAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
				soundCoreDTSInteractiveFeature.InterestedKeys.Add(soundCoreDTSInteractiveFeature.NeoPCEnablePropKey);

				soundCoreDTSInteractiveFeature.NeoPCModePropKey = target.DeviceRepo.GetKey("DTSInteractiveModeAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
				soundCoreDTSInteractiveFeature.InterestedKeys.Add(soundCoreDTSInteractiveFeature.NeoPCModePropKey);

				soundCoreDTSInteractiveFeature.NeoPCGainPropKey = target.DeviceRepo.GetKey("DTSInteractiveGainAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
				soundCoreDTSInteractiveFeature.InterestedKeys.Add(soundCoreDTSInteractiveFeature.NeoPCGainPropKey);

				enrichedFeature = soundCoreDTSInteractiveFeature;
			}

			return enrichedFeature;
		}
	}

	#endregion
}
