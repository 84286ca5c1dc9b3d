/*
 * Drives a headphone gain switch through one effect parameter rather than the enable key. Enable
 * and Disable write 1 and 0 to that parameter, and IsEnabled reads it back.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class HeadphoneGainFeature : BasicToggleableFeature
    {
        public HeadphoneGainFeature(DeviceEndpoint deviceEndpoint,
                                             IDeviceRepository deviceRepository,
                                                 string featureId,
                                             IDeviceRepositoryKey enableKey,
                                                  bool isEnabledDefault) :
                                                base(deviceEndpoint,
                                                        deviceRepository,
                                                            featureId,
                                                        enableKey,
                                                    isEnabledDefault)
        {
        }

        public override void Enable()
        {
            SetValue<uint>(1, Constants.HeadphoneGainParameterId);
        }

        public override void Disable()
        {
            SetValue<uint>(0, Constants.HeadphoneGainParameterId);
        }

        public override bool IsEnabled()
        {
            // Only bit 0x40 of the read value decides the result: 0x40 or 0xC0 read as on, 0x00 or
            // 0x80 as off.
            return (GetValue<uint>(Constants.HeadphoneGainParameterId) & 0x40) > 0;
        }
    }
}
