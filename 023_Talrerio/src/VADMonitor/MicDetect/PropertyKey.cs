/*
 * Builds the property keys, each a format GUID plus a property ID, that MicDetector uses to read
 * an endpoint's form factor, device name and capture processing object CLSID from its property
 * store.
 */
using Talrerio.Platform.CoreAudio.Constants;
using Talrerio.Platform.CoreAudio.Externals;
using System;

namespace Talrerio.VADMonitor.MicDetect {
    public class PropertyKey {
        public static readonly Guid HardwareInfoGuid = new Guid("b3f8fa53-0004-438e-9003-51a46e139bfc");
        public static readonly Guid APODefinitionGuid = new Guid("f1056047-b091-4d85-a5c0-b13d4d8bac57");
        public static readonly PROPERTYKEY EndpointFormFactorPropKey = CreatePropKey(PropertyKeys.PKEY_AudioEndpoint_FormFactor, 0);
        public static readonly PROPERTYKEY DeviceNamePropKey = CreatePropKey(HardwareInfoGuid, 6);
        public static readonly PROPERTYKEY APODefinitionCapturePropKey = CreatePropKey(APODefinitionGuid, 1);

        /// <summary>
        /// Pairs a format GUID with a property ID, storing the pid as given.
        /// </summary>
        public static PROPERTYKEY CreatePropKey(Guid guid, int pid)
        {
            return new PROPERTYKEY() {
                fmtid = guid,
                pid = pid
            };
        }
    }
}
