using System;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.CoreAudio.Interfaces
{
    /// <summary>
    /// audioclient.h IAudioRenderClient.
    /// </summary>
    [ComImport, Guid("F294ACFC-3146-4483-A7BF-ADDCA7C260E2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudioRenderClient
    {
        [PreserveSig]
        int GetBuffer(uint numFramesRequested, out IntPtr dataBufferPointer);

        [PreserveSig]
        int ReleaseBuffer(uint numFramesWritten, uint bufferFlags);
    }
}
