/*
 * Drives DeviceManager's private HandleAdding for fake Core Audio endpoints, the way a device
 * arrival would, and checks grouping, naming, form factor and endpoint type, plus one
 * SoundCoreRepository write. Manager builds a DeviceManager without running its constructor and
 * fills its fields, including a real DefaultDeviceEndpointFactory whose SoundCore initializer is
 * redirected to the given SoundCoreStandIn. Endpoint answers IMMDevice, IMMEndpoint and
 * IPropertyStore calls from a dictionary keyed by PROPERTYKEY text, and Enumerator serves those
 * endpoints by id only. Each test calls HandleAdding once per endpoint id, in array order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PropStore;
using VellaZa.SoundCore;
using Xunit;

namespace Talrerio.Platform.Devices.Tests
{
    /// <summary>
    /// Core Audio endpoints made here go through DefaultDeviceEndpointFactory and DeviceManager's
    /// adding path, as a device arrival does; the sound engine is the VellaZa.SoundCore stand-in.
    /// </summary>
    public class EndpointDiscoveryTests
    {
        /// <summary>
        /// These flags reach non-public instance members only; static members and private members
        /// of base classes are not found with them.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Endpoints carrying AE5 are expected to be recognized and grouped onto one device, while
        /// the endpoint carrying Unknown is expected to be kept out.
        /// </summary>
        private const string AE5 = @"{1}.HDAUDIO\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020051&REV_1001\4&2c3e8d5&0&0001";
        private const string Unknown = @"{1}.HDAUDIO\FUNC_01&VEN_10EC&DEV_0887&SUBSYS_10438445&REV_1003\4&1f0a2b&0&0001";

        [Fact]
        public void SoundCoreEndpointsBecomeOneDeviceAndUnknownHardwareIsNotAdded()
        {
            // The two AE5 endpoints share one hardware-info string, and the third endpoint has a
            // different one.
            var endpoints = new[]
            {
                new Endpoint("{0.0.0.00000000}.{ae5-speakers}", EDataFlow.eRender, "Speakers (Sound Blaster AE-5)", EndpointFormFactor.Speakers, AE5),
                new Endpoint("{0.0.1.00000000}.{ae5-microphone}", EDataFlow.eCapture, "Microphone (Sound Blaster AE-5)", EndpointFormFactor.Microphone, AE5),
                new Endpoint("{0.0.0.00000000}.{onboard}", EDataFlow.eRender, "Speakers (Onboard Audio)", EndpointFormFactor.Speakers, Unknown),
            };
            DeviceManager manager = Manager(endpoints, new SoundCoreStandIn());
            var events = new List<DeviceEvent>();
            manager.DeviceEventHandler += events.Add;

            foreach (var endpoint in endpoints)
            {
                // Order matters: render is added before capture, and the flow order asserted below
                // follows it.
                typeof(DeviceManager).GetMethod("HandleAdding", Private).Invoke(manager, new object[] { endpoint.Id });
            }

            var device = Assert.Single(manager.DiscoveredDevices);
            Assert.Equal("AE5", device.DeviceName);
            // Only one DeviceAdded event is expected, so the second AE5 endpoint must join the
            // existing device instead of creating a new one.
            Assert.Equal(DeviceEventType.DeviceAdded, Assert.Single(events).EventType);
            Assert.Same(device, events[0].Device);
            Assert.Equal(new[] { EDataFlow.eRender, EDataFlow.eCapture }, device.DeviceEndpoints.Select(ep => ep.DataFlow).ToArray());
            Assert.All(device.DeviceEndpoints, ep => Assert.Equal(Features.DeviceEndpointType.SoundCore, ep.DeviceEndpointType));
            // Enumerator fails every default query, so the capture default can only come from the
            // manager's fallback to the discovered capture endpoint.
            Assert.Same(device.DeviceEndpoints[1], manager.GetDefaultCaptureEndpoint());
            // The unknown endpoint is still recorded in the mixer map, with IsSupported false, but
            // never enters DiscoveredDeviceEndpoints.
            Assert.False(manager.MixerDiscoveredDeviceEndpoints[endpoints[2].Id].IsSupported);
            Assert.DoesNotContain(manager.DiscoveredDeviceEndpoints, ep => ep.DeviceEndpointId == endpoints[2].Id);
        }

        [Fact]
        public void EndpointNameWithoutClosingBracketIsStillAdded()
        {
            // The closing parenthesis is missing, yet the short name and adapter name are still
            // expected to split at the opening one.
            var endpoint = new Endpoint("{0.0.0.00000000}.{ae5-speakers}", EDataFlow.eRender, "Speakers (Sound Blaster AE-5", EndpointFormFactor.Speakers, AE5);
            DeviceManager manager = Manager(new[] { endpoint }, new SoundCoreStandIn());

            typeof(DeviceManager).GetMethod("HandleAdding", Private).Invoke(manager, new object[] { endpoint.Id });

            var added = Assert.Single(Assert.Single(manager.DiscoveredDevices).DeviceEndpoints);
            Assert.Equal("Speakers", added.DeviceEndpointFriendlyNameShort);
            Assert.Equal("Sound Blaster AE-5", added.AdapterFriendlyName);
        }

        [Fact]
        public void EndpointWithoutFormFactorValueIsAddedAsUnknownFormFactor()
        {
            var endpoint = new Endpoint("{0.0.0.00000000}.{ae5-speakers}", EDataFlow.eRender, "Speakers (Sound Blaster AE-5)", EndpointFormFactor.Speakers, AE5);
            // With the key removed, GetValue returns an empty PROPVARIANT (vt 0) with success, and
            // the endpoint is expected to fall back to UnknownFormFactor.
            endpoint.properties.Remove(PropStoreHelper.EndpointFormFactorPropKey.ToString());
            DeviceManager manager = Manager(new[] { endpoint }, new SoundCoreStandIn());

            typeof(DeviceManager).GetMethod("HandleAdding", Private).Invoke(manager, new object[] { endpoint.Id });

            var added = Assert.Single(Assert.Single(manager.DiscoveredDevices).DeviceEndpoints);
            Assert.Equal(EndpointFormFactor.UnknownFormFactor, added.EndpointFormFactor);
        }

        [Fact]
        public void EndpointWithSoundCoreClsidOfClsidTypeIsASoundCoreEndpoint()
        {
            var endpoint = new Endpoint("{0.0.0.00000000}.{ae5-speakers}", EDataFlow.eRender, "Speakers (Sound Blaster AE-5)", EndpointFormFactor.Speakers, AE5);
            // The same CLSID is stored as a Guid rather than as text, so the property store
            // reports it as VT_CLSID instead of VT_LPWSTR.
            endpoint.properties[CTInternalPropKeys.SoundCoreCLSID.ToString()] = new Guid("6A4D2F0E-3C8B-4B5A-9E21-0F3C5D7A8B90");
            DeviceManager manager = Manager(new[] { endpoint }, new SoundCoreStandIn());

            typeof(DeviceManager).GetMethod("HandleAdding", Private).Invoke(manager, new object[] { endpoint.Id });

            var added = Assert.Single(Assert.Single(manager.DiscoveredDevices).DeviceEndpoints);
            Assert.Equal(Features.DeviceEndpointType.SoundCore, added.DeviceEndpointType);
        }

        [Fact]
        public void Eax3FlagsWriteLeavesReverbLevel()
        {
            var repo = new SoundCoreRepository(new SoundCoreStandIn(), default(VellaZa._etContext), null);

            repo.SetValue(repo.GetKey("Eax3ReverbEffectParameterId"), 7u);
            // The flags write comes after the reverb write, and the reverb level of 7 is expected
            // to survive it.
            repo.SetValue(repo.GetKey("Eax3FlagsParameterId"), 0x3FUL);

            Assert.Equal(7u, repo.GetValue<uint>(repo.GetKey("Eax3ReverbEffectParameterId")));
        }

        /// <summary>A manager as its constructor and Refresh leave it, over the given endpoints.</summary>
        private static DeviceManager Manager(Endpoint[] endpoints, SoundCoreStandIn engine)
        {
            var factory = new DefaultDeviceEndpointFactory();
            // The initializer list is a non-public property and is edited in place through IList.
            var initializers = (System.Collections.IList)typeof(DefaultDeviceEndpointFactory).GetProperty("DeviceRepositoryInitializers", Private).GetValue(factory);
            // The HID unit manager needs WPF's Application, which Mono does not have.
            initializers.RemoveAt(initializers.Count - 1);
            // Single throws if no initializer, or more than one, has this type name.
            var soundCore = initializers.Cast<object>().Single(i => i.GetType().Name == "SoundCoreDeviceRepositoryInitializer");
            // The delegate ignores the CLSID it is given, so every SoundCore endpoint in the test
            // gets the same engine.
            soundCore.GetType().GetProperty("CreateSoundCore", Private).SetValue(soundCore, new Func<Guid, object>(clsid => engine));

            // Every collection starts empty, so anything discovered comes from HandleAdding alone.
            var manager = (DeviceManager)FormatterServices.GetUninitializedObject(typeof(DeviceManager));
            Set(manager, "deviceEnumerator", new Enumerator(endpoints));
            Set(manager, "DeviceEndpointFactory", factory);
            Set(manager, "DualEndpoint", new DefaultDualEndpoint());
            Set(manager, "DeviceEndpointGrouper", new DefaultDeviceEndpointGrouper());
            Set(manager, "EndpointHardwareInfoGrouper", new DeviceEndpointHardwareInfoGrouper());
            Set(manager, "EndpointsWithoutDriver", new List<DeviceEndpoint>());
            Set(manager, "DiscoveredDeviceEndpoints", new List<DeviceEndpoint>());
            Set(manager, "DiscoveredDevices", new List<Device>());
            Set(manager, "DevicesWithoutDriver", new List<Device>());
            Set(manager, "MixerDiscoveredDeviceEndpoints", new ConcurrentDictionary<string, DeviceEndpoint>());
            return manager;
        }

        /// <summary>
        /// The named field is tried first, then the compiler-generated backing field of an
        /// auto-property with that name. If neither exists, SetValue is called on null and throws
        /// NullReferenceException.
        /// </summary>
        private static void Set(object target, string name, object value) =>
            (target.GetType().GetField(name, Private) ?? target.GetType().GetField("<" + name + ">k__BackingField", Private)).SetValue(target, value);

        /// <summary>An active endpoint and its property store (a Guid reads as a CLSID); a missing property reads as empty.</summary>
        private class Endpoint : IMMDevice, IMMEndpoint, IPropertyStore
        {
            private readonly EDataFlow dataFlow;
            /// <summary>
            /// Keys are PROPERTYKEY.ToString() text. The field is internal so tests can add,
            /// replace or remove entries after construction.
            /// </summary>
            internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

            public string Id { get; }

            public Endpoint(string id, EDataFlow dataFlow, string friendlyName, EndpointFormFactor formFactor, string hardwareInfo)
            {
                Id = id;
                this.dataFlow = dataFlow;
                properties[PropStoreHelper.FriendlyNamePropKey.ToString()] = friendlyName;
                properties[PropStoreHelper.DeviceNamePropKey.ToString()] = friendlyName;
                properties[PropStoreHelper.EndpointFormFactorPropKey.ToString()] = (uint)formFactor;
                properties[PropStoreHelper.HardwareInfoPropKey.ToString()] = hardwareInfo;
                // The CLSID is stored as text by default, so it reads back as VT_LPWSTR.
                properties[CTInternalPropKeys.SoundCoreCLSID.ToString()] = "{6A4D2F0E-3C8B-4B5A-9E21-0F3C5D7A8B90}";
            }

            public int Activate(Guid interfaceId, uint classContext, IntPtr activationParams, out object instancePtr) => throw new NotSupportedException();
            /// <summary>
            /// The endpoint serves as its own property store.
            /// </summary>
            public int OpenPropertyStore(uint accessMode, out IPropertyStore store) { store = this; return 0; }
            public int GetId(out string strId) { strId = Id; return 0; }
            /// <summary>
            /// Every endpoint reports itself as active.
            /// </summary>
            public int GetState(out uint deviceState) { deviceState = (uint)DeviceState.Active; return 0; }
            public int GetDataFlow(out EDataFlow flow) { flow = dataFlow; return 0; }
            public int GetCount(out uint propertyCount) { propertyCount = (uint)properties.Count; return 0; }
            public int GetAt(uint propertyIndex, out PROPERTYKEY key) => throw new NotSupportedException();

            /// <summary>
            /// A missing key leaves the default PROPVARIANT with vt 0 and still returns success,
            /// which is how absent properties read as empty.
            /// </summary>
            public int GetValue(ref PROPERTYKEY key, out PROPVARIANT value)
            {
                value = new PROPVARIANT();
                object v;
                if (properties.TryGetValue(key.ToString(), out v))
                {
                    var text = v as string;
                    // Strings map to VT_LPWSTR and Guids to VT_CLSID; anything else is unboxed as
                    // uint for VT_UI4, so a stored int or enum would throw InvalidCastException.
                    value.vt = (ushort)(text != null ? VarEnum.VT_LPWSTR : v is Guid ? VarEnum.VT_CLSID : VarEnum.VT_UI4);
                    // Text is copied to unmanaged memory. A Guid is copied into a freshly
                    // allocated 16-byte block, whose pointer goes into the same union slot.
                    if (text != null) value.Data.AsStringPtr = Marshal.StringToHGlobalUni(text);
                    else if (v is Guid) Marshal.StructureToPtr(v, value.Data.AsStringPtr = Marshal.AllocHGlobal(16), false);
                    else value.Data.AsUInt32 = (uint)v;
                }
                return 0;
            }
        }

        private class Enumerator : IMMDeviceEnumerator
        {
            private const int NotFound = unchecked((int)0x80070490);
            private readonly Endpoint[] endpoints;

            public Enumerator(Endpoint[] endpoints) { this.endpoints = endpoints; }

            /// <summary>
            /// Enumeration and default lookups always fail, so the manager can reach an endpoint
            /// only through GetDevice with an id given to HandleAdding.
            /// </summary>
            public int EnumAudioEndpoints(EDataFlow dataFlow, uint stateMask, out IMMDeviceCollection devices) { devices = null; return NotFound; }
            public int GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role, out IMMDevice endpoint) { endpoint = null; return NotFound; }
            /// <summary>
            /// GetDevice searches by exact id; an unknown id yields null together with NotFound.
            /// </summary>
            public int GetDevice(string id, out IMMDevice device) { device = endpoints.FirstOrDefault(e => e.Id == id); return device == null ? NotFound : 0; }
            public int RegisterEndpointNotificationCallback(IMMNotificationClient client) => 0;
            public int UnregisterEndpointNotificationCallback(IMMNotificationClient client) => 0;
        }
    }
}
