using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.CoreAudio.Interfaces
{
    /// <summary>
    /// audioclient.h IAudioClient. Durations are in 100 ns units; formats are WAVEFORMATEX pointers.
    /// </summary>
    [ComImport, Guid("1CB9AD4C-DBFA-4C32-B178-C2F568A703B2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudioClient
    {
        [PreserveSig]
        int Initialize(AUDCLNT_SHAREMODE shareMode, uint streamFlags, ulong bufferDuration, ulong devicePeriod, IntPtr format,
            [MarshalAs(UnmanagedType.LPStruct)] Guid audioSessionId);

        [PreserveSig]
        int GetBufferSize(out uint size);

        [PreserveSig]
        int GetStreamLatency(out ulong latency);

        [PreserveSig]
        int GetCurrentPadding(out uint frameCount);

        [PreserveSig]
        int IsFormatSupported(AUDCLNT_SHAREMODE shareMode, IntPtr format, out IntPtr closestMatch);

        [PreserveSig]
        int GetMixFormat(out IntPtr format);

        [PreserveSig]
        int GetDevicePeriod(out ulong processInterval, out ulong minimumInterval);

        [PreserveSig]
        int Start();

        [PreserveSig]
        int Stop();

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int SetEventHandle(IntPtr handle);

        [PreserveSig]
        int GetService([MarshalAs(UnmanagedType.LPStruct)] Guid interfaceId, [MarshalAs(UnmanagedType.IUnknown)] out object instancePtr);
    }
}
