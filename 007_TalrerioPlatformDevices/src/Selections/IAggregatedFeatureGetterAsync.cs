/*
 * Returns an async feature handle; when dataFlow is omitted, the enum's zero value is passed.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedFeatureGetterAsync
    {
        IAggregatedFeatureAsync GetAggregatedFeatureAsync(Device device, string featureId, EDataFlow dataFlow = default(EDataFlow));
    }
}
