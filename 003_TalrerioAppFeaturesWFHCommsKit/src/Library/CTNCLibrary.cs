/*
 * Wraps the native noise-cleaning binary's open and close entry points behind ICTNCLibrary and
 * logs each native result. Open turns any non-success code into IntPtr.Zero, which callers treat
 * as failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using log4net;
using Talrerio.Platform.Analytics;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTNCLibrary : ICTNCLibrary
    {
        private const string NRBinary = "NoiseCleanAssistant.dll";
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Resolved on first call, so a missing binary surfaces as DllNotFoundException at that
        /// call rather than when the class loads.
        /// </summary>
        [DllImport(CTNCLibrary.NRBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTNCOpen([MarshalAs(UnmanagedType.LPWStr)]string lpwszCaptureDeviceEndpointID, [MarshalAs(UnmanagedType.LPWStr)]string lpwszRenderDeviceEndpointID, ref IntPtr phCTNC, uint dwFlag);

        [DllImport(CTNCLibrary.NRBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint fnCTNCClose(IntPtr hCTNC, uint dwFlag);
       
        public IntPtr Open(string captureEndptId, string renderEndptId)
        {
            // Must be assigned before it is passed by ref; on a non-success code its value is
            // discarded anyway.
            IntPtr phCTNC = IntPtr.Zero;


            uint errCode = fnCTNCOpen( captureEndptId, renderEndptId, ref phCTNC, 0);

            Logger.Info(string.Format("fnCTNCOpen {0} {1} {2} {3}", captureEndptId, renderEndptId, errCode, phCTNC));


            if (errCode != CTError.STATUS_SUCCESS)
            {
                return IntPtr.Zero;
            }

            return phCTNC;
        }

        public uint Close(IntPtr hCTNC)
        {

            uint errCode = fnCTNCClose(hCTNC, 0);
            
            Logger.Info(string.Format("fnCTNCClose {0} {1}", hCTNC, errCode));
            
            // The native code is passed back unchanged; 0 means success.
            return errCode;
        }
    }
}
