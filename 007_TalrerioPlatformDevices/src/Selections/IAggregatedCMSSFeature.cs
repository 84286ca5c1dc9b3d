/*
 * Aggregated feature with a get and set pair for the CMSSMode value from Features.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedCMSSFeature : IAggregatedFeature
    {
        Features.CMSSMode GetCMSSMode();
        void SetCMSSMode(Features.CMSSMode mode);
    }
}
