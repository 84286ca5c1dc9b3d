/*
 * Tracks audio capture endpoints whose audio processing object reports support for the VAD effect
 * node, and tells subscribers when such a microphone appears or goes away. Open must run first,
 * because it creates the device enumerator that every other method uses and registers this object
 * for endpoint notifications; Close unregisters it. InitVADMicList seeds the shared list from the
 * capture endpoints that are active now, and OnDeviceStateChanged keeps the list current after
 * that. Both paths judge a device through ProcessNewEndpoint, which reads the endpoint's property
 * store and asks its capture processing object about the effect.
 */
using Talrerio.Platform.CoreAudio.Classes;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Enumerations.Flags;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VarEnum = System.Runtime.InteropServices.VarEnum;

namespace Talrerio.VADMonitor.MicDetect {
    /// <summary>
    /// Identity of one detected microphone: the endpoint ID string that the enumerator and
    /// notifications use, plus its friendly name.
    /// </summary>
    public class EndpointInfo {
        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Renders as the name, a space, then the ID.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + Id;
        }
    }

    //this is a full HRESULTS listing https://msdn.microsoft.com/en-us/library/windows/desktop/ee719770(v=vs.85).aspx
    public class HRes {
        /// <summary>
        /// Status codes compared against COM call results; callers cast each result to uint first,
        /// so the comparison is against these unsigned values.
        /// </summary>
        public static uint S_OK = 0x00000000;
        public static uint S_FALSE = 0x00000001;
        public static uint E_PENDING = 0x8000000A;
        public static uint E_FAIL = 0x80004005;
        public static uint E_NOINTERFACE = 0x80004002; // QueryInterface
        public static uint E_HANDLE = 0x80070006;    // Bad/Null handle
        public static uint E_INVALIDARG = 0x80070057; // One or more arguments are invalid.
        public static uint E_OUTOFMEMORY = 0x8007000E; // Failed to allocate necessary memory
        public static uint CO_E_NOT_SUPPORTED = 0x80004021;
    }

    public class MicDetector : IMMNotificationClient {
        private IMMDeviceEnumerator DeviceEnumerator;

        /// <summary>
        /// Handlers receive whether a microphone was added (true) or removed (false), the endpoint
        /// ID involved, and a copy of the list after the change.
        /// </summary>
        public delegate void VADMicEventDelegate(bool isAdded, String endpointId, List<EndpointInfo> vadMics);
        public event VADMicEventDelegate VADMicEventHandler;

        /// <summary>
        /// Endpoints judged to be VAD microphones; InitVADMicList fills it and OnDeviceStateChanged
        /// updates it here.
        /// </summary>
        private List<EndpointInfo> vadMicList = new List<EndpointInfo>();

        public MicDetector()
        {
        }

        public void Open()
        {
            // Created here rather than in the constructor, so no method that touches
            // DeviceEnumerator may run before Open.
            DeviceEnumerator = new MMDeviceEnumerator();
            // From here on the enumerator calls the IMMNotificationClient methods below when
            // endpoints change.
            DeviceEnumerator.RegisterEndpointNotificationCallback(this);
        }

        public void Close()
        {
            DeviceEnumerator.UnregisterEndpointNotificationCallback(this);
        }

        public List<EndpointInfo> InitVADMicList()
        {
            //scan existing endpoint
            uint deviceCount;
            IMMDevice device = null;
            IMMDeviceCollection pDevices;

            // The state mask is Active alone, so disabled, unplugged or absent devices are not
            // scanned; such a device is only considered later if OnDeviceStateChanged reports it
            // becoming Active.
            if ((uint)DeviceEnumerator.EnumAudioEndpoints(EDataFlow.eCapture, (uint)DeviceState.Active, out pDevices) == HRes.S_OK) {
                if ((uint)pDevices.GetCount(out deviceCount) == HRes.S_OK) {
                    for (uint i = 0; i < deviceCount; i++) {
                        // An item that fails to load is skipped, and the loop moves on to the next
                        // index.
                        if ((uint)pDevices.Item(i, out device) == HRes.S_OK) {
                            var endpoint = ProcessNewEndpoint(device);
                            if (endpoint != null)
                                vadMicList.Add(endpoint);

                            // Each device is released as soon as it has been probed; the
                            // EndpointInfo kept for it holds only strings, not the COM object.
                            Marshal.ReleaseComObject(device);
                        }
                    }
                }
            }

            // A copy is returned, so callers can't change the tracked list through it; matches are
            // appended to whatever the list already holds.
            return new List<EndpointInfo>(vadMicList);
        }

        /// <summary>
        /// Returns the ID of the default capture endpoint for the given role, or null when there is none.
        /// </summary>
        public string GetDefaultCaptureEndpoint(ERole role)
        {
            IMMDevice device;
            if ((uint)DeviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, role, out device) != HRes.S_OK)
                return null;
            string id;
            device.GetId(out id);
            // Released once the ID string has been read; only the string leaves this method.
            Marshal.ReleaseComObject(device);
            return id;
        }

        /// <summary>
        /// Converts one property store entry into a managed value by its variant type: VT_BOOL to
        /// bool, VT_UI4 to uint, VT_LPWSTR to string, VT_CLSID to a braced GUID string and VT_BLOB
        /// to the raw pointer field; an empty entry or any other type gives null.
        /// </summary>
        private static object GetPropertyValue(IPropertyStore propertyStore,
                                               PROPERTYKEY propertyKey)
        {
            object value = null;
            PROPVARIANT propVariant = new PROPVARIANT();
            propertyStore.GetValue(ref propertyKey, out propVariant);

            VarEnum varEnum = (VarEnum)propVariant.vt;
            if (varEnum == VarEnum.VT_EMPTY)
                return value;

            switch (varEnum) {
            case VarEnum.VT_BOOL:
                value = propVariant.Data.AsBoolean;
                break;

            case VarEnum.VT_UI4:
                value = propVariant.Data.AsUInt32;
                break;

            case VarEnum.VT_LPWSTR:
                value = Marshal.PtrToStringUni(propVariant.Data.AsStringPtr);
                break;

            case VarEnum.VT_CLSID:
                // The "B" format puts braces around the hyphenated digits, and ProcessNewEndpoint
                // parses this string back with new Guid before creating the processing object.
                value = ((Guid)Marshal.PtrToStructure(propVariant.Data.AsStringPtr, typeof(Guid))).ToString("B");
                break;

            case VarEnum.VT_BLOB:
                value = propVariant.Data.AsFormatPtr;
                break;
            }

            return value;
        }

        /// <summary>
        /// Looks up an endpoint by the ID that a notification carries and applies the same test as
        /// the scan; a failed lookup gives null, which callers treat as not a VAD microphone.
        /// </summary>
        private EndpointInfo ProcessNewEndpoint(string endpointId)
        {
            IMMDevice mmDevice;
            if (DeviceEnumerator.GetDevice(endpointId, out mmDevice) == HRes.S_OK) {
                return ProcessNewEndpoint(mmDevice);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Endpoint state bits: InitVADMicList passes Active as the enumeration mask, and
        /// OnDeviceStateChanged compares the reported state with it for equality.
        /// </summary>
        [Flags]
        public enum DeviceState : uint {
            Active = 0x00000001,
            Disabled = 0x00000002,
            NotPresent = 0x00000004,
            Unplugged = 0x00000008,
            All = Active | Disabled | NotPresent | Unplugged
        };

        public enum EAudioDeviceRole {
            Default,
            Communications
        }

        /// <summary>
        /// Ordinals follow declaration order, so Microphone is 4, the value the form factor
        /// property is compared against.
        /// </summary>
        public enum EEndpointFormFactor {
            RemoteNetworkDevice,
            Speakers,
            LineLevel,
            Headphones,
            Microphone,
            Headset,
            Handset,
            UnknownDigitalPassthrough,
            SPDIF,
            DigitalAudioDisplayDevice,
            UnknownFormFactor
        }

        private EndpointInfo ProcessNewEndpoint(IMMDevice mmDevice)
        {
            EndpointInfo endpoint = null;
            string endpointId;
            IPropertyStore propertyStore;

            if (mmDevice.GetId(out endpointId) == HRes.S_OK) {
                if (mmDevice.OpenPropertyStore((uint)StorageAccessMode.Read, out propertyStore) == HRes.S_OK) {
                    string endpointName = (string)GetPropertyValue(propertyStore, PropertyKey.DeviceNamePropKey);
                    // Cast with as, so a missing property or one not stored as VT_UI4 gives null;
                    // null never equals Microphone, and the endpoint is rejected.
                    uint? formFactor = GetPropertyValue(propertyStore, PropertyKey.EndpointFormFactorPropKey) as uint?;
                    if (formFactor == (uint)EEndpointFormFactor.Microphone) {
                        // The CLSID of the capture processing object, as a braced string; without
                        // it the endpoint can't be queried and is rejected.
                        string apoClsidStr = (string)GetPropertyValue(propertyStore, PropertyKey.APODefinitionCapturePropKey);
                        if (apoClsidStr != null) {
                            EfxNodeInfo.IAPOInfo apoInfo = null;
                            try {
                                // Creates the COM class from its CLSID; a malformed GUID string,
                                // an unregistered class or a missing interface throws, the
                                // exception is caught below, and endpoint stays null.
                                apoInfo = (EfxNodeInfo.IAPOInfo)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(apoClsidStr)));
                                EfxNodeInfo.__tagQUERY_EFFECT_STRUCT[] apoQueryInfo = new EfxNodeInfo.__tagQUERY_EFFECT_STRUCT[1];
                                // The query asks about exactly one effect, the VAD node type, and
                                // fills IsSupported in this single element.
                                apoQueryInfo[0].EffectNodeType = EfxNodeInfo.AUDIO_ARCH_NODE.NODE_VAD_AUD_CHID;

                                apoInfo.QuerySupportedEffectList(endpointId, 0, 1, ref apoQueryInfo[0]);
                                // Only a value of exactly 1 marks the endpoint as a VAD
                                // microphone.
                                if (apoQueryInfo[0].IsSupported == 1) {
                                    endpoint = new EndpointInfo() {
                                        Id = endpointId,
                                        Name = endpointName
                                    };
                                }
                            } catch (Exception) {
                            } finally {
                                // Runs on both success and failure, so the processing object is
                                // released in every case where it was created.
                                if (apoInfo != null) {
                                    Marshal.ReleaseComObject(apoInfo);
                                }
                            }
                        }
                    }

                    Marshal.ReleaseComObject(propertyStore);
                }
            }

            return endpoint;
        }

        /// <summary>
        /// Handles two transitions: a tracked microphone leaving Active is removed and reported as
        /// removed, and an untracked device entering Active is probed and, if it passes, added and
        /// reported. For example, a tracked microphone reported with state 8 (Unplugged) is
        /// dropped, while a tracked one reported Active again, or an untracked one going inactive,
        /// changes nothing.
        /// </summary>
        public void OnDeviceStateChanged(string deviceId, uint newState)
        {
            var index = vadMicList.FindIndex(m => m.Id == deviceId);
            if (index != -1 && newState != (uint)DeviceState.Active) {
                vadMicList.RemoveAt(index);
                // Handlers get a copy, so the list they hold won't change under them.
                VADMicEventHandler?.Invoke(false, deviceId, new List<EndpointInfo>(vadMicList));
            } else if (index == -1 && newState == (uint)DeviceState.Active) {
                //check if it is VAD MIC
                var endpoint = ProcessNewEndpoint(deviceId);
                if (endpoint != null) {
                    vadMicList.Add(endpoint);
                    VADMicEventHandler?.Invoke(true, deviceId, new List<EndpointInfo>(vadMicList));
                }
            }
        }

        /// <summary>
        /// Arrival alone changes nothing; the list only grows through OnDeviceStateChanged.
        /// </summary>
        public void OnDeviceAdded(string deviceId)
        {
        }

        public void OnDeviceRemoved(string deviceId)
        {
        }

        public void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
        {
        }

        public void OnPropertyValueChanged(string deviceId, PROPERTYKEY propertyKey)
        {
        }

        /// <summary>
        /// Returns the tracked list itself rather than a copy, unlike InitVADMicList and the event
        /// arguments.
        /// </summary>
        public List<EndpointInfo> GetVADMicList()
        {
            return vadMicList;
        }
    }
}
