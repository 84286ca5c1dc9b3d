/*
 * Code-behind for a confirmation dialog that can be dragged by its title grid and reports a
 * positive answer to whoever opened it.
 */
using System.Windows;

namespace ZalnoBex.UI.Framework.CMDDialogs
{
    /// <summary>
    /// Interaction logic for FindNewFirmwareDialog.xaml
    /// </summary>
    public partial class FindNewFirmwareDialog : Window
    {
        public FindNewFirmwareDialog()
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

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works when the window was opened with ShowDialog, which
            // then returns true to the caller.
            DialogResult = true;
            this.Close();
        }
    }
}
