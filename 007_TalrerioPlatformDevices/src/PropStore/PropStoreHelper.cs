/*
 * Reads values from a Core Audio property store and turns the PROPVARIANT into a .NET value by its
 * variant type. Booleans, 32-bit unsigned ints and wide strings come back as such, CLSIDs as
 * braced GUID strings, blobs as a pointer, and any other type as null. A failed GetValue throws
 * PropertyNotFoundException, while a present but empty value returns null, so callers need both a
 * catch and a null check. The static keys pair a GUID with a property id. A name map, filled by
 * the static constructor, serves only the console dump. The two Malcolm helpers fall back to a
 * second key when the first has no value.
 */
using System;
using System.Collections.Generic;
using Talrerio.Platform.CoreAudio.Constants;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.CoreAudio.Structures;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.PropStore
{
    public static class PropStoreHelper
    {
        /// <summary>
        /// Keyed by the format GUID only, so keys that share a GUID but differ in pid share one
        /// name.
        /// </summary>
        static Dictionary<Guid, string> propStoreGuidMap = new Dictionary<Guid, string>();

        // GUID values are taken from CT_CoreAudio.idl
        public static readonly Guid HardwareInfoGuid = new Guid("{b3f8fa53-0004-438e-9003-51a46e139bfc}");
        public static readonly Guid APODefinitionGuid = new Guid("{f1056047-b091-4d85-a5c0-b13d4d8bac57}");
        public static readonly Guid DriverInfoGuid = new Guid("83da6326-97a6-4088-9453-a1923f573b29");

        #region Property Key Definitions
        // Default audio endpoint properties
        public static readonly PROPERTYKEY ChannelMaskPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_PhysicalSpeakers, 0x00000003);
        public static readonly PROPERTYKEY FriendlyNamePropKey = CreatePropKey(PropertyKeys.PKEY_DeviceInterface_FriendlyName, 14);

        // custom audio endpoint properties
        public static readonly PROPERTYKEY APODefinitionRenderPropKey = CreatePropKey(APODefinitionGuid, 0);                        // 0xf1056047 0xb091, 0x4d85, 0xa5, 0xc0, 0xb1, 0x3d, 0x4d, 0x8b, 0xac, 0x57
        public static readonly PROPERTYKEY APODefinitionCapturePropKey = CreatePropKey(APODefinitionGuid, 1);                        // 0xf1056047, 0xb091, 0x4d85, 0xa5, 0xc0, 0xb1, 0x3d, 0x4d, 0x8b, 0xac, 0x57
        // Hardware info contains the revisions of DSP, FW and driver.                  
        public static readonly PROPERTYKEY HardwareInfoPropKey = CreatePropKey(HardwareInfoGuid, 0x00000002);
        /// <summary>
        /// Shares HardwareInfoGuid with HardwareInfoPropKey; only the pid, 6 against 2, tells the
        /// two keys apart.
        /// </summary>
        public static readonly PROPERTYKEY DeviceNamePropKey = CreatePropKey(HardwareInfoGuid, 0x00000006);                        // e.g. E1

        // Main endpoint properties
        public static readonly PROPERTYKEY EndpointFormFactorPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_FormFactor, 0);
        public static readonly PROPERTYKEY ControlPanelPageProviderPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_ControlPanelPageProvider, 1);
        public static readonly PROPERTYKEY AssociationPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_Association, 2);
        public static readonly PROPERTYKEY EndpointGUIDPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_GUID, 0x00000004);
        public static readonly PROPERTYKEY DisableSysFxPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_Disable_SysFx, 0x00000005);
        public static readonly PROPERTYKEY FullRangeSpeakersPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_FullRangeSpeakers, 0x00000006);
        public static readonly PROPERTYKEY SupportsEventDrivenModePropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_Supports_EventDriven_Mode, 0x00000007);
        public static readonly PROPERTYKEY JackSubTypePropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_JackSubType, 0x00000008);
        
        public static readonly PROPERTYKEY DeviceFormatPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEngine_DeviceFormat, 0);
        public static readonly PROPERTYKEY OEMFormatPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEngine_OEMFormat, 3);
        
        // custom GUID sound card driver info
        public static readonly PROPERTYKEY DriverInfoPropKey = CreatePropKey(DriverInfoGuid, 3);

        #endregion

        /// <summary>
        /// Indexer assignment overwrites rather than throws, so listing the same GUID twice keeps
        /// the later name.
        /// </summary>
        static void CreateGuidMap()
        {
            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_Association] = "PKEY_AudioEndpoint_Association";
            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_ControlPanelPageProvider] = "PKEY_AudioEndpoint_ControlPanelPageProvider";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_Disable_SysFx] = "PKEY_AudioEndpoint_Disable_SysFx";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_FormFactor] = "PKEY_AudioEndpoint_FormFactor";
            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_FullRangeSpeakers] = "PKEY_AudioEndpoint_FullRangeSpeakers";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_GUID] = "PKEY_AudioEndpoint_GUID";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_JackSubType] = "PKEY_AudioEndpoint_JackSubType";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_PhysicalSpeakers] = "PKEY_AudioEndpoint_PhysicalSpeakers";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEndpoint_Supports_EventDriven_Mode] = "PKEY_AudioEndpoint_Supports_EventDriven_Mode";

            propStoreGuidMap[PropertyKeys.PKEY_AudioEngine_DeviceFormat] = "PKEY_AudioEngine_DeviceFormat";
            propStoreGuidMap[PropertyKeys.PKEY_AudioEngine_OEMFormat] = "PKEY_AudioEngine_OEMFormat";

            propStoreGuidMap[PropertyKeys.PKEY_DeviceInterface_FriendlyName] = "PKEY_DeviceInterface_FriendlyName";
        }

        /// <summary>
        /// Runs before the first use of any member, so the name map is filled before
        /// EnumeratePropertyStore looks names up.
        /// </summary>
        static PropStoreHelper()
        {
            CreateGuidMap();
        }

        /// <summary>
        /// Prints every property in the store to the console, using the mapped name when the GUID
        /// is known and the GUID string otherwise. The printed "fmid" value is the pid.
        /// GetPropertyValue throws on a failed read, so one unreadable property ends the dump.
        /// </summary>
        public static void EnumeratePropertyStore(ref IPropertyStore propStore)
        {
            // get property count first
            uint propCount;
            propStore.GetCount(out propCount);
            for (uint i = 0; i < propCount; i++)
            {
                PROPERTYKEY propKey;
                // get property key
                propStore.GetAt(i, out propKey);
                // get property value
                var value = GetPropertyValue(propStore, propKey);
                    string propKeyName = propKey.fmtid.ToString();
                    if (propStoreGuidMap.ContainsKey(propKey.fmtid))
                    {
                        propKeyName = propStoreGuidMap[propKey.fmtid];
                    }
                Console.WriteLine("value is {0}, property key name is {1}, fmid is {2}", value, propKeyName, propKey.pid);

            }
        }

        public static object GetPropertyValue(IPropertyStore propertyStore, PROPERTYKEY propertyKey)
        {
            object propertyValue = null;
            PROPVARIANT propVariant = new PROPVARIANT();
            // get the value from the store
            int hresult = propertyStore.GetValue(ref propertyKey, out propVariant);
            // A negative HRESULT is a failure by COM convention, and it becomes an exception so
            // callers can tell a missing key from an empty value.
            if (hresult < 0)
            {
                throw new PropertyNotFoundException(string.Format("Property key {0} not found in the property store", propertyKey));
            }

            var vType = (VarEnum)propVariant.vt;
            // null variant
            if (vType == VarEnum.VT_EMPTY)
                return null;

            // Variant types not listed here leave propertyValue null, so the caller gets null just
            // as for VT_EMPTY.
            switch (vType)
            {
                case VarEnum.VT_BOOL:
                   propertyValue = propVariant.Data.AsBoolean;
                    break;
                case VarEnum.VT_UI4:
                    propertyValue = propVariant.Data.AsUInt32;
                    break;
                case VarEnum.VT_LPWSTR:
                    propertyValue = Marshal.PtrToStringUni(propVariant.Data.AsStringPtr);
                    break;
                case VarEnum.VT_CLSID:
                    // The GUID is read through the pointer field, and format "B" wraps it in
                    // braces.
                    propertyValue = ((Guid)Marshal.PtrToStructure(propVariant.Data.AsStringPtr, typeof(Guid))).ToString("B");
                    break;
                case VarEnum.VT_BLOB:
                    propertyValue = propVariant.Data.AsFormatPtr;
                    break;
            }

            // format property
            if (propertyKey.fmtid == PropertyKeys.PKEY_AudioEngine_DeviceFormat ||
                propertyKey.fmtid == PropertyKeys.PKEY_AudioEngine_OEMFormat)
            {
                var deviceFormat = (WAVEFORMATEX)Marshal.PtrToStructure((IntPtr)propertyValue, typeof(WAVEFORMATEX));
                Console.WriteLine("property pid is {0}, device format is {1}", propertyKey.pid, deviceFormat);
            }
            return propertyValue;
        }

        public static PROPERTYKEY CreatePropKey(Guid guid, int pid)
        {
            PROPERTYKEY propKey = new PROPERTYKEY();
            propKey.fmtid = guid;
            propKey.pid = pid;
            return propKey;
        }

        /// <summary>
        /// Both parts must match; HardwareInfoPropKey and DeviceNamePropKey share a GUID, so this
        /// returns false for them because the pids differ.
        /// </summary>
        public static bool IsEqual(PROPERTYKEY pk1, PROPERTYKEY pk2)
        {
            return pk1.fmtid.Equals(pk2.fmtid) && pk1.pid == pk2.pid;
        }

        /// <summary>
        /// The fallback covers only an empty first value. If the first key is missing from the
        /// store, PropertyNotFoundException leaves this method before the second key is tried.
        /// </summary>
        public static string GetMalcolmCLSID(IPropertyStore propStore)
        {
            string clsid = (string) GetPropertyValue(propStore, CTInternalPropKeys.SoundCoreCLSID);
            if (clsid == null)
            {
                clsid =
                    (string) GetPropertyValue(propStore, CTInternalPropKeys.SoundCoreCLSID2);
            }

            return clsid;
        }

        public static bool IsMalcolmSubEndpoint(IPropertyStore propStore)
        {
            // The "as uint?" also treats a value of any other type as missing, which sends the
            // lookup to the second key.
            uint? isSubEndpoint =
                GetPropertyValue(propStore, CTInternalPropKeys.SoundCoreDualEndpoint) as uint?;
            if (!isSubEndpoint.HasValue)
            {
                isSubEndpoint =
                    GetPropertyValue(propStore, CTInternalPropKeys.SoundCoreDualEndpoint2) as uint?;
            }

            if (!isSubEndpoint.HasValue)
            {
                return false;
            }

            // Only exactly 1 counts as a sub endpoint; for example, 0 or 2 return false. As with
            // the CLSID helper, a missing first key throws instead of falling back.
            return isSubEndpoint == 1;
        }
    }
}
