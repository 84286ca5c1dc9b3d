using System.Runtime.InteropServices;

namespace Talrerio.Platform.CoreAudio.Structures
{
    /// <summary>
    /// mmreg.h WAVEFORMATEX, packed on 2 bytes (18 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;

        public override string ToString()
        {
            return string.Format("tag {0}, {1} channels, {2} Hz, {3} bits", wFormatTag, nChannels, nSamplesPerSec, wBitsPerSample);
        }
    }
}
