using System;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.CoreAudio.Externals
{
    /// <summary>
    /// propidl.h PROPVARIANT: the VARTYPE tag, three reserved words and the value union.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROPVARIANT
    {
        public ushort vt;
        public ushort wReserved1;
        public ushort wReserved2;
        public ushort wReserved3;
        public PROPVARIANTDATA Data;
    }

    /// <summary>
    /// The PROPVARIANT value union; each member reads the same bytes as another type.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PROPVARIANTDATA
    {
        [FieldOffset(0)] public short AsShort;
        [FieldOffset(0)] public ushort AsUShort;
        [FieldOffset(0)] public int AsInt;
        [FieldOffset(0)] public uint AsUInt32;
        [FieldOffset(0)] public long AsLong;
        [FieldOffset(0)] public ulong AsULong;
        [FieldOffset(0)] public float AsFloat;
        [FieldOffset(0)] public double AsDouble;
        [FieldOffset(0)] public IntPtr AsStringPtr;
        [FieldOffset(0)] public BLOB AsBlob;

        /// <summary>
        /// VT_BOOL is a VARIANT_BOOL: -1 for true, 0 for false.
        /// </summary>
        public bool AsBoolean
        {
            get { return AsShort != 0; }
            set { AsShort = (short)(value ? -1 : 0); }
        }

        /// <summary>
        /// The data pointer of a VT_BLOB value (for a format, the WAVEFORMATEX).
        /// </summary>
        public IntPtr AsFormatPtr
        {
            get { return AsBlob.pBlobData; }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BLOB
    {
        public uint cbSize;
        public IntPtr pBlobData;
    }
}
