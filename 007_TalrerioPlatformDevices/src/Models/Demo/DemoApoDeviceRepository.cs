/*
 * In-memory device repository for demo endpoints. Values written through keys sit in a dictionary
 * and come back on later reads of the same key. Property-key writes, speaker-config writes and
 * disposal do nothing. Every key reads as present and every feature as supported, speaker-config
 * reads return a fixed value, and keys are built by the shared APO key factory.
 */
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Apo;
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Models.Demo
{
    class DemoApoDeviceRepository : IDeviceRepository
    {
        /// <summary>
        /// Maps a type to a value for that type; filled once by the static constructor before any
        /// instance exists.
        /// </summary>
        private static Dictionary<Type, object> propStoreGetDict;

        /// <summary>Values written through keys, returned by later reads of the same key.</summary>
        private readonly Dictionary<IDeviceRepositoryKey, object> values = new Dictionary<IDeviceRepositoryKey, object>();

        static DemoApoDeviceRepository ()
        {
            propStoreGetDict = new Dictionary<Type, object>();
            propStoreGetDict[typeof(float)] = 0f;
            propStoreGetDict[typeof(bool)] = true;
            propStoreGetDict[typeof(double)] = 0d;
            propStoreGetDict[typeof(int)] = 0;
            propStoreGetDict[typeof(uint)] = 0;
            propStoreGetDict[typeof(ulong)] = 0;
            propStoreGetDict[typeof(long)] = 0;
            propStoreGetDict[typeof(string)] = "";
        }

        public void SetValue<T>(PROPERTYKEY pk, T val)
        {
            
        }

        public uint GetSpeakerConfig()
        {
            // The same configuration is returned on every call, since SetSpeakerConfig stores
            // nothing.
            return 1599;
        }

        public void SetSpeakerConfig(uint speakerConfig)
        {
        }

        public void SetFullRangeSpeakerMask(uint fullRangeSpeakerMask)
        {
        }

        public bool HasKey(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            // Every key reads as present in every location; GetValue supplies a default for keys
            // never written.
            return true;
        }

        public T GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            object value;
            // A null key, a key never written, or a value of another type falls through to the
            // defaults below instead of failing the cast; e.g. after SetValue(key, 5),
            // GetValue<string>(key) returns null.
            if (key != null && values.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }

            // A key never written: EaxVector gets its default instance instead of default(T); every other type gets
            // default(T), which is null for reference types such as string.
            if(typeof(T) == typeof(EaxVector))
            {
                return (T)(object)EaxVector.Default;
            }

            return default(T);
        }

        public void SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            if (key != null)
            {
                // Writing a key again replaces its earlier value. The location is ignored, so one
                // store serves all locations, and a null key is dropped.
                values[key] = val;
            }
        }

        public void Dispose()
        {
            
        }

        public bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            return true;
        }

        public IDeviceRepositoryKey GetKey(string name, DeviceEndpointType deviceEndpointType = DeviceEndpointType.Apo, DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            return ApoDeviceRepoKeyFactory.Instance.GetKey(name, deviceEndpointType, deviceRepoKeyType);
        }
    }
}
