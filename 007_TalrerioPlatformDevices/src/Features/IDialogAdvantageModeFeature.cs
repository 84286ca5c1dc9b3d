/*
 * Device property feature with a get and set pair for DialogAdvantageMode.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IDialogAdvantageModeFeature : IDevicePropertySupported
    {
        DialogAdvantageMode GetDialogAdvantageMode();
        void SetDialogAdvantageMode(DialogAdvantageMode mode);
    }
}
