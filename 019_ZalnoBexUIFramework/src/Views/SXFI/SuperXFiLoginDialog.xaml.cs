/*
 * Code-behind for a borderless login window. The constructor wraps the given device in a new view
 * model and makes it the data context. A left-button press on the title grid lets the user drag
 * the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels.SXFI;

namespace ZalnoBex.UI.Framework.Views.SXFI
{
    /// <summary>
    /// Interaction logic for SuperXFiLoginDialog.xaml
    /// </summary>
    public partial class SuperXFiLoginDialog : Window
    {
        /// <summary>
        /// Token and UserEmail can be set only from inside this assembly, so outside callers can
        /// only read them.
        /// </summary>
        public string Token { get; internal set; }
        public string UserEmail { get; internal set; }
        public SuperXFiLoginDialogViewModel DialogViewModel { get; } 

        public SuperXFiLoginDialog(Device device)
        {
            InitializeComponent();
            // The view model must exist before DataContext is assigned, or the XAML bindings would
            // resolve against null.
            DialogViewModel = new SuperXFiLoginDialogViewModel(device);
            DataContext = DialogViewModel;
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is held, which the
            // MouseLeftButtonDown handler guarantees.
            DragMove();
        }
    }
}
