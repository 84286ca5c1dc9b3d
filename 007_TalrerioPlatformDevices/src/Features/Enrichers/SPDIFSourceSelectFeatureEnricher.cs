using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using System.Linq;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
	#region Classes

	/// <summary>
	/// Needs a sound core repository and skips products whose code name maps to exactly two
	/// hardware entries.
	/// </summary>
	public class SPDIFSourceSelectFeatureEnricher : AbstractFeatureEnricher
	{
		public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
		{
			IDeviceRepository soundCoreRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);

			if (soundCoreRepo != null)
			{
				var productName = target.DeviceEndpoint.ProductCodeName; ;
				var hwInfos = SupportedModels.HWInfoToProductCodeName.Where(kvp =>
				{
					return kvp.Value == productName;
				});

				// Exactly two matching hardware entries means the product lacks this feature; any
				// other count builds it.
				if (hwInfos != null && hwInfos.Count() == 2)
				{
					//Since, this feature is not supported on this product, we can safely return a null as reaching here means we are early bailing a feature for this product
					return null;
				}

				BasicToggleableFeature spdifSourceSelectFeature = new BasicToggleableFeature(target.DeviceEndpoint, target.DeviceRepo, "SPDIFSourceSelectFeatureId", target.DeviceRepo.GetKey("SPDIFSourceSelectFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);

				return spdifSourceSelectFeature;
			}
			return null;
		}
	}

	#endregion
}
