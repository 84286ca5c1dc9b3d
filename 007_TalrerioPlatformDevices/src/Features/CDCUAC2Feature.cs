using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// UAC2 feature to set the UAC2 effect
    /// </summary>
    public class CDCUAC2Feature : BasicToggleableFeature
    {
        public CDCUAC2Feature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
            base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// set UAC2AttributeId effect value to 1
        /// </summary>
        public override void Enable()
        {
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
        /// return true when UAC2AttributeId effect value has bit 67108864 set
        /// </summary>
        public override bool IsEnabled()
        {
            uint attribute = GetValue<uint>("UAC2AttributeId");
            // Enable writes 1, but enabled is read from bit 0x04000000, so the read-back comes
            // from the device's attribute word rather than the written value.
            return (attribute & 0x04000000) != 0;
        }
    }
}
