/*
 * Controls one monitoring control of an audio endpoint through a native handle that MixerLine
 * takes from its opened monitoring collection. Volume and mute calls go through that handle, and
 * levels are converted between the 0 to 100 scale and the library's fraction with the same
 * clamping as MixerLine. The first subscription to MixerChangedHandler registers one delegate for
 * both the volume and mute subtypes; OnChanged then re-reads level, mute and every channel level
 * and passes them to subscribers. Name getters return the volume, mute and connector names, and
 * failures are logged while default values are returned.
 */
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.Mixer.Library;

namespace Talrerio.Platform.Mixer
{
    public class MonitorLine : IMixerLine
    {
        private string endpointId = null;
        /// <summary>
        /// Comes from the collection MixerLine opened; this class never closes it.
        /// </summary>
        private IntPtr handle;
        private ICTMalLgcyLibrary malLgcyLibrary;

        /// <summary>
        /// One Guid per instance, passed on every set call made through this line.
        /// </summary>
        private Guid guidEventContext = Guid.NewGuid();

        private CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC pFnCTRegisterControlChangeProc = null;
        /// <summary>
        /// Separate registration handles for the volume and mute subscriptions made in
        /// RegisterCallback.
        /// </summary>
        private IntPtr pVolumeHandleCallback;
        private IntPtr pMuteHandleCallback;

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private event MixerChangedDelegate _MixerChangedHandler;
        public event MixerChangedDelegate MixerChangedHandler
        {
            add
            {
                // Registers once per instance: pFnCTRegisterControlChangeProc is never reset, and
                // remove does not unregister.
                if ((_MixerChangedHandler == null) && (pFnCTRegisterControlChangeProc == null))
                {
                    RegisterCallback();
                }

                _MixerChangedHandler += value;
            }
            remove
            {
                _MixerChangedHandler -= value;
            }
        }

        public MonitorLine(string endpointId, IntPtr handle, ICTMalLgcyLibrary malLgcyLibrary)
        {
            this.endpointId = endpointId;
            this.handle = handle;
            this.malLgcyLibrary = malLgcyLibrary;
        }

        public float GetLevel()
        {
            float level = 0;
            // Reads the highest volume level through the handle and scales it by 100; a failed
            // call gives 0.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetHighestVolumeLevelOfMonitoringControl(handle, true, ref level);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetHighestVolumeLevelOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            return level * 100;
        }

        public void SetLevel(float level)
        {
            // Clamped to 0..100 and sent as a fraction, so 62.5 is sent as 0.625 and 120 as 1.0.
            level = Math.Min(100f, level);
            level = Math.Max(0f, level);
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetVolumeLevelUniformOfMonitoringControl(handle, true, level / 100, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetVolumeLevelUniformOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public bool GetMute()
        {
            bool mute = false;
            // Reports false, after logging, if the query fails.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetMuteOfMonitoringControl(handle, ref mute);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetMuteOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            return mute;
        }

        public void SetMute(bool mute)
        {
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetMuteOfMonitoringControl(handle, mute, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetMuteOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public uint GetChannelCount()
        {
            uint channelCount = 0;
            // 0 on failure, which makes OnChanged report an empty volume array.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetVolumeChannelCountOfMonitoringControl(handle, ref channelCount);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetVolumeChannelCountOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }

            return channelCount;
        }

        public float GetChannelLevel(uint channel)
        {
            float level = 0;
            // The channel index is passed as given, and the result is scaled by 100.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetVolumeLevelOfMonitoringControl(handle, channel, true, ref level);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetVolumeLevelOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            return level * 100;
        }

        public void SetChannelLevel(uint channel, float level)
        {
            level = Math.Min(100f, level);
            level = Math.Max(0f, level);
            // Same clamp and scaling as SetLevel, applied to one channel.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetVolumeLevelOfMonitoringControl(handle, channel, true, level / 100, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetVolumeLevelOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public string GetVolumeName()
        {
            // Falls back to an empty name when the call fails; GetMuteName and GetConnectorName
            // below behave the same way.
            string name = "";
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetNameOfVolumeMonitoringControl(handle, ref name);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetNameOfVolumeMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            return name;
        }

        public string GetMuteName()
        {
            string name = "";
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetNameOfMuteMonitoringControl(handle, ref name);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetNameOfMuteMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            return name;
        }

        public string GetConnectorName()
        {
            string name = "";
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetNameOfConnectorOfMonitoringControl(handle, ref name);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetNameOfConnectorOfMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
            return name;
        }

        private void RegisterCallback()
        {
            // One delegate serves both registrations; the monitoring handle is also passed as the
            // user-data argument, but OnChanged identifies the source by endpoint id instead.
            pFnCTRegisterControlChangeProc = new CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC(OnChanged);
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.RegisterMonitoringControlChangeCallback(handle, CTMalLgcyLibrary.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringVolume, pFnCTRegisterControlChangeProc, handle, ref this.pVolumeHandleCallback);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("RegisterMonitoringControlChangeCallback for Volume returns error.", new MalLgcyLibraryErrorException(result));
            }

            // The mute registration is attempted even if the volume one failed.
            result = malLgcyLibrary.RegisterMonitoringControlChangeCallback(handle, CTMalLgcyLibrary.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringMute, pFnCTRegisterControlChangeProc, handle, ref this.pMuteHandleCallback);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("RegisterMonitoringControlChangeCallback for Mute returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        private void UnregisterCallback()
        {
            // When no volume registration handle was written, both unregister calls are skipped,
            // including the mute one.
            if (pVolumeHandleCallback == IntPtr.Zero)
            {
                return;
            }

            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.UnregisterMonitoringControlChangeCallback(pVolumeHandleCallback);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("UnregisterMonitoringControlChangeCallback for Volume returns error.", new MalLgcyLibraryErrorException(result));
            }

            result = malLgcyLibrary.UnregisterMonitoringControlChangeCallback(pMuteHandleCallback);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("UnregisterMonitoringControlChangeCallback for Mute returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        private CTMalLgcyLibrary.CTAUDENDPOINTRESULT OnChanged(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            // The payload is marshalled from native memory; only volume or mute changes reported
            // for this line's endpoint are acted on.
            CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA data = (CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterControlChangeProcData, typeof(CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA));

            if (data.lpcwszAudEndpointID.Equals(endpointId))
            {
                if ((data.subtypePart == CTMalLgcyLibrary.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringVolume) ||
                    (data.subtypePart == CTMalLgcyLibrary.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringMute))
                {
                    // The payload values are not used; the current state is re-queried instead:
                    // one call for the count, one per channel, then level and mute, so two
                    // channels cost five library calls before subscribers see values on the 0 to
                    // 100 scale.
                    uint channelCount = GetChannelCount();
                    float[] volumes = new float[channelCount];
                    for (uint i = 0; i < channelCount; i++)
                    {
                        volumes[i] = GetChannelLevel(i);
                    }

                    _MixerChangedHandler?.Invoke(GetLevel(), GetMute(), channelCount, volumes);
                }
            }

            // Success is returned whether or not a handler ran.
            return CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
    }
}
