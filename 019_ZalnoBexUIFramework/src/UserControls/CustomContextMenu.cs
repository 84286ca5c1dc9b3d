/*
 * A ContextMenu that holds a SysTrayMenuViewModel in its Features dependency property, so the
 * menu's XAML can bind to it.
 */
using ZalnoBex.UI.Framework.ViewModels.SysTray;
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.UserControls
{
    public class CustomContextMenu : ContextMenu
    {
        public SysTrayMenuViewModel Features
        {
            get { return (SysTrayMenuViewModel)GetValue(FeaturesProperty); }
            set { SetValue(FeaturesProperty, value); }
        }

        public static readonly DependencyProperty FeaturesProperty =
           DependencyProperty.Register("Features",
               typeof(SysTrayMenuViewModel),
               typeof(CustomContextMenu),
               new PropertyMetadata(new PropertyChangedCallback(Changed)));


        /// <summary>
        /// Registered as the change callback but empty, so a new Features value has no side effect
        /// of its own.
        /// </summary>
        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
