/*
 * Callback type with no parameters and no return value, so a call carries no data.
 */
namespace ZalnoBex.UI.Framework.ViewModels.FeatureGroup
{
    public delegate void UpdateFeatureAvailabilityDelegate();
}
