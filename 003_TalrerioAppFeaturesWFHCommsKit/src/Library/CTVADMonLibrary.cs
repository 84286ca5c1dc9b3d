/*
 * P/Invoke wrapper over the native voice-activity monitor binary, exposed through
 * ICTVADMonLibrary. Each managed method first asks ExternalLibraryValidator.IsLibraryValid about
 * the binary; if it is rejected, the method returns a fallback without any native call. The
 * fallbacks are ERROR_INVALID_PARAMETER for Close and the notification calls, IntPtr.Zero for
 * Open, and a not-running Unknown status for GetStatus. Otherwise each method forwards with a flag
 * of 0 and logs the native result. Open and GetStatus map native failures to the same fallbacks,
 * and the rest return raw codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using Talrerio.Platform.Storage.Utils;
using log4net;
using Talrerio.Platform.Analytics;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTVADMonLibrary : ICTVADMonLibrary
    {
        private const string VADMonBinary = "CTVADMon.dll";
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The numeric values are what the native status code carries; Unknown is the value the
        /// managed side uses when no status could be read.
        /// </summary>
        public enum CTVADMonStatus : uint
        {
            Mute = 0,
            Unmute = 1,
            Incoming = 2,
            Unknown = uint.MaxValue
        }

        /// <summary>
        /// Signature the native monitor invokes; VADMonNotify treats lparamUserData as the id
        /// passed at registration and ignores flAveSample.
        /// </summary>
        public delegate int PFNCTVADMONNOTIFYPROC(bool fEffectIsRunning, uint dwStatus, float flAveSample, int lparamUserData);

        /// <summary>
        /// fMaster selects the master or non-master mode; the handle written through phCTVADMon is
        /// used only when the return is 0.
        /// </summary>
        [DllImport(VADMonBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTVADMonOpen([MarshalAs(UnmanagedType.LPWStr)]string lpwszCaptureDeviceEndpointID, [MarshalAs(UnmanagedType.LPWStr)]string lpwszRenderDeviceEndpointID, bool fMaster, ref IntPtr phCTVADMon, uint dwFlag);

        [DllImport(VADMonBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTVADMonClose(IntPtr hCTVADMon, uint dwFlag);

        [DllImport(VADMonBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTVADMonRegisterNotificationCallback(IntPtr hCTVADMon, PFNCTVADMONNOTIFYPROC pfnCTVADMonNotifyProc, int lparamUserData, uint dwFlag);

        [DllImport(VADMonBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTVADMonUnregisterNotificationCallback(IntPtr hCTVADMon, uint dwFlag);

        [DllImport(VADMonBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTVADMonGetStatus(IntPtr hCTVADMon, out bool pfEffectIsRunning, out uint pdwStatus, out float pflAveSample, uint dwFlag);

        public uint Close(IntPtr phCTVADMon)
        {

            // Returning ERROR_INVALID_PARAMETER (87) lets callers treat an unusable binary like
            // any failed native call.
            if (ExternalLibraryValidator.IsLibraryValid(VADMonBinary) == false)
            {
                return CTError.ERROR_INVALID_PARAMETER;
            }

            Logger.Info(string.Format("Close {0}", phCTVADMon));

            uint errCode = fnCTVADMonClose(phCTVADMon, 0);

            Logger.Info(string.Format("fnCTVADMonClose {0}", errCode));

            return errCode;
        }
        public VADStatus GetStatus(IntPtr phCTVADMon)
        {
            if (ExternalLibraryValidator.IsLibraryValid(VADMonBinary) == false)
            {
                return new VADStatus
                {
                    IsRunning = false,
                    Status = CTVADMonLibrary.CTVADMonStatus.Unknown
                };
            }

            uint status;
            float flAveSample;
            bool pfEffectIsRunning;
            // On a non-zero return the out values are ignored and the Unknown fallback is
            // returned; on success flAveSample is read but discarded.
            if (fnCTVADMonGetStatus(phCTVADMon, out pfEffectIsRunning, out status, out flAveSample, 0) != CTError.STATUS_SUCCESS)
            {
                return new VADStatus
                {
                    IsRunning = false,
                    Status = CTVADMonLibrary.CTVADMonStatus.Unknown
                };
            }

            // A native code other than 0, 1 or 2 still casts, giving an unnamed CTVADMonStatus
            // value.
            return new VADStatus
            {
                IsRunning = pfEffectIsRunning,
                Status = (CTVADMonLibrary.CTVADMonStatus)status
            };
        }
        public IntPtr Open(string captureEndptId, string renderEndptId, bool isMaster)
        {

            if (ExternalLibraryValidator.IsLibraryValid(VADMonBinary) == false)
            {
                return IntPtr.Zero;
            }

            IntPtr phCTVADMon = IntPtr.Zero;


            uint errCode = fnCTVADMonOpen(captureEndptId, renderEndptId, isMaster, ref phCTVADMon, 0);

            // Logged before the code is checked, so failed opens also appear with their code.
            Logger.Info(string.Format("fnCTVADMonOpen {0} {1} {2} {3} {4}", isMaster, captureEndptId, renderEndptId, errCode, phCTVADMon));
            

            if (errCode != CTError.STATUS_SUCCESS)
            {
                return IntPtr.Zero;
            }

            return phCTVADMon;
        }
        public uint RegisterNotification(IntPtr phCTVADMon, PFNCTVADMONNOTIFYPROC pFNCTVADMONNOTIFYPROC, int lparamUserData)
        {
            if (ExternalLibraryValidator.IsLibraryValid(VADMonBinary) == false)
            {
                return CTError.ERROR_INVALID_PARAMETER;
            }

            // Native code receives only a pointer made from the delegate, so the caller must keep
            // the delegate referenced, as CTVADMon does with its field.
            uint errCode = fnCTVADMonRegisterNotificationCallback(phCTVADMon, pFNCTVADMONNOTIFYPROC, lparamUserData, 0);


            Logger.Info(string.Format("fnCTVADMonRegisterNotificationCallback {0}", errCode));
            

            return errCode;
        }
        public uint UnregisterNotification(IntPtr phCTVADMon)
        {
            if (ExternalLibraryValidator.IsLibraryValid(VADMonBinary) == false)
            {
                return CTError.ERROR_INVALID_PARAMETER;
            }

            uint errCode = fnCTVADMonUnregisterNotificationCallback(phCTVADMon, 0);


            Logger.Info(string.Format("fnCTVADMonUnregisterNotificationCallback {0}", errCode));
            

            return errCode;
        }

       
    }
}
