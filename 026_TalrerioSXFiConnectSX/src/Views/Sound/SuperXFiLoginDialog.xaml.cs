using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Talrerio.SXFiConnect.SX.Views.Sound
{
    /// <summary>
    /// Interaction logic for SuperXFiLoginDialog.xaml
    /// </summary>
    public partial class SuperXFiLoginDialog
    {
        /// <summary>
        /// Login dialog token.
        /// </summary>
        public string Token { get; internal set; }

        /// <summary>
        /// The user email.
        /// </summary>
        public string UserEmail { get; internal set; }

        /// <summary>
        /// The view model built for this device becomes the binding source for the whole dialog.
        /// Token and UserEmail can only be set from inside the assembly: they take the view
        /// model's when the dialog closes.
        /// </summary>
        public SuperXFiLoginDialog( Platform.Devices.Models.Device device )
        {
            this.InitializeComponent();
            var viewModel = new ZalnoBex.UI.Framework.ViewModels.SXFI.SuperXFiLoginDialogViewModel(device);
            this.DataContext = viewModel;
            this.Closed += (sender, e) =>
            {
                this.Token = viewModel.Token;
                this.UserEmail = viewModel.UserEmail;
            };
        }

        /// <summary>
        /// Called when the mouse left button is pressed on the title bar.
        /// The user can move the dialog after that.
        /// </summary>
        /// <param name="sender">The caller of the event</param>
        /// <param name="e">The arguments for the mouse left button down event.</param>
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With WindowStyle None there is no system title bar, so the title grid provides
            // dragging.
            this.DragWindow(sender, e);
        }

        /// <summary>
        /// Allows the user to move the window inside the application.
        /// </summary>
        /// <param name="sender">The caller of the event (left mouse button down).</param>
        /// <param name="e">The arguments for the mouse left button down event.</param>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, and it is only reached from a
            // MouseLeftButtonDown handler.
            this.DragMove();
        }
    }
}
