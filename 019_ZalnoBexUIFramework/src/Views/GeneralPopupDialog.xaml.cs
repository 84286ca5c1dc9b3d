/*
 * Hosts a page chosen by a dialog-type value in a frame inside a draggable popup window, then
 * sizes the window to fit it. The only type handled creates a speaker channel test view model from
 * the given device, navigates the frame to it, and takes the frame size and title from it. Closing
 * through the close button unloads that view model before the window closes.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels.SpeakerChannelTest;
using System.Windows;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// GeneralPopupDialog.xaml 的互動邏輯
    /// </summary>
    public partial class GeneralPopupDialog : Window
    {
        #region PageViewModels

        /// <summary>
        /// Set only for the speaker channel test type and cleared by ExitDialog, so it is null for
        /// any other type.
        /// </summary>
        SpeakerTestPageViewModel speakerTestPageViewModel;

        #endregion

        public GeneralPopupDialog(Device device, GeneralPopupDialogType type)
        {
            InitializeComponent();
            
            // Any other type leaves the frame empty and keeps the frame size set in XAML.
            if (type == GeneralPopupDialogType.GeneralPopupDialogType_SpeakerChannelTest)
            {
                speakerTestPageViewModel = new SpeakerTestPageViewModel(device);

                SettingsFrame.Navigate(speakerTestPageViewModel);
                SettingsFrame.Width = speakerTestPageViewModel.FrameWidth;
                SettingsFrame.Height = speakerTestPageViewModel.FrameHeight;
                lblMainTitle.Content = speakerTestPageViewModel.TitleText;
            }

            this.Width = SettingsFrame.Width;
            // The window height stacks the frame, title bar and close-button row. For example, a
            // 400 frame, a 40 title grid and a 50 close grid give a 490 window.
            this.Height = SettingsFrame.Height + gridTitle.Height + gridCloseButton.Height;
        }

        #region Handler Methods

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ExitDialog();
        }

        #endregion

        #region Private methods

        private void ExitDialog()
        {
            // Unload runs at most once, and the field is cleared, so a second ExitDialog only
            // closes.
            if (speakerTestPageViewModel != null)
            {
                speakerTestPageViewModel.Unload();
                speakerTestPageViewModel = null;
            }

            Close();
        }

        #endregion

        #region UI Methods

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #endregion
     
        #region Enum
        public enum GeneralPopupDialogType
        {
            /// <summary>
            /// The only member starts at 1, so the enum's default value 0 matches no type and sets
            /// up no page.
            /// </summary>
            GeneralPopupDialogType_SpeakerChannelTest = 1
        };

        #endregion
    }
}
