/*
 * Assembles the firmware feature as an asynchronous by-value feature on the target's repository.
 * It carries five parameters: a bool factory reset, a byte[] update parameter, a byte update
 * start, and string version and serial values. Every key is resolved as an Apo feature key. With
 * no target repository the method returns null.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class FirmwareFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IFeature enrichedFeature = null;

			// Without a repository there is nothing to resolve keys against, so no feature is
			// built.
			if (target.DeviceRepo != null)
			{
				#region init features

				BasicByValueFeatureAsync firmwareFeatureAsync = new BasicByValueFeatureAsync(target.DeviceEndpoint, target.DeviceRepo, "FirmwareFeatureId");

				#region init params

				// By-value parameters take only a key, with no range configuration, unlike the
				// uint parameters built by the other enrichers.
				firmwareFeatureAsync.AddEffectParameter(new ByValueEffectParameterAsync<bool>(target.DeviceEndpoint, target.DeviceRepo, "FirmwareFactoryResetParameterId",
					target.DeviceRepo.GetKey("FirmwareFactoryResetParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				firmwareFeatureAsync.AddEffectParameter(new ByValueEffectParameterAsync<byte[]>(target.DeviceEndpoint, target.DeviceRepo, "FirmwareUpdateParameterId",
					target.DeviceRepo.GetKey("FirmwareUpdateParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				firmwareFeatureAsync.AddEffectParameter(new ByValueEffectParameterAsync<byte>(target.DeviceEndpoint, target.DeviceRepo, "FirmwareUpdateStartParameterId",
					target.DeviceRepo.GetKey("FirmwareUpdateStartParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				firmwareFeatureAsync.AddEffectParameter(new ByValueEffectParameterAsync<String>(target.DeviceEndpoint, target.DeviceRepo, "FirmwareVersionParameterId",
					target.DeviceRepo.GetKey("FirmwareVersionParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				firmwareFeatureAsync.AddEffectParameter(new ByValueEffectParameterAsync<String>(target.DeviceEndpoint, target.DeviceRepo, "FirmwareSerialParameterId",
					target.DeviceRepo.GetKey("FirmwareSerialParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				#endregion

				#endregion
				// featureId is not read; the returned feature always uses the fixed id.
				enrichedFeature = firmwareFeatureAsync;
			}

			return enrichedFeature;
		}
	}

	#endregion
}
