/*
 * Declares a callback signature that takes one System.Windows.Media.Color value and returns
 * nothing, so handlers receive the color itself.
 */
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.UserControls;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.SXFiConnect.SX.Converters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Talrerio.Platform.Lighting;

namespace Talrerio.SXFiConnect.SX.Views.Lighting.ColorPicker
{
    public delegate void ColorChangedHandler(Color color);
}
