/*
 * Wraps a volume node of one audio endpoint through ICTMalLgcyLibrary and exposes it as a
 * single-level IMixerLine. Acquire opens the node, registers OnChanged and caches the node's
 * minimum, maximum and step, which GetRange reports and SetLevel clamps to. Levels go to and from
 * the library unscaled, unlike the 0 to 100 scaling in MixerLine. Release closes the handle, and
 * the five channel and mute members throw NotSupportedException.
 */
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.Mixer.Library;

namespace Talrerio.Platform.Mixer
{
    public class MicBoost : IMixerLine
    {
        private string endpointId = null;
        private IntPtr handle;
        private ICTMalLgcyLibrary malLgcyLibrary;
        /// <summary>
        /// Held for the lifetime of the instance so native code never calls into a collected
        /// delegate.
        /// </summary>
        private CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC pFnCTRegisterControlChangeProc = null;
        private Guid guidEventContext = Guid.NewGuid();
        /// <summary>
        /// Filled by Acquire; until then minimum, maximum and step are all zero.
        /// </summary>
        private float minimum;
        private float maximum;
        private float step;

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event MixerChangedDelegate MixerChangedHandler;

        public MicBoost(string endpointId, ICTMalLgcyLibrary malLgcyLibrary)
        {
            this.endpointId = endpointId;
            this.malLgcyLibrary = malLgcyLibrary;
        }

        internal bool Acquire()
        {
            pFnCTRegisterControlChangeProc = new CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC(OnChanged);
            // On failure the range is never queried and false is returned, so the caller must not
            // use this instance.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.OpenKsNodeTypeVolumeOfAudioEndpoint(this.endpointId, 1, pFnCTRegisterControlChangeProc, 0, ref this.handle);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("OpenKsNodeTypeVolumeOfAudioEndpoint returns error.", new MalLgcyLibraryErrorException(result));
                return false;
            }

            // A failed range query is only logged; Acquire still returns true because the node
            // itself is open.
            result = malLgcyLibrary.GetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(handle, ref minimum, ref maximum, ref step);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("CloseMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }

            return true;
        }

        internal void Release()
        {
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.CloseKsNodeTypeVolumeOfAudioEndpoint(handle);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("CloseMonitoringControl returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        /// <summary>
        /// Builds a new object on every call from the values cached by Acquire, without a library
        /// call.
        /// </summary>
        public MixerLineRange GetRange()
        {
            MixerLineRange range = new MixerLineRange();
            range.Minimun = minimum;
            range.Maximum = maximum;
            range.Step = step;
            return range;
        }

        public uint GetChannelCount()
        {
            throw new NotSupportedException();
        }

        public float GetChannelLevel(uint channel)
        {
            throw new NotSupportedException();
        }

        public float GetLevel()
        {
            float level = 0;
            // Returns 0 if the read fails, which can be indistinguishable from a real level of 0.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetLevelOfKsNodeTypeVolumeOfAudioEndpoint(handle, false, ref level);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetMasterVolume returns error.", new MalLgcyLibraryErrorException(result));
            }
            return level;
        }

        public bool GetMute()
        {
            throw new NotSupportedException();
        }

        public void SetChannelLevel(uint channel, float level)
        {
            throw new NotSupportedException();
        }

        public void SetLevel(float level)
        {
            // Clamped to the range cached by Acquire: with a range of -12 to 30, SetLevel(40)
            // sends 30 and SetLevel(-20) sends -12. Before Acquire both bounds are zero, so every
            // level becomes 0.
            level = Math.Min(maximum, level);
            level = Math.Max(minimum, level);
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetLevelOfKsNodeTypeVolumeOfAudioEndpoint(handle, false, level, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetMasterVolume returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public void SetMute(bool mute)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Handles native change notifications: only the volume subtype raises MixerChangedHandler,
        /// passing a freshly read level, mute false, a channel count of 0 and a null volume array.
        /// Success is returned in every case.
        /// </summary>
        private CTMalLgcyLibrary.CTAUDENDPOINTRESULT OnChanged(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA data = (CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterControlChangeProcData, typeof(CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA));

            if (data.subtypePart == CTMalLgcyLibrary.CTPARTSUBTYPE.CTPARTSUBTYPE_VolumeOfAudioEndpoint)
            {
                if (MixerChangedHandler != null)
                {
                    MixerChangedHandler(GetLevel(), false, 0, null);
                }
            }

            return CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
    }
}
