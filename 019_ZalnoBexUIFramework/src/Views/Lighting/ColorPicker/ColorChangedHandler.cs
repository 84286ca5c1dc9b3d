/*
 * Callback type that receives a System.Windows.Media Color value.
 */
using System.Windows.Media;

namespace ZalnoBex.UI.Framework.Views.Lighting.ColorPicker
{
    public delegate void ColorChangedHandler(Color color);
}
