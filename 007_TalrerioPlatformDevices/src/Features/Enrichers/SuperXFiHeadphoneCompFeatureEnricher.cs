/*
 * Builds the SuperXFi headphone compensation feature as an asynchronous by-value feature on the
 * target's repository. It has a byte[] compensation parameter and a KeyValuePair<string, string>
 * active headphone info parameter, and returns null when the target has no repository.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	public class SuperXFiHeadphoneCompFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			if (target.DeviceRepo != null)
			{
				#region init features

				BasicByValueFeatureAsync sxfiHPCompFeature = new BasicByValueFeatureAsync(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiHPCompFeatureId");

				#region init params

				sxfiHPCompFeature.AddEffectParameter(new ByValueEffectParameterAsync<byte[]>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiHeadphoneCompensationParameterId",
					target.DeviceRepo.GetKey("SuperXFiHeadphoneCompensationParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));

				// Both parameter keys are resolved as Apo feature keys from the target's
				// repository, the same repository the feature itself is built on.
				sxfiHPCompFeature.AddEffectParameter(new ByValueEffectParameterAsync<KeyValuePair<string, string>>(target.DeviceEndpoint, target.DeviceRepo, "SuperXFiActiveHpInfoParameterId",
					target.DeviceRepo.GetKey("SuperXFiActiveHpInfoParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature)));
				#endregion

				#endregion
				return sxfiHPCompFeature;
			}
			return null;
		}
	}

	#endregion
}
