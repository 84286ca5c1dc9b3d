/*
 * Builds a plain BasicFeature for audio position, with no toggle key and no effect parameters; the
 * featureId argument is ignored.
 */
using Talrerio.Platform.Devices.Features.PropKeys;

namespace Talrerio.Platform.Devices.Features.Enrichers
{    
    public class AudioPositionFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            return new BasicFeature(target.DeviceEndpoint, target.DeviceRepo, "AudioPositionFeatureId");
        }
    }
}
