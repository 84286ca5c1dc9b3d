/*
 * Chooses a default channel mask by taking the supported mask ranked highest in
 * ChannelMaskToPriority. It falls back to 2-channel (0x3) for integrated mode, for a null or empty
 * list, or when any listed mask is missing from the ranking.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using System;
using static Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerConfigConstants;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
    public class ChannelMaskSelectionAlgo
    {
        public uint GetDefaultChannelMask(SpeakerMode speakerMode, List<uint> supportedChannelMasks)
        {
            if(speakerMode == SpeakerMode.SpeakerModeIntegrated ||
                supportedChannelMasks == null || 
                supportedChannelMasks.Count == 0)
            {
                return  SpeakerConfig2ChannelMask;
            }

            try
            {
                var defaultChannelMask = supportedChannelMasks[0];
                var highestPriority = ChannelMaskToPriority[defaultChannelMask];

                // The strict comparison keeps the earliest of equally ranked masks. Example: [0x3,
                // 0x3F, 0x107] ranks 0, 5 and 1, so the result is 0x3F. A list containing 2.1
                // (0xB) fails the dictionary lookup, and the whole call returns 0x3.
                for (int i = 1; i < supportedChannelMasks.Count; i++)
                {
                    var currentChannelMask = supportedChannelMasks[i];
                    var currentPriority = ChannelMaskToPriority[currentChannelMask];

                    if (highestPriority < currentPriority)
                    {
                        defaultChannelMask = currentChannelMask;
                        highestPriority = currentPriority;
                    }
                }

                return defaultChannelMask;
            }
            catch(Exception)
            {
                return SpeakerConfig2ChannelMask;
            }            
        }
    }
}
