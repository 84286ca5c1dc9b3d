/*
 * Builds an IFeature for a given feature id from an enrich target.
 */
namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public interface IFeatureEnricher
    {
        IFeature Enrich(FeatureEnrichTarget target, string featureId);
    }
}
