/*
 * Extends CircularSliderControl with one string dependency property, UnitText, registered without
 * a default value or change callback; all other members are inherited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalnoBex.UI.Framework.UserControls
{
    public class LightingCircularSliderControl : CircularSliderControl
    {
        public static readonly DependencyProperty UnitTextProperty =
            DependencyProperty.Register("UnitText", typeof(string), typeof(LightingCircularSliderControl));
        public string UnitText
        {
            get { return (string)GetValue(UnitTextProperty); }
            set { SetValue(UnitTextProperty, value); }
        }
    }
}
