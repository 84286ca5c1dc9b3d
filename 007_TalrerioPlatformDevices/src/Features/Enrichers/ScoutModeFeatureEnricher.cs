/*
 * Builds the scout-mode feature for an APO endpoint. It takes the master switch, graphic equalizer
 * and EAX environment features from the enricher pool and links them to the scout feature. Their
 * enable keys and the 3D feature key become keys the scout feature watches, so a change to any of
 * them reaches it.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Scout mode, which turns off (and later restores) the master switch, equalizer, reverb and
    /// 3D mode.
    /// </summary>
    public class ScoutModeFeatureEnricher : AbstractFeatureEnricher
    {
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var feature = new ApoScoutFeature(target.DeviceEndpoint, target.DeviceRepo, "ScoutFeatureId",
                target.DeviceRepo.GetKey("ScoutFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false)
            {
                MasterOnOff = FeatureEnricherPool.Instance.Enrich(target, "MasterOnOffFeatureId") as BasicToggleableFeature,
                GraphicEqualizer = FeatureEnricherPool.Instance.Enrich(target, "GraphicEqFeatureId") as BasicToggleableFeature,
                EAXEnvironment = FeatureEnricherPool.Instance.Enrich(target, "EAXEnvironmentFeatureId") as BasicToggleableFeature
            };

            // A linked feature that the pool did not return as a BasicToggleableFeature is null
            // here and is skipped, so it adds no key.
            foreach (var conflicting in new[] { feature.MasterOnOff, feature.GraphicEqualizer, feature.EAXEnvironment })
            {
                if (conflicting != null)
                {
                    feature.InterestedKeys.Add(conflicting.EnableKey);
                }
            }
            feature.InterestedKeys.Add(target.DeviceRepo.GetKey("Reality3DFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));

            return feature;
        }
    }
}
