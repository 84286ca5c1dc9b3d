/*
 * Creates the SuperXFi feature as an asynchronous toggleable by-value feature and attaches its
 * parameters. With both PropertyStore and CDC present it is the Apo-CDC variant; otherwise it is
 * the basic variant on target.DeviceRepo. If neither condition is met, the result is null. Both
 * variants then receive the same eleven by-value parameters, all bound to target.DeviceRepo and
 * keyed as Apo feature keys.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class SuperXFiFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository propStoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
			IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);

			// It is declared as the base type so that either variant can be held and given the
			// shared parameters below, which requires ApoCDCSxfiFeature to be assignable to it.
			BasicValueToggleableFeatureAsync sxfiFeature = null;

			// This check comes first, so an endpoint with both repositories gets the Apo-CDC
			// variant even when target.DeviceRepo is set.
			if (propStoreRepo != null && cdcRepo != null)
			{
				//init all-metadatastore feature
				sxfiFeature = new ApoCDCSxfiFeature(target.DeviceEndpoint, cdcRepo, propStoreRepo, "SuperXFiFeatureId", target.DeviceRepo.GetKey("SuperXFiFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
			}
			else if (target.DeviceRepo != null)
			{
				//init simple feature
				sxfiFeature = new BasicValueToggleableFeatureAsync(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiFeatureId", target.DeviceRepo.GetKey("SuperXFiFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
			}

			// Null here means neither branch ran, and the method returns null without adding
			// parameters.
			if (sxfiFeature != null)
			{
				#region Init parameters

				#region On/Off params
				// Each parameter's id string doubles as its key name, and the type argument is the
				// value type the parameter carries; four byte[] parameters start the group.
				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<byte[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiProductAuthIdParameterId",
					target.DeviceRepo.GetKey("SuperXFiProductAuthIdParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<byte[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiRoomResponseParameterId",
					target.DeviceRepo.GetKey("SuperXFiRoomResponseParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<byte[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiRRStoreOnlyParameterId",
					target.DeviceRepo.GetKey("SuperXFiRRStoreOnlyParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<byte[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiUserProfileParameterId",
					target.DeviceRepo.GetKey("SuperXFiUserProfileParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				// These two carry KeyValuePair<uint, byte> values rather than raw bytes.
				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<KeyValuePair<uint, byte>>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiSupportedChannelParameterId",
					target.DeviceRepo.GetKey("SuperXFiSupportedChannelParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<KeyValuePair<uint, byte>>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiHeadphoneCompensationFormatParameterId",
					target.DeviceRepo.GetKey("SuperXFiHeadphoneCompensationFormatParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				// A bool and a single byte close the on/off group.
				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<bool>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiMultiModeRRSupportParameterId",
					target.DeviceRepo.GetKey("SuperXFiMultiModeRRSupportParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<byte>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiRRMetadataVersionParameterId",
					target.DeviceRepo.GetKey("SuperXFiRRMetadataVersionParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));
				#endregion

				#region Channel mode params

				// The channel mode group holds two string[] parameters and one string parameter.
				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<string[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiEnabledMultiModeRRModeParameterId",
					target.DeviceRepo.GetKey("SuperXFiEnabledMultiModeRRModeParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<string[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiSupportedMultiModeRRModeChannelParameterId",
					target.DeviceRepo.GetKey("SuperXFiSupportedMultiModeRRModeChannelParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				// This id lacks the ParameterId suffix the others have, and the same string is
				// used for both the id and the key, so both must change together.
				sxfiFeature.AddEffectParameter(new ByValueEffectParameterAsync<string>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiActiveMultiModeRoomResponseModeChannel",
					target.DeviceRepo.GetKey("SuperXFiActiveMultiModeRoomResponseModeChannel", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));
				#endregion
				#endregion
			}

			// The result is either a feature with all eleven parameters or null.
			return sxfiFeature;
		}
	}

	#endregion
}
