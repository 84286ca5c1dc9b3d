/*
 * Wraps the native CTVADMon.dll voice-activity monitor in instance methods that log each native
 * result. Every public method first calls IsLibraryValid on the DLL in the executable's directory,
 * then calls the P/Invoke entry points. Handles from a successful open go into one of two
 * dictionaries, keyed by capture endpoint ID: one for master opens and one for slave opens. Later
 * close and status calls find the handle there by the same ID. A slave open also registers the
 * caller's notification delegate, which CloseSlave and CloseAllSlaves unregister before closing
 * the handle.
 */
using System;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using Talrerio.VADMonitor.Utils;
using System.Collections.Generic;

namespace Talrerio.VADMonitor.Library
{
    public class CTVADMon
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Constants

        public const UInt32 STATUS_SUCCESS = 0x00000000;
        public const UInt32 ERROR_INVALID_PARAMETER = 0x00000057;

        /// <summary>
        /// GetSlaveVADStatus casts the raw native status to this type, so native 2 becomes
        /// Incoming; a value with no named member still casts without error and shows as a plain
        /// number.
        /// </summary>
        public enum CTVADMonStatus : UInt32
        {
            Mute = 0x00000000,
            Unmute = 0x00000001,
            Incoming = 0x00000002,
            Unknown = UInt32.MaxValue
        };
        #endregion

        #region Delegate Signatures
        /// <summary>
        /// The native side invokes this with the running flag, status, average sample and the user
        /// data given at registration, which OpenSlave always passes as 0x58.
        /// </summary>
        public delegate int PFNCTVADMONNOTIFYPROC(
            bool    fEffectIsRunning, 
            UInt32  dwStatus,
            float   flAveSample,
            int     lparamUserData);
        #endregion

        #region DLL Import paths

        /// <summary>
        /// IsLibraryValid looks for this file name in the directory of the process's main module
        /// before any entry point is called.
        /// </summary>
        private const string VADMonBinary = "CTVADMon.dll";

        #endregion

        #region P/Invoke DLL Imports

