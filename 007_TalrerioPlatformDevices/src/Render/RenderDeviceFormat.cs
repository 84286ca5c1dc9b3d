/*
 * Gathers the format details that buffer building needs. Renderer sets ChannelBitArray, MixFormat,
 * FrameSize and SamplesPerDevicePeriod, then calls CalculateMixFormatType, which copies channel
 * count, rate and bit depth out of MixFormat and picks the sample type from the format tag. For
 * the extensible tag it reinterprets the mix format through a pinned copy to read the subformat.
 */
using Talrerio.Platform.CoreAudio.Constants;
using Talrerio.Platform.CoreAudio.Structures;
using System;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.Render
{
    public struct RenderDeviceFormat
    {
        public RenderSampleType RenderSampleType;
        public Int32 ChannelCount;
        public uint SamplesPerSec;
        public uint BytesPerSample;
        public uint FrameSize;
        public uint SamplesPerDevicePeriod;
        public WAVEFORMATEX MixFormat;
        public uint[] ChannelBitArray;

        public void CalculateMixFormatType()
        {
            ChannelCount = MixFormat.nChannels;
            SamplesPerSec = MixFormat.nSamplesPerSec;
            // Receives wBitsPerSample, so this holds a bit count such as 16 or 32.
            BytesPerSample = MixFormat.wBitsPerSample;

            // PCM at any depth other than 16 bits, or an unrecognised extensible subformat, leaves
            // RenderSampleType as it was.
            if (MixFormat.wFormatTag == WaveFormat.WAVE_FORMAT_PCM)
            {
                if (MixFormat.wBitsPerSample == 16)
                {
                    RenderSampleType = RenderSampleType.SampleType16BitPCM;
                }
            }
            else if (MixFormat.wFormatTag == WaveFormat.WAVE_FORMAT_IEEE_FLOAT)
            {
                RenderSampleType = RenderSampleType.SampleTypeFloat;
            }
            else if (MixFormat.wFormatTag == WaveFormat.WAVE_FORMAT_EXTENSIBLE)
            {
                // Boxing gives CopyStruct a heap object it can pin and read from.
                object formatEx = MixFormat;
                WAVEFORMATEXTENSIBLE waveFormatExtensible = CopyStruct<WAVEFORMATEXTENSIBLE>(ref formatEx);
                if (waveFormatExtensible.SubFormat == KSDATAFORMAT_SUBTYPE_XXX.KSDATAFORMAT_SUBTYPE_IEEE_FLOAT)
                {
                    RenderSampleType = RenderSampleType.SampleTypeFloat;
                }
                else if (waveFormatExtensible.SubFormat == KSDATAFORMAT_SUBTYPE_XXX.KSDATAFORMAT_SUBTYPE_PCM)
                {
                    RenderSampleType = RenderSampleType.SampleType16BitPCM;
                }
            }
            else
            {
                Console.WriteLine("Not able to determine the mix format type!");
            }

            Console.WriteLine("sample type is determined to be {0}", RenderSampleType);
        }

        public override string ToString()
        {
            return String.Format("Frame size is {0}, buffer size per period is {1}, mix format is {2}",
                                 this.FrameSize,
                                 this.SamplesPerDevicePeriod,
                                 this.MixFormat);
        }

        /// <summary>
        /// Pins the boxed value so its address stays fixed, marshals a T from that address, then
        /// frees the pin.
        /// </summary>
        private static T CopyStruct<T>(ref object boxed)
        {
            GCHandle pin = GCHandle.Alloc(boxed, GCHandleType.Pinned);
            T copy = (T)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(T));
            pin.Free();
            return copy;
        }
    }
}
