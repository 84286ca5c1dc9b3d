using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Button drawn from an icon (its look comes from the application style for IconButton).
    /// </summary>
    public class IconButton : Button
    {
    }
}
