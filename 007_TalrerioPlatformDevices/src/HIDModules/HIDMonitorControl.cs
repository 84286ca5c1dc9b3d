/*
 * Wraps a COM-style HID library that is loaded from the application folder. The constructor
 * creates the library instance and calls Initialize, which also registers OnNotify when callbacks
 * were requested. Each query method opens a device, reads from it and closes it again, and returns
 * false until initialization has succeeded. Device arrival and removal notices flow from the
 * library into OnNotify and on to every callback added with SetCBFnDeviceChange. Uninitialize
 * undoes the setup in reverse order.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CTHIDRpALibrary;

namespace HIDModules
{
    /// <summary>
    /// Watches HID devices through the HID library: probes whether a device is attached, reads its
    /// firmware version, and passes arrival (1) and removal (0) on to the callbacks set.
    /// </summary>
    public class HIDMonitorControl
    {
        public enum ct_HID_eVendorId : uint { TALRERIO = 0x041E }

        public enum ct_HID_eProductId_Remote : uint
        {
            VanguardHIDDevId = 0x3126, SiegeHIDDevId = 0x3127, VanguardGerHIDDevId = 0x3128, VanguardNorHIDDevId = 0x3129
        }

        public delegate void PFNCBDeviceMonitorCtrl(int iDeviceState, CTHIDDEVICECHANGESTATUS_DeviceInfo AData);

        private static Guid CLSID_CTHIDRpA = new Guid("335871C5-0D55-4FF6-9CE9-F5A3479F1D1F");
        private static Guid IID_ICTHIDRpA = new Guid("66DE3850-3DBF-4FD7-956F-3B0E0A5AD56C");

        public ICTHIDRpA HIDCtrl;
        /// <summary>
        /// Raw interface pointer from the library's create call; Uninitialize releases it once and
        /// resets it to zero.
        /// </summary>
        private IntPtr ptrInterface = IntPtr.Zero;
        /// <summary>
        /// Set only when library start-up and, if requested, callback registration both succeeded;
        /// every public query checks it first.
        /// </summary>
        private bool hasInitialized;
        private PFNCTHIDRPANOTIFYPROC notifyProc;
        private PFNCBDeviceMonitorCtrl cbDeviceMonitorCtrl;

        public HIDMonitorControl(bool ADemoMode, bool bCallback)
        {
            // Kept in a field so the delegate handed to the library stays alive.
            if (bCallback)
            {
                notifyProc = OnNotify;
            }
            try
            {
                string lib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CTHIDRpA.dll");
                // On any result other than success the object stays uninitialized, and later
                // queries return false.
                if (CTIntrfuLibrary.CTCreateInstanceEx(ref CLSID_CTHIDRpA, IntPtr.Zero, 0u, ref IID_ICTHIDRpA, null, null, lib, null, ref ptrInterface)
                    == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                {
                    Initialize((ICTHIDRpA)Marshal.GetObjectForIUnknown(ptrInterface));
                }
            }
            catch (Exception ex)
            {
                // A thrown failure is only logged, with the same outcome as a failed create.
                Util.PrintDebug("COM initialization fail: " + ex.Message);
            }
        }

        /// <summary>Starts monitoring through the given library instance.</summary>
        public bool Initialize(ICTHIDRpA hidCtrl)
        {
            HIDCtrl = hidCtrl;
            ushort instanceId;
            // The && short-circuits, so no callback is registered if the library fails to start,
            // and a null notifyProc skips registration; the returned instance id is not kept.
            hasInitialized = HIDCtrl.Initialize(65543u, 0) == HRes.S_OK
                && (notifyProc == null || HIDCtrl.RegisterDeviceChangeNotificationCallback(notifyProc, IntPtr.Zero, 0, IntPtr.Zero, out instanceId) == HRes.S_OK);
            return hasInitialized;
        }

        public void Uninitialize()
        {
            if (!hasInitialized) return;
            // The order is: unregister, shut down, release the pointer, then let the loader free
            // unused libraries.
            HIDCtrl.UnregisterDeviceChangeNotificationCallback(0);
            HIDCtrl.Shutdown(0);
            HIDCtrl = null;
            if (ptrInterface != IntPtr.Zero)
            {
                Marshal.Release(ptrInterface);
                ptrInterface = IntPtr.Zero;
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
            }
            // With notifyProc cleared, a later Initialize on this object registers no callback.
            notifyProc = null;
            hasInitialized = false;
        }

        /// <summary>
        /// Opens the device just to read its product name; detail code 101 sets ANeedUpdate.
        /// </summary>
        public bool IsDeviceAvailable(uint AVenderID, uint AProductID, string ADeviceSerialNumber, ref string AStrDeviceName, ref bool ANeedUpdate)
        {
            if (!hasInitialized) return false;
            int detail;
            uint hr = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, ADeviceSerialNumber, 0, 0, null, out detail, 0);
            // S_FALSE counts as opened, just like S_OK; any other result means not available.
            if (hr != HRes.S_OK && hr != HRes.S_FALSE) return false;
            ANeedUpdate = detail == 101;
            var name = new StringBuilder(257);
            if (HIDCtrl.GetProductString(name, 256uL, 0) == HRes.S_OK)
            {
                // On failure the caller's name is left as it was, and the method still returns
                // true.
                AStrDeviceName = name.ToString();
            }
            HIDCtrl.Close(0);
            return true;
        }

        /// <summary>True only when the firmware version was read; name and serial are best effort.</summary>
        public bool GetFirmwareVersionStringEx(uint AVenderID, uint AProductID, ref string AStrFirmwareVersion, ref string AStrDeviceDisplayName, ref string AStrSerialNumber)
        {
            if (!hasInitialized) return false;
            int detail;
            uint hr = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, "", 0, 0, null, out detail, 0);
            if (hr != HRes.S_OK && hr != HRes.S_FALSE) return false;
            bool result = false;
            var param = default(GETDEVICECONTROLPARAM_GetFirmwareVersionString);
            // The unmanaged buffer is sized for the struct and zero-filled from its default value
            // for the library to fill; it is freed below on both paths.
            IntPtr paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, paramPtr, false);
            if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.CTHIDDEVICECONTROLSTATUSPROCMSG_GetFirmwareVersionString, paramPtr, 0) == HRes.S_OK)
            {
                param = (GETDEVICECONTROLPARAM_GetFirmwareVersionString)Marshal.PtrToStructure(paramPtr, typeof(GETDEVICECONTROLPARAM_GetFirmwareVersionString));
                // The fixed char buffer is cut at its first NUL, so padding does not reach the
                // caller.
                AStrFirmwareVersion = new string(param.szFirmwareVersionString).Split('\0')[0];
                result = true;
                var buffer = new StringBuilder(257);
                if (HIDCtrl.GetProductString(buffer, 256uL, 0) == HRes.S_OK) AStrDeviceDisplayName = buffer.ToString();
                if (HIDCtrl.GetSerialNumberString(buffer, 256uL, 0) == HRes.S_OK) AStrSerialNumber = buffer.ToString();
            }
            Marshal.FreeHGlobal(paramPtr);
            HIDCtrl.Close(0);
            return result;
        }

        public void SetCBFnDeviceChange(PFNCBDeviceMonitorCtrl ACBFn)
        {
            // Callbacks accumulate: adding one twice makes it run twice, and none is ever removed
            // here.
            cbDeviceMonitorCtrl += ACBFn;
        }

        private int OnNotify(CTHIDRPANOTIFYPROCMSG msg, IntPtr data, IntPtr userData)
        {
            // Other notice kinds are ignored, and the return value is 0 in every case.
            if (msg == CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceArrival || msg == CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceRemoveComplete)
            {
                var info = (CTHIDDEVICECHANGESTATUS_DeviceInfo)Marshal.PtrToStructure(data, typeof(CTHIDDEVICECHANGESTATUS_DeviceInfo));
                cbDeviceMonitorCtrl?.Invoke(msg == CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceArrival ? 1 : 0, info);
            }
            return 0;
        }
    }
}
