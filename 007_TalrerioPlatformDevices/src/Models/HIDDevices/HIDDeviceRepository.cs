/*
 * Maps setting names to HID read and write keys and carries out reads and writes through an open
 * HID connection. A key pairs a typed read key with an optional write key and can be copied with
 * an index, each half indexed by its own GenerateIndexedKey. The repository finds keys by name in
 * Keys, and GetValue and SetValue accept only a key of the same value type. A write can raise
 * HIDRepositoryEvent right away. Speaker settings bypass HID and go to the policy-config property
 * store under the endpoint id.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.HIDDevices;
using Talrerio.Platform.Devices.PropStore;

namespace Talrerio.Platform.Devices.Models.HIDDevices
{
    /// <summary>Key of a HID setting: a typed read key and, when writable, a write key.</summary>
    public class HIDRepositoryKey<T> : IDeviceRepositoryKey
    {
        public IHIDGetKey<T> GetKey { get; }
        public IHIDSetKey<T> SetKey { get; }
        /// <summary>
        /// -1 marks an unindexed key; only GenerateIndexedKey sets a real index.
        /// </summary>
        public int Index { get; private set; } = -1;
        public bool HasIndex => Index >= 0;

        public HIDRepositoryKey(IHIDGetKey<T> getKey, IHIDSetKey<T> setKey = null)
        {
            GetKey = getKey;
            SetKey = setKey;
        }

        public IDeviceRepositoryKey GenerateIndexedKey(int index)
        {
            // A missing write key stays null in the copy, so an indexed copy of a read-only key is
            // read-only too; GenerateIndexedKey(2) gives Index 2 and HasIndex true.
            return new HIDRepositoryKey<T>(GetKey?.GenerateIndexedKey(index), SetKey?.GenerateIndexedKey(index)) { Index = index };
        }
    }

    /// <summary>
    /// Repository of a HID endpoint: reads and writes its keys through the connection.
    /// </summary>
    public class HIDDeviceRepository : IDeviceRepository
    {
        private readonly HIDConnection connection;
        private readonly IFeatureChecker featureChecker;
        private readonly string deviceEndpointId;

        /// <summary>Keys by feature or parameter id.</summary>
        public Dictionary<string, IDeviceRepositoryKey> Keys { get; } = new Dictionary<string, IDeviceRepositoryKey>();

        public event HIDRepositoryEvent HIDRepositoryEvent;

        public HIDDeviceRepository(HIDConnection connection, IFeatureChecker featureChecker, string deviceEndpointId)
        {
            this.connection = connection;
            this.featureChecker = featureChecker;
            this.deviceEndpointId = deviceEndpointId;
        }

        /// <summary>
        /// Only the name is used; the endpoint and key type arguments don't narrow the lookup, and
        /// an unknown name gives null.
        /// </summary>
        public IDeviceRepositoryKey GetKey(string name, DeviceEndpointType deviceEndpointType = DeviceEndpointType.Apo, DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            IDeviceRepositoryKey key;
            return Keys.TryGetValue(name, out key) ? key : null;
        }

        public bool HasKey(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            // ContainsValue compares the stored key objects, so an indexed copy that was never
            // added to Keys is not found.
            return key != null && Keys.ContainsValue(key);
        }

        public T GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            // The cast needs the exact value type: a key built for int but read as uint becomes
            // null and throws.
            var hidKey = key as HIDRepositoryKey<T>;
            if (hidKey?.GetKey == null)
            {
                throw new FeatureNotSupportedException($"No HID read key for {key}");
            }
            return hidKey.GetKey.GetValue(connection);
        }

        public void SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            var hidKey = key as HIDRepositoryKey<T>;
            if (hidKey?.SetKey == null)
            {
                throw new FeatureNotSupportedException($"No HID write key for {key}");
            }
            hidKey.SetKey.SetValue(connection, val);
            // The event fires only when the write key asks for an immediate response; otherwise
            // this call sends no notification.
            if (hidKey.SetKey.FireImmediateResponse)
            {
                HIDRepositoryEvent?.Invoke(key);
            }
        }

        public bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            // A feature counts only when the checker accepts it and Keys holds a key under that
            // same id.
            return featureChecker.IsSupported(featureId, ep) && Keys.ContainsKey(featureId);
        }

        public uint GetSpeakerConfig()
        {
            uint speakerConfig;
            // Returns whatever the property store writes to the out value.
            PolicyConfigPropertyStore.Instance().GetSpeakerConfig(deviceEndpointId, out speakerConfig);
            return speakerConfig;
        }

        public void SetSpeakerConfig(uint speakerConfig)
        {
            PolicyConfigPropertyStore.Instance().SetSpeakerConfig(deviceEndpointId, speakerConfig);
        }

        public void SetFullRangeSpeakerMask(uint fullRangeSpeakerMask)
        {
            PolicyConfigPropertyStore.Instance().SetFullRangeSpeakerMask(deviceEndpointId, fullRangeSpeakerMask);
        }

        /// <summary>
        /// The repository releases nothing and does not close the connection.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>HID endpoints support the features their repository holds keys for.</summary>
    public class HIDFeatureChecker : IFeatureChecker
    {
        public bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            // A null endpoint counts as supported; otherwise the endpoint needs a HID repository
            // that holds a key by this id, and an endpoint without one gives false.
            return ep == null || ep.GetDeviceRepository(DeviceRepositoryType.HID)?.GetKey(featureId) != null;
        }
    }
}
