/*
 * Plays a segment sequence on the device with the given id through a shared-mode, event-driven
 * audio client. Start runs setup on the calling thread: it reads the mix format and speaker mask,
 * derives the period size, initializes and starts the client, then hands off to a background task.
 * That task builds all buffers, writes one buffer per sample-ready signal while it fits, and ends
 * when buffers run out or Stop signals shutdown; it then releases the COM objects and invokes the
 * callback. isRendering and the two events are shared by Start, the task and Stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.CoreAudio.Structures;
using Talrerio.Platform.CoreAudio.Classes;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using System.Runtime.InteropServices;
using Talrerio.Platform.Devices.PropStore;

namespace Talrerio.Platform.Devices.Render
{
    public class Renderer : IDisposable
    {
        /// <summary>
        /// One millisecond is 10,000 units of 100 ns, the unit the audio client uses for durations.
        /// </summary>
        private const int MilliToHundredNanoSecondMultiplier = 10000;
        private const int SecondToHundredNanoSecondMultiplier = 10000000;
        private bool isRendering = false;
        /// <summary>
        /// Passed to Initialize as 30 × 10,000 = 300,000 units of 100 ns.
        /// </summary>
        private const int AudioEngineLatencyMilliSecond = 30;

        /// <summary>
        /// Registered with the audio client, which signals it when it can take more data.
        /// </summary>
        private System.Threading.ManualResetEvent sampleReadyEventHandle = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Set by Stop and reset by Start, ending the worker's wait.
        /// </summary>
        private System.Threading.ManualResetEvent shutdownEventHandle = new System.Threading.ManualResetEvent(false);

        private IAudioClient GetAudioClient(IMMDevice device)
        {
            Guid audioClientIID = typeof(IAudioClient).GUID;
            object nativeAudioClient;
            device.Activate(audioClientIID, 0, IntPtr.Zero, out nativeAudioClient);
            return (IAudioClient)nativeAudioClient;
        }

        private IAudioRenderClient GetAudioRenderClient(IAudioClient audioClient)
        {
            Guid rciid = typeof(IAudioRenderClient).GUID;
            object acr;
            audioClient.GetService(rciid, out acr);
            return (IAudioRenderClient)acr;
        }

        /// <summary>
        /// Returns the positions of the set bits, lowest first: mask 0x3F gives 0 to 5, mask 0x603
        /// gives 0, 1, 9, 10, and 0 gives an empty array, for which no samples are written.
        /// </summary>
        public uint[] GetChannelBitArray(uint channelMask)
        {
            List<uint> channelsList = new List<uint>();
            uint bitPosition = 0;
            while (channelMask > 0)
            {
                if (channelMask % 2 == 1)
                {
                    channelsList.Add(bitPosition);
                }
                channelMask /= 2;
                ++bitPosition;
            }
            return channelsList.ToArray();
        }

        public void Start(string deviceId, RenderBufferConfigContainer configContainer, Action action)
        {
            IMMDeviceEnumerator deviceEnumerator = (IMMDeviceEnumerator)(object)new MMDeviceEnumerator();

            IMMDevice device;
            deviceEnumerator.GetDevice(deviceId, out device);

            IAudioClient audioClient = GetAudioClient(device);

            var pFormat = IntPtr.Zero;
            audioClient.GetMixFormat(out pFormat);
            WAVEFORMATEX mixFormat = (WAVEFORMATEX)Marshal.PtrToStructure(pFormat, typeof(WAVEFORMATEX));

            Console.WriteLine("Wave format is {0}", mixFormat);

            RenderDeviceFormat deviceFormat = new RenderDeviceFormat();

            IPropertyStore propStore;
            // The speaker mask is read from the device's property store opened read-only, and the
            // store is released at once.
            device.OpenPropertyStore((uint)Access.STGM_READ, out propStore);
            var channelMask = (uint)PropStoreHelper.GetPropertyValue(propStore, PropStoreHelper.ChannelMaskPropKey);
            Marshal.ReleaseComObject(propStore);

            // Device and enumerator are released here because only the audio client is used from
            // this point on.
            if (Marshal.IsComObject(device))
                Marshal.ReleaseComObject(device);
            device = null;

            if (Marshal.IsComObject(deviceEnumerator))
                Marshal.ReleaseComObject(deviceEnumerator);
            deviceEnumerator = null;

            uint[] channelBitArray = GetChannelBitArray(channelMask);
            deviceFormat.ChannelBitArray = channelBitArray;
            deviceFormat.MixFormat = mixFormat;

            UInt64 defaultSharedDevicePeriod;
            UInt64 minSharedDevicePeriod;
            audioClient.GetDevicePeriod(out defaultSharedDevicePeriod, out minSharedDevicePeriod);
            Console.WriteLine("default device period is {0} hundred nano seconds", defaultSharedDevicePeriod);

            // Frames per period: 48000 Hz × 100,000 units / 10,000,000 = 480.
            deviceFormat.SamplesPerDevicePeriod = (uint)((mixFormat.nSamplesPerSec * defaultSharedDevicePeriod) / SecondToHundredNanoSecondMultiplier);
            deviceFormat.FrameSize = mixFormat.nBlockAlign;

            // Must run after MixFormat is assigned, since it reads every field from it.
            deviceFormat.CalculateMixFormatType();

            // The returned code is only written to the console and the steps that follow run
            // whatever its value.
            int hr = audioClient.Initialize(
                AUDCLNT_SHAREMODE.AUDCLNT_SHAREMODE_SHARED,
                (uint)(AUDCLNT_STREAMFLAGS.AUDCLNT_STREAMFLAGS_EVENTCALLBACK |
                AUDCLNT_STREAMFLAGS.AUDCLNT_STREAMFLAGS_NOPERSIST),
                AudioEngineLatencyMilliSecond * MilliToHundredNanoSecondMultiplier,
                0,
                pFormat,
                Guid.Empty);

            Console.WriteLine("Com result for initializing audio client is {0}", hr);


            IAudioRenderClient renderClient = GetAudioRenderClient(audioClient);

            // The event handle is registered before Start so the client can signal from its first
            // period.
            audioClient.SetEventHandle(sampleReadyEventHandle.SafeWaitHandle.DangerousGetHandle());
            audioClient.Start();

            // Set before the worker starts, so a Stop that comes before the worker runs is kept.
            isRendering = true;
            // Clears any shutdown signal left by an earlier Stop so this run does not end at once.
            shutdownEventHandle.Reset();

            // The closure captures deviceFormat, configContainer, audioClient and renderClient;
            // the task owns their cleanup.
            Task.Run(() =>
            {
                RenderBufferContainer renderBufferContainer = RenderBufferFactory.Instance.CreateBuffer(ref deviceFormat, configContainer);

                Console.WriteLine("device format is {0}", deviceFormat);
                Console.WriteLine("buffer rendering count is {0}", renderBufferContainer.Container.Count);

                Int32 renderBufferContainerIndex = 0;
                WaitHandle[] waitHandles = new WaitHandle[2];

                Console.WriteLine("Start rendering");

                waitHandles[0] = sampleReadyEventHandle;
                waitHandles[1] = shutdownEventHandle;

                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                while (isRendering)
                {
                    // WaitAny returns the index of the signalled handle: 0 for sample ready, 1 for
                    // shutdown.
                    int waitResult = WaitHandle.WaitAny(waitHandles);

                    switch (waitResult)
                    {
                        case 0:
                            {
                                // Once every buffer has been written, the next sample-ready signal
                                // ends the loop.
                                if (renderBufferContainerIndex < renderBufferContainer.Container.Count)
                                {
                                    UInt32 totalBufferFrame = 0;
                                    audioClient.GetBufferSize(out totalBufferFrame);

                                    UInt32 padding = 0;
                                    audioClient.GetCurrentPadding(out padding);

                                    UInt32 framesAvailable = totalBufferFrame - padding;

                                    RenderBuffer renderBuffer = renderBufferContainer.Container[renderBufferContainerIndex];
                                    // Whole frames in this buffer, e.g. 3840 bytes / 8 = 480.
                                    uint frameCount = (uint)(((double)renderBuffer.Buffer.Length) / deviceFormat.FrameSize);

                                    // If the buffer does not fit strictly within the free space,
                                    // nothing is written and the same index is tried on the next
                                    // signal.
                                    if (frameCount < framesAvailable)
                                    {
                                        IntPtr pData = IntPtr.Zero;
                                        renderClient.GetBuffer(frameCount, out pData);
                                        if (pData != IntPtr.Zero)
                                        {
                                            Marshal.Copy(renderBuffer.Buffer, 0, pData, (Int32)(frameCount * deviceFormat.FrameSize));
                                            renderClient.ReleaseBuffer(frameCount, 0);
                                            // The index advances only after a successful write, so
                                            // a null data pointer retries the same buffer.
                                            renderBufferContainerIndex++;
                                        }
                                        else
                                        {
                                            Console.WriteLine("render client get buffer returns 0");
                                        }
                                    }
                                }
                                else
                                {
                                    isRendering = false;
                                    Console.WriteLine("end of renderBufferContainerIndex");
                                }
                            }
                            break;
                        case 1:
                            {
                                isRendering = false;
                                Console.WriteLine("Wait result is 1, shut down playing");
                            }
                            break;
                        default:
                            Console.WriteLine("Wait result is unknown");
                            break;
                    }
                }

                stopWatch.Stop();
                Console.WriteLine("playback took {0} milliseconds", stopWatch.ElapsedMilliseconds);

                // We need to clean up those variables, otherwise some com objects are not released
                configContainer = null;
                renderBufferContainer = null;


                if (Marshal.IsComObject(renderClient))
                    Marshal.ReleaseComObject(renderClient);

                if (Marshal.IsComObject(audioClient))
                    Marshal.ReleaseComObject(audioClient);

                renderClient = null;
                audioClient = null;

                GC.Collect();

                // Runs on the worker thread after every playback, whether it ended because buffers
                // ran out or because Stop was called.
                action.Invoke();

            });
        }

        /// <summary>
        /// Clears the flag and signals the shutdown event, which wakes WaitAny; cleanup and action
        /// still run.
        /// </summary>
        public void Stop()
        {
            isRendering = false;
            shutdownEventHandle.Set();
        }

        public void Dispose()
        {
        }
    }
}
