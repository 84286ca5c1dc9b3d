/*
 * Toggles audio prompts by writing 1 or 0 to the uint effect AudioPromptParameterId through
 * BasicToggleableFeature.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class AudioPromptFeature : BasicToggleableFeature
    {
        public AudioPromptFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
            base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public override void Enable()
        {
            SetValue<uint>(1, "AudioPromptParameterId");
        }

        public override void Disable()
        {
            SetValue<uint>(0, "AudioPromptParameterId");
        }

        public override bool IsEnabled()
        {
            uint value = GetValue<uint>("AudioPromptParameterId");
            // Only bit 0x400000 of the read value decides the state, so a read-back value of
            // exactly 1 counts as disabled.
            return (value & 0x400000) != 0;
        }
    }
}
