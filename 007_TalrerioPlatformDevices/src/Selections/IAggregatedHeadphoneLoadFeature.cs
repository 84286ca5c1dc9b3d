/*
 * Adds headphone load selection to the base feature: list the loads, get or set one by uint index,
 * and get or set a retain flag.
 */
using Talrerio.Platform.Devices.Features;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedHeadphoneLoadFeature : IAggregatedFeature
    {
        List<HeadphoneLoad> EnumHeadphoneLoad();

        uint GetHeadphoneLoad();

        void SetHeadphoneLoad(uint idx);

        bool GetHeadphoneLoadRetain();

        void SetHeadphoneLoadRetain(bool retain);
    }
}
