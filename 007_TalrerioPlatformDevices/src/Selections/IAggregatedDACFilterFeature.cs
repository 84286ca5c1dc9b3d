/*
 * Aggregated feature that lists DACFilter entries and gets or sets the selected filter through a
 * uint index.
 */
using System.Collections.Generic;

using Talrerio.Platform.Devices.Features;
using E = Talrerio.Platform.Devices.Selections;
namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedDACFilterFeature : IAggregatedFeature
    {
        List<Features.DACFilter> EnumDACFilter();
        uint  GetDACFilter();
        void  SetDACFilter(
                uint idx);
    }
}
