/*
 * Device property feature with a get and set pair for CMSSMode.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface ICMSSModeFeature : IDevicePropertySupported
    {
        CMSSMode GetCMSSMode();
        void SetCMSSMode(CMSSMode mode);
    }
}
