using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Utils
{
    /// <summary>
    /// Converts between Windows channel-mask bit positions (FL 0, FR 1, FC 2, LFE 3, BL 4, BR 5,
    /// SL 9, SR 10) and the compact Talrerio speaker indexes 0 to 7 the speaker pages draw.
    /// </summary>
    public static class ChannelUtils
    {
        private static readonly int[] TalrerioToMs = { 0, 1, 2, 3, 4, 5, 9, 10 };

        public static int ConvertChannelIndexTalrerioToMs(int talrerioChannelIndex)
        {
            if (talrerioChannelIndex < 0 || talrerioChannelIndex >= TalrerioToMs.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(talrerioChannelIndex));
            }
            return TalrerioToMs[talrerioChannelIndex];
        }

        /// <summary>
        /// A bit position with no Talrerio speaker gives -1.
        /// </summary>
        public static int ConvertChannelIndexMsToTalrerio(int msChannelIndex)
        {
            return Array.IndexOf(TalrerioToMs, msChannelIndex);
        }

        /// <summary>
        /// Talrerio indexes of the mask's speakers in bit order; bits with no speaker are skipped.
        /// </summary>
        public static List<int> ConvertMsChannelMaskToTalrerioChannels(uint msChannelMask)
        {
            var channels = new List<int>();
            for (int i = 0; i < TalrerioToMs.Length; i++)
            {
                if ((msChannelMask & (1u << TalrerioToMs[i])) != 0)
                {
                    channels.Add(i);
                }
            }
            return channels;
        }
    }
}
