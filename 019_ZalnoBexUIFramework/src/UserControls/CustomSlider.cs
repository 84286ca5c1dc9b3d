using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Slider with the application's own style (the EQ band and bass sliders).
    /// </summary>
    public class CustomSlider : Slider
    {
    }
}
