/*
 * Checks that the managed audio structures marshal to the native Windows sizes and offsets, and
 * that a PROPVARIANT read from native memory exposes a VT_BLOB's data pointer through
 * Data.AsFormatPtr.
 */
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Structures;
using Xunit;

namespace Talrerio.Platform.CoreAudio.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void StructuresMatchTheNativeLayouts()
        {
            // WAVEFORMATEX packs to 18 bytes. The extensible form adds a 2-byte union and a 4-byte
            // channel mask, which puts the 16-byte SubFormat GUID at offset 24 and the total at
            // 40.
            Assert.Equal(18, Marshal.SizeOf(typeof(WAVEFORMATEX)));
            Assert.Equal(40, Marshal.SizeOf(typeof(WAVEFORMATEXTENSIBLE)));
            Assert.Equal(24, (int)Marshal.OffsetOf(typeof(WAVEFORMATEXTENSIBLE), "SubFormat"));
            // That is 16 bytes in a 32-bit process and 24 in a 64-bit one.
            Assert.Equal(8 + 2 * IntPtr.Size, Marshal.SizeOf(typeof(PROPVARIANT)));
        }

        [Fact]
        public void BlobValueGivesItsDataPointer()
        {
            // A native VT_BLOB: cbSize at offset 8, pBlobData after it on pointer alignment.
            IntPtr native = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PROPVARIANT)));
            try
            {
                Marshal.WriteInt16(native, (short)VarEnum.VT_BLOB);
                Marshal.WriteInt32(native, 8, 18);
                Marshal.WriteIntPtr(native, 8 + IntPtr.Size, new IntPtr(0x1234));
                var pv = (PROPVARIANT)Marshal.PtrToStructure(native, typeof(PROPVARIANT));
                Assert.Equal(new IntPtr(0x1234), pv.Data.AsFormatPtr);
            }
            finally
            {
                // Freed in finally so a failed assertion does not leak the block.
                Marshal.FreeHGlobal(native);
            }
        }
    }
}