        /// <summary>
        /// fMaster chooses master or slave mode, and on success the new handle is written back
        /// through phCTVADMon.
        /// </summary>
        [DllImport(VADMonBinary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt32 fnCTVADMonOpen(
            [MarshalAs(UnmanagedType.LPWStr)]
            String      lpwszCaptureDeviceEndpointID,
            [MarshalAs(UnmanagedType.LPWStr)]
            String      lpwszRenderDeviceEndpointID,
            bool        fMaster,
            ref IntPtr  phCTVADMon,
            UInt32      dwFlag);

        [DllImport(VADMonBinary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt32 fnCTVADMonGetStatus(
            IntPtr      hCTVADMon,
            out bool    pfEffectIsRunning,
            out UInt32  pdwStatus,
            out float   pflAveSample,
            UInt32      dwFlag);

        [DllImport(VADMonBinary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt32 fnCTVADMonRegisterNotificationCallback(
            IntPtr                      hCTVADMon,
            PFNCTVADMONNOTIFYPROC       pfnCTVADMonNotifyProc,
            int                         lparamUserData,
            UInt32                      dwFlag);

        [DllImport(VADMonBinary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt32 fnCTVADMonUnregisterNotificationCallback(
            IntPtr  hCTVADMon,
            UInt32  dwFlag);

        [DllImport(VADMonBinary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt32 fnCTVADMonClose(
            IntPtr  hCTVADMon,
            UInt32  dwFlag);
        #endregion
        /// <summary>
        /// A second open with the same capture ID replaces the stored handle through the indexer
        /// rather than throwing as Add would.
        /// </summary>
        private Dictionary<string, IntPtr> MasterList = new Dictionary<string, IntPtr>();
        private Dictionary<string, IntPtr> SlaveList = new Dictionary<string, IntPtr>();
        public CTVADMon()
        {

        }
         public UInt32 OpenMaster(
            String      captureEndptId,
            String      renderEndptId)
        {
            if(!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            Logger.Info("OpenMaster "+ captureEndptId);
            // The handle starts at zero and is kept only when the open returns STATUS_SUCCESS.
            IntPtr pHandle = IntPtr.Zero;
            UInt32 status = fnCTVADMonOpen(captureEndptId, renderEndptId, true, ref pHandle, 0);
            Logger.Info(string.Format("fnCTVADMonOpen {0}",status));
            if(status == STATUS_SUCCESS)
            {
                MasterList[captureEndptId] = pHandle;
            }
            return status;
        }
        public UInt32 OpenSlave(
            String      captureEndptId,
            String      renderEndptId,
            PFNCTVADMONNOTIFYPROC pFNCTVADMONNOTIFYPROC)
        {
            if (!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            Logger.Info("OpenSlave " + captureEndptId);
            IntPtr pHandle = IntPtr.Zero;
            UInt32 status = fnCTVADMonOpen(captureEndptId, renderEndptId, false, ref pHandle, 0);
            Logger.Info(string.Format("fnCTVADMonOpen {0}", status));
            if (status == STATUS_SUCCESS)
            {
                // The handle is stored before registration, so if registration fails that failure
                // is returned but the entry stays and CloseSlave can still close it.
                SlaveList[captureEndptId] = pHandle;                
                status = fnCTVADMonRegisterNotificationCallback(pHandle, pFNCTVADMONNOTIFYPROC, 0x58, 0);
                Logger.Info(string.Format("fnCTVADMonRegisterNotificationCallback {0}", status));
            }
            return status;
        }
        public UInt32 CloseMaster(String      captureEndptId)
        {
            if (!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            Logger.Info("CloseMaster " + captureEndptId);
            // An ID that was never opened, or was already closed, returns ERROR_INVALID_PARAMETER
            // with no native call.
            UInt32 status = ERROR_INVALID_PARAMETER;            
            if (MasterList.ContainsKey(captureEndptId))
            {                
                status = fnCTVADMonClose(MasterList[captureEndptId], 0);
                Logger.Info(string.Format("fnCTVADMonClose {0}", status));               
                // The entry is removed whatever the close call returned.
                MasterList.Remove(captureEndptId);                
            }
            return status;               
        }
        public UInt32 CloseSlave(String      captureEndptId)
        {
            if (!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            Logger.Info("CloseSlave " + captureEndptId);
            UInt32 status = ERROR_INVALID_PARAMETER;
            if (SlaveList.ContainsKey(captureEndptId))
            {
                // The callback is unregistered before the handle is closed; status is then
                // overwritten, so the returned value reflects only the close.
                status = fnCTVADMonUnregisterNotificationCallback(SlaveList[captureEndptId], 0);
                Logger.Info(string.Format("fnCTVADMonUnregisterNotificationCallback {0}", status));
                status = fnCTVADMonClose(SlaveList[captureEndptId], 0);
                Logger.Info(string.Format("fnCTVADMonClose {0}", status));               
                SlaveList.Remove(captureEndptId);
            }
            return status;
        }
        public UInt32 CloseAllMasters()
        {
            if (!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            Logger.Info("CloseAllMasters");
            // The loop only reads the dictionary, and Clear comes afterwards, because removing
            // entries inside foreach would throw.
            foreach(KeyValuePair<string, IntPtr> item in MasterList)
            {
                UInt32 status = fnCTVADMonClose(item.Value, 0);
                Logger.Info(string.Format("fnCTVADMonClose {0} {1}",item.Value, status));              
            }
            MasterList.Clear();
            // Once the library check passes, the result is success; each native close result is
            // only logged.
            return STATUS_SUCCESS;
        }
        public UInt32 CloseAllSlaves()
        {
            if (!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            Logger.Info("CloseAllSlaves");
            // The slaves are unregistered and closed one by one, and the dictionary is cleared
            // only after the loop.
            foreach (KeyValuePair<string, IntPtr> item in SlaveList)
            {
                UInt32 status = fnCTVADMonUnregisterNotificationCallback(item.Value, 0);
                Logger.Info(string.Format("fnCTVADMonUnregisterNotificationCallback {0} {1}", item.Value, status));
                fnCTVADMonClose(item.Value, 0);
                Logger.Info(string.Format("fnCTVADMonClose {0} {1}", item.Value, status));    
            }
            SlaveList.Clear();
            return STATUS_SUCCESS;
        }
        public UInt32 GetSlaveVADStatus(String      captureEndptId, ref VADStatus vadstatus)
        {
            if (!IsLibraryValid())
            {
                return ERROR_INVALID_PARAMETER;
            }
            // An unknown ID returns ERROR_INVALID_PARAMETER and leaves vadstatus untouched.
            UInt32 status = ERROR_INVALID_PARAMETER;
            if (SlaveList.ContainsKey(captureEndptId))
            {
                bool isRunning;
                UInt32 vadStatus;
                float avgSample;
                status = fnCTVADMonGetStatus(SlaveList[captureEndptId], out isRunning, out vadStatus, out avgSample, 0);
                // vadstatus is changed only on success, so on a native failure the caller keeps
                // its earlier values.
                if (status == STATUS_SUCCESS)
                {
                    vadstatus.IsRunning = isRunning;
                    vadstatus.Status = (CTVADMonStatus)vadStatus;
                }
            }
            return status;
        }
        /// <summary>
        /// Builds the path from the main module's directory plus the DLL name. It then requires
        /// File.Exists and both SignatureCheckUtil checks, stopping at the first that is false, and
        /// it repeats this on every public call.
        /// </summary>
        private bool IsLibraryValid()
        {
            string ctvadmonpath = Path.Combine(
               Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), VADMonBinary);
            return File.Exists(ctvadmonpath)
                && SignatureCheckUtil.IsTrusted(ctvadmonpath)
                && SignatureCheckUtil.CheckSignature(ctvadmonpath, true);
        }
    }

    /// <summary>
    /// Filled in place by GetSlaveVADStatus, which sets both properties only on a successful native
    /// call.
    /// </summary>
    public class VADStatus
    {
        public bool IsRunning { get; set; }
        public CTVADMon.CTVADMonStatus Status { get; set; }
    }
}
