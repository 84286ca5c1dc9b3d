/*
 * Describes one segment of a test sequence: which channel sounds, at what frequency in hertz, and
 * for how many milliseconds; the container keeps segments in playback order, starting empty.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Render
{
    public struct RenderBufferConfig
    {
        /// <summary>
        /// A negative index marks a silent segment, for which RenderBufferFactory writes no
        /// samples.
        /// </summary>
        public int ChannelIndex;
        public int Frequency;
        public int DurationMilliSec;

        public RenderBufferConfig(int channelIndex, int frequency, int durationMilliSec)
        {
            ChannelIndex = channelIndex;
            Frequency = frequency;
            DurationMilliSec = durationMilliSec;
        }
    }

    public class RenderBufferConfigContainer
    {
        public List<RenderBufferConfig> Container = new List<RenderBufferConfig>();
    }
}
