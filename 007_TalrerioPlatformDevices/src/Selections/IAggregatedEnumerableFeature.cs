/*
 * Aggregated counterpart of IFeatureEnumerable, in which every call takes the feature id whose
 * list or uint index it reads or sets.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedEnumerableFeature : IAggregatedFeature
    {
        List<EnumerableData<T>> EnumerateList<T>(string featureId);
        uint GetIndex(string featureId);
        void SetIndex(string featureId, uint idx);
    }
}
