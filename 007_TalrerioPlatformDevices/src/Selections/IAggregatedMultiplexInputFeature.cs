/*
 * Adds multiplex input selection: lists etMultiplexInputs values and gets or sets the current one
 * by int index rather than uint.
 */
using Talrerio.Platform.Devices.Features;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedMultiplexInputFeature : IAggregatedFeature
    {
        List<etMultiplexInputs> EnumMultiplexInput();

        int GetMultiplexInput();

        void SetMultiplexInput(int idx);
    }
}
