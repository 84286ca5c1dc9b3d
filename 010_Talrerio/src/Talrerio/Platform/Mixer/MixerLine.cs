/*
 * Controls the master and per-channel volume and mute of one audio endpoint, identified by
 * EndpointId, and hands out helper objects for its monitoring controls, microphone boost and AGC.
 * Levels are exposed on a 0 to 100 scale and divided or multiplied by 100 at the library boundary.
 * Subscribing to MixerChangedHandler registers a native volume callback once; OnChanged then
 * filters notifications by endpoint and republishes them scaled. Monitoring lines are opened as
 * one collection and cached until ReleaseMonitoringLines, while MicBoost and MicAGC instances are
 * shared per endpoint through MixerLinePool. Library errors are logged, not thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Talrerio.Platform.Mixer.Library;

namespace Talrerio.Platform.Mixer
{
    /// <summary>
    /// Abstracts the Mixer API specific to the audio devices.
    /// It relies on underlying APIs supported by the OS platform.
    /// </summary>
    public class MixerLine : IMixerLine
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ICTMalLgcyLibrary malLgcyLibrary;

        private Guid guidEventContext = Guid.NewGuid();

        private CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC pFnCTRegisterVolumeProc = null;
        /// <summary>
        /// Registration handle written by RegisterVolumeCallback and read back by
        /// UnregisterCallback.
        /// </summary>
        private IntPtr pHandleCallback;

        /// <summary>
        /// Native handle collection filled by OpenMonitoringControl and passed back by reference to
        /// CloseMonitoringControl.
        /// </summary>
        private CTMalLgcyLibrary.CTHANDLECOLLECTION collectionCTHandle;

        public string EndpointId
        {
            get;
            private set;
        }

        /// <summary>
        /// Set-only, replacing the library the constructor created; objects built earlier, such as
        /// cached monitor lines or a MicBoost, keep the instance they were given.
        /// </summary>
        public ICTMalLgcyLibrary MalLgcyLibrary
        {
            set
            {
                malLgcyLibrary = value;
            }
        }

        private event MixerChangedDelegate _MixerChangedHandler;
        public event MixerChangedDelegate MixerChangedHandler
        {
            // The purpose is to make sure the callback functions are invoked in the range invocation.
            // So, register the callback even there is no listener.
            add
            {
                // Registration happens on the first subscription only; pFnCTRegisterVolumeProc is
                // never cleared, so later subscribers, even after all earlier ones left, reuse the
                // existing registration.
                if ((_MixerChangedHandler == null) && (pFnCTRegisterVolumeProc == null))
                {
                    Logger.Debug("MixerLine RegisterCallback start.");
                    RegisterCallback();
                    Logger.Debug("MixerLine RegisterCallback done.");
                }

                _MixerChangedHandler += value;
            }
            remove
            {
                // Removing the last subscriber leaves the native callback registered; OnChanged
                // then finds no handler and invokes nothing.
                _MixerChangedHandler -= value;
                if (_MixerChangedHandler == null)
                {
                    Logger.Debug("MixerLine UnregisterCallback start.");
                    Logger.Debug("MixerLine UnregisterCallback done.");
                }
            }
        }

        public MixerLine(string endpointId)
        {
            // Null and empty ids are rejected here, so every library call below receives a
            // non-empty EndpointId.
            if (string.IsNullOrEmpty(endpointId))
            {
                throw new ArgumentException("EndpointId cannot be empty or null");
            }

            // Each instance creates its own library object unless MalLgcyLibrary is set
            // afterwards.
            malLgcyLibrary = new CTMalLgcyLibrary();

            this.EndpointId = endpointId;
        }

        public float GetLevel()
        {
            float level = 0f;
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetMasterVolume(this.EndpointId, true, ref level);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetMasterVolume returns error.", new MalLgcyLibraryErrorException(result));
            }
            
            // The library value is multiplied by 100, so 0.35 becomes 35; a failed read returns 0.
            return level * 100;
        }

        public void SetLevel(float level)
        {
            // Clamped to 0..100 and sent as a fraction: 150 becomes 100 and is sent as 1.0, while
            // -5 becomes 0 and is sent as 0.
            level = Math.Min(100f, level);
            level = Math.Max(0f, level);

            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetMasterVolume(this.EndpointId, true, level / 100, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetMasterVolume returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public bool GetMute()
        {
            bool mute = false;
            // Reports false, after logging, if the query fails.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetMute(this.EndpointId, ref mute);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetMute returns error.", new MalLgcyLibraryErrorException(result));
            }
            
            return mute;
        }

        public void SetMute(bool mute)
        {
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetMute(this.EndpointId, mute, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetMute returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public uint GetChannelCount()
        {
            int channelCount = 0;
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetChannelCount(this.EndpointId, ref channelCount);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetChannelCount returns error.", new MalLgcyLibraryErrorException(result));
            }

            // A failed query leaves 0, so callers see no channels.
            return (uint)channelCount;
        }

        public float GetChannelLevel(uint channel)
        {
            float level = 0f;
            // The channel index is passed to the library as given, and the result is scaled by 100
            // as in GetLevel.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetChannelVolume(this.EndpointId, true, channel, ref level);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetChannelVolume returns error.", new MalLgcyLibraryErrorException(result));
            }

            return level * 100;
        }

        public void SetChannelLevel(uint channel, float level)
        {
            // Same clamp and scaling as SetLevel, applied to one channel: 80 is sent as 0.8.
            level = Math.Min(100f, level);
            level = Math.Max(0f, level);

            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetChannelVolume(this.EndpointId, true, channel, level / 100, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetChannelVolume returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        private List<MonitorLine> monitorLines = null;
        /// <summary>
        /// The list is built once and cached until ReleaseMonitoringLines; later calls return the
        /// same list even if the first open failed and it is empty.
        /// </summary>
        public List<MonitorLine> GetMonitoringLines()
        {
            if (monitorLines != null)
            {
                return monitorLines;
            }
            monitorLines = new List<MonitorLine>();

            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.OpenMonitoringControl(this.EndpointId, 0, ref collectionCTHandle);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("OpenMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            else
            {
                // Copy the array of controls
                IntPtr[] handles = new IntPtr[collectionCTHandle.dwCount];
                // Copies dwCount native handles from pHandleArray into a managed array; each
                // becomes a MonitorLine sharing this line's endpoint id and library instance.
                Marshal.Copy(collectionCTHandle.pHandleArray, handles, 0, (int)collectionCTHandle.dwCount);

                for (int i = 0; i < (int)collectionCTHandle.dwCount; i++)
                {
                    monitorLines.Add(new MonitorLine(EndpointId, handles[i], malLgcyLibrary));
                }
            }
            return monitorLines;
        }

        public void ReleaseMonitoringLines()
        {
            // Closes the whole collection and drops the cache, so the next GetMonitoringLines
            // opens a new one.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.CloseMonitoringControl(ref collectionCTHandle);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("CloseMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            monitorLines = null;
        }

        private void RegisterCallback()
        {
            // Stored in the field both to mark the registration as done and to keep the delegate
            // alive while native code holds it.
            pFnCTRegisterVolumeProc = new CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC(OnChanged);
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.RegisterVolumeCallback(this.EndpointId, pFnCTRegisterVolumeProc, 0, ref this.pHandleCallback);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("RegisterVolumeCallback returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        private void UnregisterCallback()
        {
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.UnregisterVolumeCallback(pHandleCallback);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("UnregisterVolumeCallback returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        private CTMalLgcyLibrary.CTAUDENDPOINTRESULT OnChanged(IntPtr pCTRegisterVolumeProcData, int lparamUserData)
        {
            // The payload is marshalled from native memory; notifications for other endpoints are
            // ignored through an exact string comparison.
            CTMalLgcyLibrary.CTREGISTERVOLUMEPROC_DATA data = (CTMalLgcyLibrary.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(pCTRegisterVolumeProcData, typeof(CTMalLgcyLibrary.CTREGISTERVOLUMEPROC_DATA));
            
            if(data.lpcwszAudEndpointID.Equals(this.EndpointId))
            {
                uint channelCount = data.uiChannels;
                float[] volumes = new float[channelCount];
                // Copies uiChannels floats from the native array, then scales each to 0..100:
                // master 0.5 with channels 0.5 and 0.25 raises (50, muted flag, 2, [50, 25]).
                Marshal.Copy(data.pflChannelVolumesArray, volumes, 0, (int)channelCount);

                for (int i = 0; i < channelCount; i++)
                {
                    volumes[i] *= 100;
                }

                _MixerChangedHandler?.Invoke(data.flMasterVolume * 100, data.fMuted, channelCount, volumes);
            }

            // Success is returned whether or not a handler ran.
            return CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        private MicBoost micBoost = null;
        public MicBoost GetMicBoost()
        {
            // MixerLinePool is checked first, so a MicBoost already stored for this endpoint is
            // reused along with its open native handle.
            micBoost = MixerLinePool.Instance.GetMicBoost(EndpointId);
            if (micBoost == null)
            {
                micBoost = new MicBoost(EndpointId, malLgcyLibrary);
                // When Acquire fails micBoost becomes null, and that null is what gets passed to
                // the pool and returned.
                if(!micBoost.Acquire())
                {
                    micBoost = null;
                }
                MixerLinePool.Instance.AddMicBoost(EndpointId, micBoost);
            }
            return micBoost;
        }

        public void ReleaseMicBoost()
        {
            // Closes the native node of the instance last returned by GetMicBoost; the pool entry
            // itself is left in place.
            if(micBoost != null)
            {
                micBoost.Release();
            }
        }

        private MicAGC micAGC = null;
        public MicAGC GetMicAGC()
        {
            // Same pooling as GetMicBoost: an AGC already stored for this endpoint is reused,
            // otherwise a new one is acquired and added.
            micAGC = MixerLinePool.Instance.GetMicAGC(EndpointId);
            if (micAGC == null)
            {
                micAGC = new MicAGC(EndpointId, malLgcyLibrary);
                if(!micAGC.Acquire())
                {
                    // A failed Acquire leaves null, which is passed to the pool and returned.
                    micAGC = null;
                }
                MixerLinePool.Instance.AddMicAGC(EndpointId, micAGC);
            }
            return micAGC;
        }

        public void ReleaseMicAGC()
        {
            if (micAGC != null)
            {
                // Closes the AGC node of the last instance returned by GetMicAGC, without touching
                // the pool entry.
                micAGC.Release();
            }
        }
    }
}
