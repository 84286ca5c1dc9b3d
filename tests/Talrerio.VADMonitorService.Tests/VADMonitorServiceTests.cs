/*
 * Tests the VAD monitor service and its parts without Core Audio. OnStart and OnStop are called by
 * reflection to check that the detector and monitor fields are set and then cleared. MicDetector's
 * tracked list and its events are driven by direct state-change calls. A fake enumerator and a
 * property store take the place of the COM objects. CTVADMon is checked to return
 * ERROR_INVALID_PARAMETER when its library is not loaded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.VADMonitor.Library;
using Talrerio.VADMonitor.MicDetect;
using Talrerio.VADMonitor.Utils;
using Xunit;

namespace Talrerio.VADMonitorService.Tests
{
    public class VADMonitorServiceTests
    {
        /// <summary>
        /// Reads a private instance field by name, so the tests can see what the service holds.
        /// </summary>
        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// OnStart and OnStop are protected members of ServiceBase, so they are looked up on
        /// ServiceBase and invoked by reflection.
        /// </summary>
        private static void Call(ServiceBase service, string method, params object[] args) =>
            typeof(ServiceBase).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);

        [Fact]
        public void StartCreatesDetectorAndMonitorAndStopReleasesThem()
        {
            var service = new VADMonitorService();

            // The service host calls OnStart and OnStop; there is no Core Audio here.
            Call(service, "OnStart", new object[] { new string[0] });
            Assert.IsType<MicDetector>(Field(service, "micDetector"));
            Assert.IsType<CTVADMon>(Field(service, "vadMon"));

            // After OnStop, both fields are null, so the detector and monitor are released rather
            // than kept.
            Call(service, "OnStop");
            Assert.Null(Field(service, "micDetector"));
            Assert.Null(Field(service, "vadMon"));
        }

        [Fact]
        public void TrackedMicLeavingActiveIsRemovedAndReported()
        {
            var detector = new MicDetector();
            detector.GetVADMicList().Add(new EndpointInfo { Id = "mic1", Name = "Mic 1" });
            detector.GetVADMicList().Add(new EndpointInfo { Id = "mic2", Name = "Mic 2" });
            var events = new List<Tuple<bool, string, List<EndpointInfo>>>();
            detector.VADMicEventHandler += (added, id, mics) => events.Add(Tuple.Create(added, id, mics));

            // NotPresent for tracked mic1 is a transition that removes it.
            detector.OnDeviceStateChanged("mic1", 0x4 /* NotPresent */);

            Assert.Equal(new[] { "mic2" }, detector.GetVADMicList().ConvertAll(m => m.Id));
            // One event: added is false, the id is mic1, and the list holds the mics left.
            var e = Assert.Single(events);
            Assert.False(e.Item1);
            Assert.Equal("mic1", e.Item2);
            Assert.Equal(new[] { "mic2" }, e.Item3.ConvertAll(m => m.Id));
            // The event carries a copy of the list, so a handler that changes it does not touch
            // the detector's own list.
            Assert.NotSame(detector.GetVADMicList(), e.Item3);
        }

        [Fact]
        public void OtherTransitionsChangeNothing()
        {
            var detector = new MicDetector();
            detector.GetVADMicList().Add(new EndpointInfo { Id = "mic1" });
            int events = 0;
            detector.VADMicEventHandler += (added, id, mics) => events++;

            // Becoming active again, or unplugging an untracked id, leaves the list alone and
            // raises no event.
            detector.OnDeviceStateChanged("mic1", 0x1 /* Active again */);
            detector.OnDeviceStateChanged("other", 0x8 /* Unplugged, never tracked */);

            Assert.Single(detector.GetVADMicList());
            Assert.Equal(0, events);
        }

        // Core Audio with no capture device: the default lookup fails with E_NOTFOUND.
        private class NoMicEnumerator : IMMDeviceEnumerator
        {
            /// <summary>
            /// Non-zero results report failure, and only the default lookup returns the specific
            /// not-found code.
            /// </summary>
            public int EnumAudioEndpoints(EDataFlow dataFlow, uint stateMask, out IMMDeviceCollection devices) { devices = null; return 1; }
            public int GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role, out IMMDevice endpoint) { endpoint = null; return unchecked((int)0x80070490); }
            public int GetDevice(string id, out IMMDevice device) { device = null; return 1; }
            public int RegisterEndpointNotificationCallback(IMMNotificationClient client) => 0;
            public int UnregisterEndpointNotificationCallback(IMMNotificationClient client) => 0;
        }

        [Fact]
        public void NoDefaultCaptureEndpointWithoutACaptureDevice()
        {
            var detector = new MicDetector();
            // DeviceEnumerator is private, and replacing it points the detector at the fake.
            typeof(MicDetector).GetField("DeviceEnumerator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(detector, new NoMicEnumerator());
            // The failed lookup gives null rather than an exception.
            Assert.Null(detector.GetDefaultCaptureEndpoint(ERole.eCommunications));
        }

        [Fact]
        public void MonitorRefusesLibraryThatIsNotBesideTheProcessAndTrusted()
        {
            var monitor = new CTVADMon();
            // Without its library, the monitor answers calls with ERROR_INVALID_PARAMETER.
            Assert.Equal(CTVADMon.ERROR_INVALID_PARAMETER, monitor.OpenMaster("mic1", null));
            Assert.Equal(CTVADMon.ERROR_INVALID_PARAMETER, monitor.CloseAllMasters());
            Assert.False(SignatureCheckUtil.CheckSignature("/nonexistent/CTVADMon.dll"));
        }

        private class PropertyStore : IPropertyStore
        {
            /// <summary>
            /// Values are keyed by pid alone, and GetValue ignores the key's format id. A missing
            /// pid still returns success with a default PROPVARIANT.
            /// </summary>
            public readonly Dictionary<int, PROPVARIANT> Values = new Dictionary<int, PROPVARIANT>();
            public int GetCount(out uint count) { count = (uint)Values.Count; return 0; }
            public int GetAt(uint index, out PROPERTYKEY key) { key = default(PROPERTYKEY); return 1; }
            public int GetValue(ref PROPERTYKEY key, out PROPVARIANT value)
            {
                Values.TryGetValue(key.pid, out value);
                return 0;
            }
        }

        [Fact]
        public void PropertyValuesConvertByVariantType()
        {
            var store = new PropertyStore();
            var flag = new PROPVARIANT { vt = (ushort)VarEnum.VT_BOOL };
            // In VT_BOOL, true is stored as -1 (VARIANT_TRUE).
            flag.Data.AsShort = -1;
            var number = new PROPVARIANT { vt = (ushort)VarEnum.VT_UI4 };
            number.Data.AsUInt32 = 4;
            var text = new PROPVARIANT { vt = (ushort)VarEnum.VT_LPWSTR };
            // The string is allocated in COM task memory and freed in finally.
            text.Data.AsStringPtr = Marshal.StringToCoTaskMemUni("Microphone");
            store.Values[1] = flag;
            store.Values[2] = number;
            store.Values[3] = text;
            var get = typeof(MicDetector).GetMethod("GetPropertyValue", BindingFlags.NonPublic | BindingFlags.Static);
            // Keys use an empty Guid, which the store ignores.
            Func<int, object> read = pid => get.Invoke(null, new object[] { store, PropertyKey.CreatePropKey(Guid.Empty, pid) });

            try
            {
                Assert.Equal(true, read(1));
                Assert.Equal(4u, read(2));
                Assert.Equal("Microphone", read(3));
                // Pid 4 is absent, so its empty variant converts to null.
                Assert.Null(read(4));
            }
            finally
            {
                Marshal.FreeCoTaskMem(text.Data.AsStringPtr);
            }
        }
    }
}
