/*
 * Returns a CDCGameVoiceFeature built on the endpoint's CDC repository, or null when there is
 * none; unlike the other enrichers shown, it passes the caller's featureId through.
 */
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class GameVoiceFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            if (cdcRepo != null)
            {
                return new CDCGameVoiceFeature(target.DeviceEndpoint, cdcRepo, featureId);
            }
            return null;
        }
    }
}
