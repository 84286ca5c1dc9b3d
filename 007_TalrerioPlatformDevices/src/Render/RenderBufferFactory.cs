/*
 * Turns a list of tone and silence segments into fixed-size byte buffers, each one device period
 * long, ready to hand to the audio client one at a time. A first pass works out how many buffers
 * each segment needs, rounding up; a second pass fills each buffer with interleaved frames,
 * writing a sine sample only into the channel slot that matches the segment's channel. Silent
 * segments and channels not selected stay zero. The elapsed build time is written to the console.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Talrerio.Platform.Devices.Render
{
    public class RenderBufferFactory
    {
        private const int SecToMilliSecMultiplier = 1000;

        private static RenderBufferFactory _instance = new RenderBufferFactory();

        private RenderBufferFactory() { }

        public static RenderBufferFactory Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Only the lengths of these arrays are used, as the byte width of one sample: 4 for float,
        /// 2 otherwise.
        /// </summary>
        private static readonly byte[] silenceFloat = BitConverter.GetBytes((float)0.0);
        private static readonly byte[] silenceShort = BitConverter.GetBytes((short)0.0);

        public RenderBufferContainer CreateBuffer(ref RenderDeviceFormat deviceFormat, RenderBufferConfigContainer bufferConfigContainer)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // Calculate buffer layout
            int durationBufferInInt = (int)(deviceFormat.SamplesPerDevicePeriod * (deviceFormat.FrameSize));
            int[] actualBufferCountInEachConfig = new int[bufferConfigContainer.Container.Count];
            int totalBufferCount = 0;
            for (int i = 0; i < actualBufferCountInEachConfig.Length; i++)
            {
                RenderBufferConfig config = bufferConfigContainer.Container[i];
                // Adding one buffer minus one byte before dividing rounds up: 1000 ms at 48000 Hz
                // with 8-byte frames needs 384000 bytes, and (384000 + 3839) / 3840 = 100 buffers;
                // any remainder pads the last buffer with zeros.
                var testToneSampleCountNeeded = (int)(deviceFormat.SamplesPerSec * ((config.DurationMilliSec * 1.0) / (SecToMilliSecMultiplier)) * (deviceFormat.FrameSize)) + (durationBufferInInt - 1);
                actualBufferCountInEachConfig[i] = testToneSampleCountNeeded / durationBufferInInt;
                totalBufferCount += actualBufferCountInEachConfig[i];
            }
            List<RenderBuffer> container = new List<RenderBuffer>(totalBufferCount);

            var silenceLength = deviceFormat.RenderSampleType == RenderSampleType.SampleTypeFloat ? silenceFloat.Length : silenceShort.Length;

            // Render audio according buffer layout config
            double theta = 0.0;
            for (int configI = 0; configI < actualBufferCountInEachConfig.Length; configI++)
            {
                RenderBufferConfig config = bufferConfigContainer.Container[configI];
                // Phase step per frame in radians, 2πf divided by the sample rate; 440 Hz at 48000
                // Hz is about 0.0576.
                var freq = config.Frequency * Math.PI * 2 / deviceFormat.SamplesPerSec;
                // theta is never updated, so every segment starts at phase 0, while baseTheta
                // carries on across the buffers of one segment so the tone stays continuous there.
                double baseTheta = theta;
                for (int i = 0; i < actualBufferCountInEachConfig[configI]; i++)
                {
                    RenderBuffer item = new RenderBuffer(new byte[durationBufferInInt]);
                    // A negative channel or an empty channel list leaves the new array all zeros,
                    // which is silence for both float and 16-bit samples.
                    if (config.ChannelIndex >= 0 && deviceFormat.ChannelBitArray.Length > 0)
                    {
                        int j = 0;
                        for (; j < item.Buffer.Length;)
                        {
                            var value = Math.Sin(baseTheta);
                            // ChannelBitArray holds one speaker bit position per slot in frame
                            // order; j moves one sample width per slot, so unmatched slots keep
                            // their zeros.
                            for (int frameChannelIndex = 0; frameChannelIndex < deviceFormat.ChannelBitArray.Length; frameChannelIndex++)
                            {
                                if (deviceFormat.ChannelBitArray[frameChannelIndex] == config.ChannelIndex)
                                {
                                    var buf = RenderBufferFactory.ConvertDoubleToBytes(value, deviceFormat.RenderSampleType);
                                    Array.Copy(buf, 0, item.Buffer, j, buf.Length);
                                }
                                j += silenceLength;
                            }
                            baseTheta += freq;
                        }
                    }
                    container.Add(item);
                }
            }

            RenderBufferContainer renderBufferContainer = new RenderBufferContainer();
            renderBufferContainer.Container = container;

            stopWatch.Stop();
            Console.WriteLine("render buffer creation took {0} milliseconds", stopWatch.ElapsedMilliseconds);

            return renderBufferContainer;
        }

        /// <summary>
        /// Float output keeps the sine value as a 4-byte float; any other type scales by 32767 into
        /// a 2-byte short, which the range -1 to 1 never overflows.
        /// </summary>
        private static byte[] ConvertDoubleToBytes(double value, RenderSampleType sampleType)
        {
            if (sampleType == RenderSampleType.SampleTypeFloat)
            {
                float fvalue = (float)value;
                return BitConverter.GetBytes(fvalue);
            }
            else
            {
                short svalue = (short)(value * short.MaxValue);
                return BitConverter.GetBytes(svalue);
            }
        }
    }
}
