using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// SereoMic feature
    /// </summary>
    public class StereoMicFeature : BasicToggleableFeature
    {
        public StereoMicFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
            base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// set StereoMicParameterId effect value to 1
        /// </summary>
        public override void Enable()
        {
            SetValue<uint>(1, "StereoMicParameterId");
        }

        /// <summary>
        /// set StereoMicParameterId effect to 0
        /// </summary>
        public override void Disable()
        {
            SetValue<uint>(0, "StereoMicParameterId");
        }

        /// <summary>
        /// return true when StereoMicParameterId effect value has bit 8388608 set
        /// </summary>
        public override bool IsEnabled()
        {
            uint value = GetValue<uint>("StereoMicParameterId");
            // Enabled is read from bit 0x800000 of the parameter value, not from the 1 or 0 that
            // Enable and Disable write.
            return (value & 0x800000) != 0;
        }
    }
}
