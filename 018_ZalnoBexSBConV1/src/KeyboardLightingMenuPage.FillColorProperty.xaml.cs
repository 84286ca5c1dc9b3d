/*
 * Registers the Color dependency property that backs the keyboard fill color on the lighting menu
 * page, defaulting to LightGray.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Profiles;
using ZalnoBex.UI.Framework;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {
		/// <summary>
		/// Registered under the name KeyboardFillColor rather than the field's name, so XAML
		/// bindings must use KeyboardFillColor as the property path.
		/// </summary>
		public static readonly DependencyProperty FillColorProperty =
			DependencyProperty.Register("KeyboardFillColor", typeof(Color),
                                        typeof(KeyboardLightingMenuPage), new PropertyMetadata(Colors.LightGray));
	}
}
