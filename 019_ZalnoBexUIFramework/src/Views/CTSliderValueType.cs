/*
 * Slider value kinds are numbered 0–5, and CTSliderNone is 0, so a default value means none.
 */
namespace ZalnoBex.UI.Framework.Views
{
    public enum CTSliderValueType
    {
        CTSliderNone = 0,
        CTSliderValuePercentage,
        CTSliderValueHz,
        CTSliderValuedB,
        CTSliderValuePlusdB,
        CTSliderValueDegree,
    }
}
