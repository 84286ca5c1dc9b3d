/*
 * Code-behind for a borderless password-reset window. It binds to either a supplied view model or
 * a fresh one, and a left-button press on the title grid drags the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalnoBex.UI.Framework.ViewModels.SXFI;


namespace ZalnoBex.UI.Framework.Views.SXFI
{
    /// <summary>
    /// Interaction logic for SuperXFiPasswordResetDialog.xaml
    /// </summary>
    public partial class SuperXFiPasswordResetDialog : Window
    {
        public SuperXFiPasswordResetDialog(SuperXFiPasswordResetDialogViewModel vm = null)
        {
            InitializeComponent();
            // A null or omitted argument gets a default view model, so the dialog always has a
            // data context.
            if (vm == null)
            {
                vm = new SuperXFiPasswordResetDialogViewModel();
            }
            DataContext = vm;
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This is called only from the left-button handler, as DragMove requires.
            DragMove();
        }
    }
}
