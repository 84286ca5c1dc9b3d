using System;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.CoreAudio.Structures
{
    /// <summary>
    /// mmreg.h WAVEFORMATEXTENSIBLE: a WAVEFORMATEX with cbSize 22 and the fields below (40 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEXTENSIBLE
    {
        public WAVEFORMATEX Format;
        public SamplesUnion Samples;
        public uint dwChannelMask;
        public Guid SubFormat;

        [StructLayout(LayoutKind.Explicit)]
        public struct SamplesUnion
        {
            [FieldOffset(0)] public ushort wValidBitsPerSample;
        }
    }
}
