/*
 * Shows a modal dialog in place of the system message box. ShowDialogWith fills in the caption and
 * text, builds one styled button per choice for the requested MessageBoxButton, then blocks in
 * ShowDialog. Each generated button carries its MessageBoxResult in Tag. The shared click handler
 * copies that value into MsgBoxResult and closes the window, and ShowDialogWith then returns it.
 * Pressing the left mouse button on the title grid lets the user drag the window.
 */
using ZalnoBex.MB.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoBex.MB.Views.AppUpdate
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Starts as None, so a dialog closed without pressing a choice button reports None.
        /// </summary>
        private MessageBoxResult MsgBoxResult = MessageBoxResult.None;

        #region ctor
        public CustomMessageBox()
        {
            InitializeComponent();
        }
        #endregion

        #region public
        public MessageBoxResult ShowDialogWith(
            string AMessageBoxText, string ACaption, MessageBoxButton AButton)
        {
            lblMainTitle.Content = ACaption;
            tbMessage.Text = AMessageBoxText;
            InitializeButtons(AButton);
            // Blocks until the window closes, so by the return the click handler has already
            // stored the chosen result.
            ShowDialog();

            return MsgBoxResult;
        }
        #endregion

        #region UI event handlers
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called from a left-button press handler because WPF requires the primary
            // button to be down.
            this.DragWindow(sender, e);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region util functions

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void InitializeButtons(MessageBoxButton AButton)
        {
            // Clearing first removes any buttons defined in XAML or added by an earlier call, so
            // only the requested set shows.
            gridButtons.Children.Clear();

            // A value not listed below adds no buttons, so the only exit is the close button,
            // which returns None.
            switch (AButton)
            {
                case MessageBoxButton.OKCancel:
                    CreateControlButton(Utility.GetResourceString("resStrOK"), MessageBoxResult.OK);
                    CreateControlButton(Utility.GetResourceString("resStrCancel"), MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    CreateControlButton(Utility.GetResourceString("resStrYes"), MessageBoxResult.Yes);
                    CreateControlButton(Utility.GetResourceString("resStrNo"), MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                    CreateControlButton(Utility.GetResourceString("resStrYes"), MessageBoxResult.Yes);
                    CreateControlButton(Utility.GetResourceString("resStrNo"), MessageBoxResult.No);
                    CreateControlButton(Utility.GetResourceString("resStrCancel"), MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.OK:
                    CreateControlButton(Utility.GetResourceString("resStrOK"), MessageBoxResult.OK);
                    break;
            }
        }
        private void CreateControlButton(string AText, MessageBoxResult AMsgBoxResult, bool AIsDefault = false)
        {
            Button lBtnCtrl = new Button();
            // If the style key is missing, this yields null and the button keeps the default look.
            lBtnCtrl.Style = GetLocalResourceStyle("MessageBoxButtonStyle");
            lBtnCtrl.Content = AText;
            // OnControlButtonClick reads this Tag back to learn which result the button stands
            // for.
            lBtnCtrl.Tag = AMsgBoxResult;
            lBtnCtrl.IsDefault = AIsDefault;
            lBtnCtrl.Click += new RoutedEventHandler(OnControlButtonClick);

            gridButtons.Children.Add(lBtnCtrl);
        }
        private void OnControlButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                // Only a Tag of type MessageBoxResult changes the result; otherwise the window
                // closes with the previous value.
                if (((Button)sender).Tag is MessageBoxResult)
                {
                    MsgBoxResult = (MessageBoxResult)((Button)sender).Tag;
                }
            }

            this.Close();
        }

        public Style GetLocalResourceStyle(string ResName)
        {
            Style lStyle = null;
            try
            {
                // FindResource throws when the key is absent; the empty catch turns that, or a
                // failed cast, into null.
                lStyle = (Style)this.FindResource(ResName);
            }
            catch (Exception)
            { }

            return lStyle;
        }
        public double GetLocalResourceDouble(string ResName)
        {
            double lDouble = 0;
            try
            {
                // Same pattern: a missing key or a non-double resource yields 0.
                lDouble = (double)this.FindResource(ResName);
            }
            catch (Exception)
            { }

            return lDouble;
        }
        #endregion

    }

}
