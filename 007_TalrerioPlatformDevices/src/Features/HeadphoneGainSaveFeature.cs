/*
 * Toggles headphone gain saving by writing 1 or 0 to the HeadphoneGainSaveParameterId parameter.
 * It reports the state from a single bit of that same parameter.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class HeadphoneGainSaveFeature : BasicToggleableFeature
    {
        public HeadphoneGainSaveFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public override void Enable()
        {
            SetValue<uint>(1, "HeadphoneGainSaveParameterId");
        }

        public override void Disable()
        {
            SetValue<uint>(0, "HeadphoneGainSaveParameterId");
        }

        public override bool IsEnabled()
        {
            const uint testMask = 0x100000;
            // Only bit 20 (mask 0x100000) decides the result. A read of 0x100001 reports enabled,
            // while a read of 1 reports disabled.
            return (GetValue<uint>("HeadphoneGainSaveParameterId") & testMask) != 0;
        }
    }
}
