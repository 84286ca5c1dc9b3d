/*
 * Builds the Reality3D feature as a composite. It first asks FeatureEnricherPool for the master
 * on/off, graphic EQ and EAX environment features and stores them on the new feature. It then
 * registers their enable keys, plus the scout and mode keys, in InterestedKeys. Sub-features that
 * cannot be enriched stay null and are left out of the interest list.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of the Reality3D feature.
    /// </summary>
    public class Reality3DFeatureEnricher : AbstractFeatureEnricher
    {        
        /// <summary>
        /// Builds the Reality3D feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // The as-casts give null when the pool returns null or a feature that is not a
            // BasicToggleableFeature. The checks below depend on that.
            BasicToggleableFeature masterOnOff = FeatureEnricherPool.Instance.Enrich(target, "MasterOnOffFeatureId") as BasicToggleableFeature;
            BasicToggleableFeature graphicEq = FeatureEnricherPool.Instance.Enrich(target, "GraphicEqFeatureId") as BasicToggleableFeature;
            BasicToggleableFeature eaxEnv = FeatureEnricherPool.Instance.Enrich(target, "EAXEnvironmentFeatureId") as BasicToggleableFeature;

            Reality3DFeature feature = new Reality3DFeature(target.DeviceEndpoint, target.DeviceRepo, "Reality3DFeatureId", target.DeviceRepo.GetKey("Reality3DFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false)
            {
                MasterOnOff = masterOnOff,
                GraphicEqualizer = graphicEq,
                EAXEnvironment = eaxEnv
            };

            // Null sub-features are skipped here, but they are still assigned above, so
            // Reality3DFeature may see null in those properties.
            if (masterOnOff != null)
            {
                feature.InterestedKeys.Add(masterOnOff.EnableKey);
            }

            if (graphicEq != null)
            {
                feature.InterestedKeys.Add(graphicEq.EnableKey);
            }

            if (eaxEnv != null)
            {
                feature.InterestedKeys.Add(eaxEnv.EnableKey);
            }
                
            // Only the scout key is watched; no scout feature is enriched or stored.
            feature.InterestedKeys.Add(target.DeviceRepo.GetKey("ScoutFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
            feature.ModePropKey = target.DeviceRepo.GetKey("Reality3DModeAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
            feature.InterestedKeys.Add(target.DeviceRepo.GetKey("Reality3DModeAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));

                    
            return feature;
                        
        }        
    }
}
