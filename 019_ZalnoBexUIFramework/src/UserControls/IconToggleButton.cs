using System.Windows.Controls.Primitives;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Toggle button drawn from an icon (its look comes from the application style for IconToggleButton).
    /// </summary>
    public class IconToggleButton : ToggleButton
    {
    }
}
