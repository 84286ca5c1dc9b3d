#region Using Directives

using Talrerio.Platform.Devices.Features.PropKeys;

#endregion

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of multiplex input feature.
    /// </summary>
    public class MultiplexInputFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the multiplex input feature when a SoundCore repo is available.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // The SoundCore repo is looked up on the endpoint rather than taken from
            // target.DeviceRepo, so a target built on another repo still gets this feature when
            // the endpoint also exposes SoundCore.
            IDeviceRepository repo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            if (repo != null)
            {
                SoundCoreMultiplexInputFeature feature = 
                    new SoundCoreMultiplexInputFeature(target.DeviceEndpoint, repo, "MultiplexInputFeatureId");
                feature.MultiplexInputPropKey = target.DeviceRepo.GetKey("MultiplexInputAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
                feature.InterestedKeys.Add(feature.MultiplexInputPropKey);
                // Runs only after the prop key is set, since the enumeration reads through that
                // key.
                feature.EnumMultiplexInput();
                return feature;
            }

            // Without a SoundCore repo this enricher yields no feature at all.
            return null;            
        }        
    }
}
