/*
 * Resolves one feature on an endpoint and caches the outcome. A cached Supported state returns the
 * feature already on the endpoint, and a cached NotSupported state returns null. Any other state
 * scans the endpoint's stores, passes the first one that claims support to the subclass's
 * EnrichUndetermined, and records the result on the endpoint. Because that result is cached, later
 * calls for the same id take the early exits instead of building the feature again.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public abstract class AbstractFeatureEnricher : IFeatureEnricher
    {
        /// <summary>
        /// Protected so subclasses can reuse the shared effect parameter ids without referring to
        /// EffectParameterIds themselves.
        /// </summary>
        protected readonly string cmssSurroundEffectParameterId = EffectParameterIds.CmssSurroundEffectParameterId;
        protected readonly string dialogAdvantageEffectParameterId = EffectParameterIds.DialogAdvantageEffectParameterId;

        public abstract IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId);

        public IFeature Enrich(FeatureEnrichTarget target, string featureId)
        {
            // IsFeatureSupported is asked twice. Any state other than Supported or NotSupported
            // falls through both checks to the store scan.
            if (target.DeviceEndpoint.IsFeatureSupported(featureId) == FeatureSupportState.Supported)
            {
                return target.DeviceEndpoint.GetFeature(featureId);
            }
            if (target.DeviceEndpoint.IsFeatureSupported(featureId) == FeatureSupportState.NotSupported)
            {
                return null;
            }
            var repos = target.DeviceEndpoint.GetDeviceRepositories();
            IDeviceRepository repo = null;
            // The first store, in the endpoint's order, that claims support wins. Every store is an
            // IFeatureChecker through IDeviceRepository.
            foreach(var r in repos)
            {
                if (r.IsSupported(featureId, target.DeviceEndpoint))
                {
                    repo = r;
                    break;
                }
            }
            // No store claimed the id, so NotSupported is cached and later calls return null
            // without scanning again.
            if (repo == null)
            {
                target.DeviceEndpoint.SetFeatureSupported(featureId, FeatureSupportState.NotSupported);
                return null;
            }
            // A fresh target carries the chosen store. Subclasses read DeviceRepo from it, not
            // from the caller's target, so whatever repo the caller set is ignored.
            FeatureEnrichTarget actualTarget = new FeatureEnrichTarget(target.DeviceEndpoint, repo);
            var feature = EnrichUndetermined(actualTarget, featureId);

            // A null from the subclass is cached as NotSupported in the same way as a failed scan.
            if (feature != null)
            {
                target.DeviceEndpoint.AddFeature(feature);
            } else
            {
                target.DeviceEndpoint.SetFeatureSupported(featureId, FeatureSupportState.NotSupported);
            }

            return feature;
        }
    }
}
