using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// SoundCoreUAC2 feature
    /// </summary>
    public class SoundCoreUAC2Feature : BasicToggleableFeature
    {
        public SoundCoreUAC2Feature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
            base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// set UAC2AttributeId effect value to 1
        /// </summary>
        public override void Enable()
        {
            // Writes 1 to turn on and 0 to turn off; IsEnabled requires the value to be exactly 1.
            SetValue<uint>(1, "UAC2AttributeId");
        }

        /// <summary>
        /// set UAC2AttributeId effect to 0
        /// </summary>
        public override void Disable()
        {
            SetValue<uint>(0, "UAC2AttributeId");
        }

        /// <summary>
        /// return true when UAC2AttributeId effect value is 1
        /// </summary>
        public override bool IsEnabled()
        {
            uint attribute = GetValue<uint>("UAC2AttributeId");
            return attribute == 1;
        }
    }
}
