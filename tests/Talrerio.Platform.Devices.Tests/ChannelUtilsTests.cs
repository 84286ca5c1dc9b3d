/*
 * Checks ChannelUtils' mapping between channel-mask bits and compact speaker indexes in both
 * directions, and how unmapped indexes are refused.
 */
using System;
using Talrerio.Platform.Devices.Utils;
using Xunit;

namespace Talrerio.Platform.Devices.Tests
{
    /// <summary>
    /// Windows channel-mask bits against the speaker pages' compact indexes (side speakers are bits
    /// 9 and 10, drawn as 6 and 7).
    /// </summary>
    public class ChannelUtilsTests
    {
        [Fact]
        public void SevenPointOneMask_GivesAllEightSpeakers_AndSideBitsMapBothWays()
        {
            // 0x63F sets bits 0 to 5, 9 and 10, and bits 9 and 10 come out as 6 and 7.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(0x63Fu));
            // 0x14B sets bits 0, 1, 3, 6 and 8, and bits 6 and 8 give no index.
            Assert.Equal(new[] { 0, 1, 3 }, ChannelUtils.ConvertMsChannelMaskToTalrerioChannels(0x10Bu | 0x40u));
            Assert.Equal(6, ChannelUtils.ConvertChannelIndexMsToTalrerio(9));
            Assert.Equal(10, ChannelUtils.ConvertChannelIndexTalrerioToMs(7));
        }

        [Fact]
        public void UnknownIndexes_AreRefused()
        {
            // Bit 6 has no compact index and is reported as -1, while an index past 7 throws.
            Assert.Equal(-1, ChannelUtils.ConvertChannelIndexMsToTalrerio(6));
            Assert.Throws<ArgumentOutOfRangeException>(() => ChannelUtils.ConvertChannelIndexTalrerioToMs(8));
        }
    }
}
