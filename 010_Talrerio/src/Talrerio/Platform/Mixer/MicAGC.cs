/*
 * Wraps the automatic gain control node of one audio endpoint through ICTMalLgcyLibrary, exposing
 * its on/off state and a change event. Acquire must run first: it registers OnChanged as the
 * node's change callback and fills the native handle that GetState, SetState and Release all use.
 * Native change notifications enter through OnChanged, which re-reads the state and forwards it to
 * AGCChangedHandler subscribers. Library failures are logged rather than thrown, so callers see
 * false or no effect instead of an exception.
 */
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.Mixer.Library;

namespace Talrerio.Platform.Mixer
{
    public class MicAGC : IAGC
    {
        private string endpointId = null;
        private IntPtr handle;
        private ICTMalLgcyLibrary malLgcyLibrary;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable by the garbage
        /// collector for as long as the node is open.
        /// </summary>
        private CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC pFnCTRegisterControlChangeProc = null;
        /// <summary>
        /// One Guid per instance, passed unchanged on every SetState call.
        /// </summary>
        private Guid guidEventContext = Guid.NewGuid();

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event AGCChangedDelegate AGCChangedHandler;

        public MicAGC(string endpointId, ICTMalLgcyLibrary malLgcyLibrary)
        {
            this.endpointId = endpointId;
            this.malLgcyLibrary = malLgcyLibrary;
        }

        internal bool Acquire()
        {
            pFnCTRegisterControlChangeProc = new CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC(OnChanged);
            // Opens the node with OnChanged as its change callback; on success the handle is
            // written through the ref argument and Release must later close it, while on failure
            // the caller just gets false.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.OpenKsNodeTypeAutoGainControlOfAudioEndpoint(this.endpointId, 0, pFnCTRegisterControlChangeProc, 0, ref this.handle);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("OpenKsNodeTypeAutoGainControlOfAudioEndpoint returns error.", new MalLgcyLibraryErrorException(result));
                return false;
            }
            return true;
        }

        internal void Release()
        {
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.CloseKsNodeTypeAutoGainControlOfAudioEndpoint(handle);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("CloseKsNodeTypeAutoGainControlOfAudioEndpoint returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        public bool GetState()
        {
            // Starts false, so a failed query reports AGC as off instead of throwing.
            bool agc = false;
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.GetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(handle, ref agc);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("GetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint returns error.", new MalLgcyLibraryErrorException(result));
            }
            return agc;
        }

        public void SetState(bool agc)
        {
            // A failed set is only logged, so the caller cannot tell whether the state changed
            // without calling GetState.
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = malLgcyLibrary.SetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(handle, agc, ref this.guidEventContext);
            if (result != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Logger.Error("SetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint returns error.", new MalLgcyLibraryErrorException(result));
            }
        }

        /// <summary>
        /// Runs when the native library reports a control change: the payload pointer is marshalled
        /// into a CTREGISTERCONTROLCHANGEPROC_DATA and only the AGC subtype is acted on. The event
        /// carries a fresh GetState read rather than a value from the payload, and Success is
        /// returned in every case.
        /// </summary>
        private CTMalLgcyLibrary.CTAUDENDPOINTRESULT OnChanged(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA data = (CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterControlChangeProcData, typeof(CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA));

            if (data.subtypePart == CTMalLgcyLibrary.CTPARTSUBTYPE.CTPARTSUBTYPE_AutoGainControlOfAudioEndpoint)
            {
                if (AGCChangedHandler != null)
                {
                    AGCChangedHandler(GetState());
                }
            }

            return CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
    }
}
