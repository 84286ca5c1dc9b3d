/*
 * Builds ordered lists of tone and silence segments for playback, through one shared instance.
 * Segments are one second long and use 440 Hz, except that the bitmask overload gives channel
 * index 3 an 80 Hz tone. The bitmask overload walks the mask from bit 0 upward and emits silence
 * then tone for each set bit, optionally preceded once by a warm-up tone. The channel-count
 * overload emits a warm-up tone on the last channel, then silence and tone for every channel from
 * 0 up.
 */
namespace Talrerio.Platform.Devices.Render
{
    public class RenderBufferConfigFactory
    {
        private const int SoundDuration = 1000; // 1 seconds
        private const int SilenceDuration = 1000; // 1 seconds

        private const int SineToneFrequency = 440; // Hz
        private const int SubWooferSineToneFrequency = 80; // Hz

        private static RenderBufferConfigFactory _instance = new RenderBufferConfigFactory();

        private RenderBufferConfigFactory() { }

        public static RenderBufferConfigFactory Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The literal 1 is an int, so overload resolution picks the numChannels overload, giving
        /// three segments: tone on channel 0, silence, tone on channel 0.
        /// </summary>
        public RenderBufferConfigContainer CreateDefaultSineToneConfig()
        {
            return this.CreateDefaultCalibrationConfig(1);
        }

        public RenderBufferConfigContainer CreateDefaultCalibrationConfig(uint channelMask)
        {
            return this.CreateDefaultCalibrationConfig(channelMask, true);
        }

        /// <summary>
        /// Example: mask 10 (binary 1010) with warm-up gives five segments: warm-up on channel 1,
        /// silence, 440 Hz on channel 1, silence, 80 Hz on channel 3; a mask of 0 gives an empty
        /// container.
        /// </summary>
        public RenderBufferConfigContainer CreateDefaultCalibrationConfig(uint channelMask, bool hasWarmup)
        {
            RenderBufferConfigContainer renderBufferConfigContainer = new RenderBufferConfigContainer();
            
            int[] channelBitArray = new int[32];
            int index = 0;
            bool warmUpDone = false;
            // Each pass tests the lowest bit and then shifts it out, so index always equals the
            // bit position being tested.
            while (channelMask > 0)
            {
                int isChannelEnabled = (int)(channelMask % 2);
                if (isChannelEnabled == 1)
                {
                    channelBitArray[index] = 1;

                    // The warm-up tone is added only before the first enabled channel and plays on
                    // that channel.
                    if (!warmUpDone && hasWarmup)
                    {
                        warmUpDone = true;
                        // add 1s of warm up
                        renderBufferConfigContainer.Container.Add(new RenderBufferConfig(index, SineToneFrequency, SoundDuration));
                    }

                    // add 1s of silence
                    renderBufferConfigContainer.Container.Add(new RenderBufferConfig(-1, SineToneFrequency, SilenceDuration));
                    // Silence segments still carry 440 Hz, but the frequency is never used because
                    // the channel index is negative.
                    renderBufferConfigContainer.Container.Add(new RenderBufferConfig(index, index == 3 ? SubWooferSineToneFrequency : SineToneFrequency, SoundDuration));
                }
                ++index;
                channelMask >>= 1;
            }
            return renderBufferConfigContainer;
        }

        public RenderBufferConfigContainer CreateDefaultStereoCalibrationConfig()
        {
            // The literal 2 is an int, so this yields five segments: tone on channel 1, then
            // silence and tone for channel 0, then for channel 1.
            return this.CreateDefaultCalibrationConfig(2);
        }

        public RenderBufferConfigContainer CreateDefaultCalibrationConfig(int numChannels)
        {
            RenderBufferConfigContainer renderBufferConfigContainer = new RenderBufferConfigContainer();
            // With numChannels 0 this still adds one segment on channel -1, which renders as
            // silence, and the loop adds nothing.
            renderBufferConfigContainer.Container.Add(new RenderBufferConfig(numChannels - 1, SineToneFrequency, SoundDuration));
            for (int i = 0; i < numChannels; ++i)
            {
                renderBufferConfigContainer.Container.Add(new RenderBufferConfig(-1, SineToneFrequency, SilenceDuration));
                renderBufferConfigContainer.Container.Add(new RenderBufferConfig(i, SineToneFrequency, SoundDuration));
            }
            return renderBufferConfigContainer;
        }
    }
}
