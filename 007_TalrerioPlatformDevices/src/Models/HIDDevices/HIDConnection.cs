/*
 * Opens a HID device through a library created from a DLL and gives callers access to it until it
 * is closed. The singleton Manager builds units for a device id: it creates the library, asks a
 * new connection to open through it, and returns that connection only if Open succeeds. Open
 * initializes the library and opens the device by its vendor and product id, then raises
 * DeviceUnitAdded. Invoke hands the held library to a caller's function. Close shuts everything
 * down and raises DeviceUnitRemoved, and calling it again does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using CTHIDRpALibrary;
using Talrerio.Platform.Devices.Features.HIDDevices;
using Talrerio.Platform.Devices.Units;

namespace Talrerio.Platform.Devices.Models.HIDDevices
{
    /// <summary>
    /// An open HID device, reached through the HID library; keys read and write through Invoke.
    /// </summary>
    public class HIDConnection : IDeviceUnit
    {
        public class Manager : DeviceUnitManager<HIDConnection>
        {
            private static Manager instance;
            public static Manager Instance
            {
                // The single Manager is created the first time Instance is read.
                get { return instance ?? (instance = new Manager()); }
            }

            private Manager()
            {
            }

            /// <summary>
            /// A missing library or a device that won't open yields an empty list rather than an
            /// exception, since CreateLibrary returns null and Open returns false for null.
            /// </summary>
            protected override List<HIDConnection> CreateDeviceUnits(DeviceId deviceId)
            {
                var deviceUnits = new List<HIDConnection>();
                var connection = new HIDConnection(deviceId);
                if (connection.Open(CreateLibrary()))
                {
                    deviceUnits.Add(connection);
                }
                return deviceUnits;
            }

            private static ICTHIDRpA CreateLibrary()
            {
                Guid clsid = new Guid("335871C5-0D55-4FF6-9CE9-F5A3479F1D1F"), iid = new Guid("66DE3850-3DBF-4FD7-956F-3B0E0A5AD56C");
                IntPtr ptr = IntPtr.Zero;
                try
                {
                    // The DLL is looked up in the application's base directory, so the current
                    // working directory doesn't matter.
                    string lib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CTHIDRpA.dll");
                    // Only a success result produces a library object; any other result falls
                    // through to the final return null.
                    if (CTIntrfuLibrary.CTCreateInstanceEx(ref clsid, IntPtr.Zero, 0u, ref iid, null, null, lib, null, ref ptr) == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                    {
                        return (ICTHIDRpA)Marshal.GetObjectForIUnknown(ptr);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while loading, such as an absent DLL, is logged and reported as
                    // null like any other failure.
                    Logger.Info($"HID library not available: {ex.Message}");
                }
                return null;
            }
        }

        /// <summary>
        /// Non-null only while the connection is open; Invoke and Close both test it.
        /// </summary>
        private ICTHIDRpA hidCtrl;

        public DeviceId DeviceId { get; }

        public event DeviceUnitStateChangedDelegate DeviceUnitStateChangedHandler;

        public HIDConnection(DeviceId deviceId)
        {
            DeviceId = deviceId;
        }

        /// <summary>Opens this device through the given library; false when it is absent.</summary>
        public bool Open(ICTHIDRpA library)
        {
            if (library == null || library.Initialize(65543u, 0) != HRes.S_OK)
            {
                return false;
            }
            int detail;
            uint hr = library.Open((ushort)DeviceId.VendorId, (ushort)DeviceId.ProductId, "", 0, 0, null, out detail, 0);
            // S_FALSE is accepted as opened as well as S_OK; any other result shuts the
            // already-initialized library down before reporting failure.
            if (hr != HRes.S_OK && hr != HRes.S_FALSE)
            {
                library.Shutdown(0);
                return false;
            }
            hidCtrl = library;
            DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitAdded);
            return true;
        }

        /// <summary>Runs a call against the library of this open device.</summary>
        public F Invoke<F>(FunctionGen<F> call)
        {
            if (hidCtrl == null)
            {
                throw new InvalidOperationException("HID connection is closed");
            }
            // The library is passed by ref, so the call can replace the reference this connection
            // holds.
            return call(ref hidCtrl);
        }

        public void Close()
        {
            if (hidCtrl == null) return;
            // Close comes before Shutdown, the reverse of Open's Initialize then Open.
            hidCtrl.Close(0);
            hidCtrl.Shutdown(0);
            hidCtrl = null;
            DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitRemoved);
        }
    }
}
