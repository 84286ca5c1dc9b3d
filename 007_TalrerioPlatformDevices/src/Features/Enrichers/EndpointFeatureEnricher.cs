using System;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.Apo;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PropStore;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builds a feature the endpoint serves itself rather than one of its stores, so no store is
    /// asked for support: the builder returns null where the endpoint has no such feature. The
    /// decision is recorded on the endpoint, as AbstractFeatureEnricher does.
    /// </summary>
    public class EndpointFeatureEnricher : IFeatureEnricher
    {
        private readonly Func<FeatureEnrichTarget, IFeature> build;

        public EndpointFeatureEnricher(Func<FeatureEnrichTarget, IFeature> build)
        {
            this.build = build;
        }

        public IFeature Enrich(FeatureEnrichTarget target, string featureId)
        {
            if (target.DeviceEndpoint.IsFeatureSupported(featureId) == FeatureSupportState.Undetermined)
            {
                var feature = build(target);
                if (feature != null)
                {
                    target.DeviceEndpoint.AddFeature(feature);
                }
                else
                {
                    target.DeviceEndpoint.SetFeatureSupported(featureId, FeatureSupportState.NotSupported);
                }
            }
            return target.DeviceEndpoint.GetFeature(featureId);
        }

        /// <summary>
        /// A render endpoint's format: its one parameter reports each change of the endpoint's
        /// format property; the format itself is read from the endpoint.
        /// </summary>
        public static IFeature BuildAudioFormatFeature(FeatureEnrichTarget target)
        {
            if (target.DeviceEndpoint.DataFlow != EDataFlow.eRender)
            {
                return null;
            }
            var feature = new BasicByValueFeatureAsync(target.DeviceEndpoint, target.DeviceRepo, "AudioFormatFeatureId");
            feature.AddEffectParameter(new ByValueEffectParameter<AudioFormat>(target.DeviceEndpoint, target.DeviceRepo,
                "AudioFormatParameterId", new PropStoreDeviceRepositoryKey(PropStoreHelper.DeviceFormatPropKey)));
            return feature;
        }
    }
}
