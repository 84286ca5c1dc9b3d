/*
 * Code-behind for a dialog window that, beyond loading its XAML, lets the user move the window by
 * pressing the left mouse button on its title grid.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels.Calibration;
using System.Windows;

namespace ZalnoBex.UI.Framework.CMDDialogs
{
    /// <summary>
    /// Interaction logic for EqPageDialog.xaml
    /// </summary>
    public partial class EqPageDialog : Window
    {
        public EqPageDialog()
        {
            InitializeComponent();
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left mouse button is down, so this must only run
            // from a left-button-down handler.
            this.DragMove();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }
    }
}
