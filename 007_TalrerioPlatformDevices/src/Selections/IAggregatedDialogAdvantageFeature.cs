/*
 * Aggregated feature with a get and set pair for DialogAdvantageMode.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedDialogAdvantageFeature : IAggregatedFeature
    {
        Features.DialogAdvantageMode GetDialogAdvantageMode();
        void SetDialogAdvantageMode(Features.DialogAdvantageMode mode);
    }
}
