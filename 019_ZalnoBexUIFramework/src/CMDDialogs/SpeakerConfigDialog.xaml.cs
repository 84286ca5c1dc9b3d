/*
 * Code-behind for a dialog window whose only behaviour beyond loading its XAML is moving the
 * window while the left mouse button is held on the title grid.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels.Calibration;
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.CMDDialogs
{
    /// <summary>
    /// Interaction logic for SpeakerConfigDialog.xaml
    /// </summary>
    public partial class SpeakerConfigDialog : Window
    {
        public SpeakerConfigDialog()
        {
            InitializeComponent();
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left mouse button is down, which holds when it is called
            // from the title grid's left-button-down handler.
            this.DragMove();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }
    }
}
