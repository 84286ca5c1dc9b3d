/*
 * Stands in for an audio client without touching any audio device. Every call returns 0, the COM
 * success code, and out parameters get fixed values: a 1024-frame buffer, zero latency, padding
 * and periods, and zero format pointers.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Interfaces;
using System;

namespace Talrerio.Platform.Devices.Models.Demo
{
    class DemoAudioClient : IAudioClient
    {
        private const int Success = 0;

        public int Initialize(AUDCLNT_SHAREMODE shareMode, uint streamFlags, ulong bufferDuration, ulong devicePeriod, IntPtr format, Guid audioSessionId)
        {
            return Success;
        }

        public int GetBufferSize(out uint size)
        {
            size = 1024;
            return Success;
        }

        public int GetStreamLatency(out ulong latency)
        {
            latency = 0;
            return Success;
        }

        public int GetCurrentPadding(out uint frameCount)
        {
            frameCount = 0;
            return Success;
        }

        public int IsFormatSupported(AUDCLNT_SHAREMODE shareMode, IntPtr format, out IntPtr closestMatch)
        {
            // A zero closest-match pointer together with success reads as the requested format
            // being supported as given.
            closestMatch = IntPtr.Zero;
            return Success;
        }

        public int GetMixFormat(out IntPtr format)
        {
            format = IntPtr.Zero;
            return Success;
        }

        public int GetDevicePeriod(out ulong processInterval, out ulong minimumInterval)
        {
            processInterval = 0;
            minimumInterval = 0;
            return Success;
        }

        public int Start()
        {
            return Success;
        }

        public int Stop()
        {
            return Success;
        }

        public int Reset()
        {
            return Success;
        }

        public int SetEventHandle(IntPtr handle)
        {
            return Success;
        }

        public int GetService(Guid interfaceId, out object instancePtr)
        {
            // Any interface id yields a plain new object, which implements none of the service
            // interfaces.
            instancePtr = new object();
            return Success;
        }
    }
}
