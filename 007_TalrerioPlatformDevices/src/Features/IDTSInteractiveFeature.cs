/*
 * Device property feature exposing three get/set pairs: a NeoPC enable flag, a NeoPCMode value and
 * a float gain.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IDTSInteractiveFeature : IDevicePropertySupported
    {
        bool GetNeoPCEnable();
        void SetNeoPCEnable(bool enable);
        NeoPCMode GetNeoPCMode();
        void SetNeoPCMode(NeoPCMode neoPCMode);
        float GetNeoPCGain();
        void SetNeoPCGain(float gain);
    }
}
