/*
 * Stores three settings through the device repository: a bool enable under NeoPCEnablePropKey, a
 * mode under NeoPCModePropKey and a float gain under NeoPCGainPropKey. These sit alongside the
 * enable key passed to the base constructor.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreDTSInteractiveFeature : BasicToggleableFeature, IDTSInteractiveFeature
    {
        public IDeviceRepositoryKey NeoPCEnablePropKey { get; set; }

        public IDeviceRepositoryKey NeoPCModePropKey { get; set; }

        public IDeviceRepositoryKey NeoPCGainPropKey { get; set; }

        public SoundCoreDTSInteractiveFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public bool GetNeoPCEnable()
        {
            // This flag uses its own key, separate from the enable key handed to the base class.
            var neoPCEnable = DeviceRepository.GetValue<bool>(NeoPCEnablePropKey);
            return neoPCEnable;
        }

        public void SetNeoPCEnable(bool enable)
        {
            DeviceRepository.SetValue<bool>(NeoPCEnablePropKey, enable);
        }

        public NeoPCMode GetNeoPCMode()
        {
            var neoPCMode = DeviceRepository.GetValue<uint>(NeoPCModePropKey);
            // The stored uint is cast through int to the enum with no range check. An unlisted
            // code therefore comes back as an unnamed enum value.
            return (NeoPCMode)(int)neoPCMode;
        }

        public void SetNeoPCMode(NeoPCMode neoPCMode)
        {
            DeviceRepository.SetValue<uint>(NeoPCModePropKey, (uint)neoPCMode);
        }

        public float GetNeoPCGain()
        {
            float neoPCGain = DeviceRepository.GetValue<float>(NeoPCGainPropKey);
            return neoPCGain;
        }

        public void SetNeoPCGain(float gain)
        {
            DeviceRepository.SetValue<float>(NeoPCGainPropKey, gain);
        }
    }
}
