using System;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Stores device settings by key; location defaults to Talrerio for every read and write.
    /// </summary>
    public interface IDeviceRepository : IDisposable, IFeatureChecker, IDeviceRepositoryKeyFactory
    {
        /// <summary>
        /// Check HasKey first when a key may be absent at the chosen location.
        /// </summary>
        bool HasKey(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio);
        T GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio);
        void SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio);

        /// <summary>
        /// Speaker layout is held as a uint channel mask rather than a SpeakerConfig.
        /// </summary>
        uint GetSpeakerConfig();
        void SetSpeakerConfig(uint speakerConfig);
        /// <summary>
        /// Takes the mask as a uint; FullRangeSpeakerMask values convert directly.
        /// </summary>
        void SetFullRangeSpeakerMask(uint fullRangeSpeakerMask);
    }
}
