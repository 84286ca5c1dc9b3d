/*
 * Code-behind for a dialog that loads its XAML and lets the user drag the window by pressing the
 * left mouse button on its title grid.
 */
using System.Windows;

namespace ZalnoBex.UI.Framework.CMDDialogs.Login
{
    public partial class ChangePasswordDialog : Window
    {
        public ChangePasswordDialog()
        {
            InitializeComponent();
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }
    }
}
