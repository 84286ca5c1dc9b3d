/*
 * Adds reading and writing of a Reality3DMode on top of the base feature contract.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedReality3DFeature : IAggregatedFeature
    {
        Reality3DMode GetMode();

        void SetMode(Reality3DMode mode);
    }
}
