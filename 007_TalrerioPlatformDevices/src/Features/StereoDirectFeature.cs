/*
 * Toggles stereo direct by writing 1 or 0 to StereoDirectParameterId through the base feature's
 * value accessors, and reads the state back the same way.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class StereoDirectFeature : BasicToggleableFeature
    {
        public StereoDirectFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,
            string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault)
            : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public override void Enable()
        {
            SetValue<uint>(1, "StereoDirectParameterId");
        }

        public override void Disable()
        {
            SetValue<uint>(0, "StereoDirectParameterId");
        }

        public override bool IsEnabled()
        {
            // Only an exact 1 counts as enabled; 0 and any other value read as disabled.
            return GetValue<uint>("StereoDirectParameterId") == 1;
        }
    }
}
