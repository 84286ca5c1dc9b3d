/*
 * Device property feature with get/set pairs for SVMMode and SVMPlusMode.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface ISmartVolumeFeature : IDevicePropertySupported
    {
        SVMMode GetSvmMode();
        void SetSvmMode(SVMMode mode);

        SVMPlusMode GetSvmPlusMode();
        void SetSvmPlusMode(SVMPlusMode mode);
    }
}
