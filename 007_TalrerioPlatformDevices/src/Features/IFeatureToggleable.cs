/*
 * Feature with on/off control: enable, disable, toggle, query and direct set.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IFeatureToggleable : IFeature
    {
        void Enable();
        void Disable();
        void Toggle();
        bool IsEnabled();
        void SetEnabled(bool enabled);
    }
}
