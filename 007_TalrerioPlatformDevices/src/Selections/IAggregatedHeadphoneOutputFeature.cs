/*
 * Adds headphone output selection: lists the available outputs and gets or sets the current one by
 * uint index.
 */
using Talrerio.Platform.Devices.Features;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedHeadphoneOutputFeature : IAggregatedFeature
    {
        List<HeadphoneOutput> EnumHeadphoneOutput();

        uint GetHeadphoneOutput();

        void SetHeadphoneOutput(uint idx);
    }
}
