using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// HeadphoneOutput feature
    /// </summary>
    public class CDCHeadphoneOutputFeature : BasicToggleableFeature
    {
        public CDCHeadphoneOutputFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
            base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// set HeadphoneOutputAttributeId effect value to 1
        /// </summary>
        public override void Enable()
        {
            SetValue<uint>(1, "HeadphoneOutputAttributeId");
        }

        /// <summary>
        /// set HeadphoneOutputAttributeId effect to 0
        /// </summary>
        public override void Disable()
        {
            SetValue<uint>(0, "HeadphoneOutputAttributeId");
        }

        /// <summary>
        /// return true when HeadphoneOutputAttributeId effect value has bit 2097152 set
        /// </summary>
        public override bool IsEnabled()
        {
            uint value = GetValue<uint>("HeadphoneOutputAttributeId");
            // The enabled state is read from bit 0x200000 of the attribute, not from the 1 or 0
            // written by Enable and Disable.
            return (value & 0x200000) != 0;
        }
    }
}
