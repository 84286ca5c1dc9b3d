/*
 * Shows a styled, draggable replacement for the system message box and reports the user's choice
 * as a MessageBoxResult. Each public Show method sets the title and message, usually fills or
 * hides the button row, then shows the window and returns the MsgBoxResult field. Buttons are
 * built in code with their result stored in Tag; a click copies that result into the field and
 * closes the window, and the title-bar close button records Cancel. Modal variants return only
 * after the window closes, but the non-modal variant returns at once. Two variants split text at a
 * "%s" marker and place a hyperlink there, adding inlines to the message rather than replacing it.
 */
using ZalnoBex.UI.Framework.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// CustomMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Holds the result handed back by every Show method. It starts as MessageBoxResult.None
        /// and is written only by btnClose_Click and OnControlButtonClick, so a window closed any
        /// other way returns whatever value was stored last.
        /// </summary>
        private MessageBoxResult MsgBoxResult;

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Usage of CustomMessageBox
        /// 
        /// For showing dialog with text and custom title: -
        /// CustomMessageBox cmb = new CustomMessageBox();
        /// MessageBoxResult msgBoxResult = cmb.ShowDialogWith("Your text message here", "Your title here", MessageBoxButton.OKCancel);
        /// </summary>
        /// <param name="AMessageBoxText"></param>
        /// <param name="ACaption"></param>
        /// <param name="AButton"></param>
        /// <returns></returns>
        public MessageBoxResult ShowDialogWith(string AMessageBoxText, string ACaption, MessageBoxButton? AButton)
        {
            // ShowDialog blocks until Close is called, so MsgBoxResult already holds the clicked
            // button's result when it is returned below.
            lblMainTitle.Text = ACaption;
            tbMessage.Text = AMessageBoxText;
            if (AButton != null)
            {
                InitializeButtons(AButton.Value);
            }
            else
            {
                // With no button set, the row is collapsed and the title-bar close button is the
                // only way out, which yields Cancel.
                this.gridButtons.Visibility = Visibility.Collapsed;
            }
            this.ShowDialog();

            return MsgBoxResult;
        }

        /// <summary>
        /// need to add an hyperlink in message box after the given texts ,so add this function ,only for firmware update message.
        /// </summary>
        /// <param name="AMessageBoxText1"></param>
        /// <param name="AMessageBoxText2"></param>
        /// <param name="ACaption"></param>
        /// <param name="AButton"></param>
        /// <returns></returns>
        public MessageBoxResult ShowSpecialDialogWith(string AMessageBoxText1, string AMessageBoxText2, string ACaption, MessageBoxButton AButton)
        {
            lblMainTitle.Text = ACaption;
            // The button row is always collapsed here whatever AButton is, so only the close
            // button (Cancel) ends this dialog.
            gridButtons.Visibility = Visibility.Collapsed;

            string Text1 = AMessageBoxText1;
            Run runText1 = new Run(Text1);
            tbMessage.Inlines.Add(runText1);
            // The message is built as inlines: the first text, a line break, then an optional
            // second text followed by a blank line, then the sentence that holds the link.
            tbMessage.Inlines.Add("\n");

            if (string.IsNullOrEmpty(AMessageBoxText2) == false)
            {
                tbMessage.Inlines.Add("\n");
                string Text2 = AMessageBoxText2;
                runText1 = new Run(Text2);
                tbMessage.Inlines.Add(runText1);
                tbMessage.Inlines.Add("\n");
                tbMessage.Inlines.Add("\n");
            }

            // The localized sentence must contain "%s" where the link goes. For an example value
            // "See %s now", hIndex is 4, msgPre is "See " and msgSuf starts at 4 + 2 = 6 with
            // length 10 - 6 = 4, giving " now".
            string fullMsg = Utility.GetLocalizedValue<string>("resLearnMoreMsg2");
            int hIndex = fullMsg.IndexOf("%s");
            if (hIndex < 0 || hIndex > fullMsg.Length)
            {
                // Without a marker, the method returns before ShowDialog, so the window is never
                // shown and the first texts stay added to tbMessage.
                return MsgBoxResult;
            }

            int hFlagLen = 2;
            string msgPre = fullMsg.Substring(0, hIndex);
            string msgSuf = fullMsg.Substring(hIndex + hFlagLen, fullMsg.Length - (hIndex + hFlagLen));

            runText1 = new Run(msgPre);
            tbMessage.Inlines.Add(runText1);
            Run runHLink = new Run("http://support.example/contactus");
            Hyperlink hLink = new Hyperlink(runHLink);
            hLink.NavigateUri = new Uri("http://support.example/contactus");
            // Clicking the link raises RequestNavigate, which OpenPolicy handles by starting the
            // fixed support address.
            hLink.RequestNavigate += OpenPolicy;
            // The link colour comes from the shared accent brush resource, not from this window's
            // resources.
            hLink.Foreground = Utility.GetResource<System.Windows.Media.SolidColorBrush>("SXColor_accent");

            tbMessage.Inlines.Add(hLink);
            runText1 = new Run(msgSuf);
            tbMessage.Inlines.Add(runText1);

            this.ShowDialog();

            return MsgBoxResult;
        }

        /// <summary>
        /// Usage of CustomMessageBox
        /// 
        /// For showing a non-modal window with text and custom title: -
        /// CustomMessageBox cmb = new CustomMessageBox();
        /// MessageBoxResult msgBoxResult = cmb.ShowDialogWith("Your text message here", "Your title here");
        /// </summary>
        /// <param name="AMessageBoxText"></param>
        /// <param name="ACaption"></param>
        /// <returns></returns>
        public MessageBoxResult ShowDialogWith(string AMessageBoxText, string ACaption)
        {
            lblMainTitle.Text = ACaption;
            tbMessage.Text = AMessageBoxText;
            // Hidden keeps the close button's layout space but removes it, and this variant leaves
            // the button row untouched.
            btnClose.Visibility = Visibility.Hidden;
            // Show does not block, so the value returned below is whatever MsgBoxResult holds now,
            // which is None for a new instance.
            this.Show();

            return MsgBoxResult;
        }

        /// <summary>
        /// This only for message box conclude hyper link
        /// </summary>
        /// <param name="AMessageBoxText1">text with "%s" at the place of the hyper link</param>
        /// <param name="AMessageBoxText2">hyper link string</param>
        /// <param name="ACaption"></param>
        /// <param name="AButton"></param>
        /// <returns></returns>
        public MessageBoxResult ShowSpecialDialog(string AMessageBoxText1, string AMessageBoxText2, string ACaption, MessageBoxButton? AButton)
        {
            lblMainTitle.Text = ACaption;

            //MessageBox messageboxText use Run and HyperLink
            string Message = AMessageBoxText1;
            // AMessageBoxText1 is split at the first "%s": the text before it, then a link whose
            // visible text is AMessageBoxText2, then the rest. The link target is the fixed
            // support address, not AMessageBoxText2.
            int index_of_percent_s = Message.IndexOf("%s");
            int Flag_L = 2;  //"%s" Length
            if (index_of_percent_s < 0 || index_of_percent_s > Message.Length)
            {
                // A message without "%s" returns here without showing the window.
                return MsgBoxResult;
            }
            string Message_Sufix = Message.Substring(0, index_of_percent_s);
            string Message_About = Message.Substring(index_of_percent_s + Flag_L, Message.Length - (index_of_percent_s + Flag_L));

            Run MessageBoxText1 = new Run(Message_Sufix);
            tbMessage.Inlines.Add(MessageBoxText1);

            Run MessageBoxText22 = new Run(AMessageBoxText2);
            Hyperlink hyperlink = new Hyperlink(MessageBoxText22);
            hyperlink.NavigateUri = new Uri("http://support.example/contactus");
            hyperlink.RequestNavigate += OpenPolicy;
            hyperlink.Foreground = Utility.GetResource<System.Windows.Media.SolidColorBrush>("SXColor_accent");

            tbMessage.Inlines.Add(hyperlink);

            Run MessageBoxText3 = new Run(Message_About);
            tbMessage.Inlines.Add(MessageBoxText3);


            if (AButton != null)
            {
                InitializeButtons(AButton.Value);
            }
            else
            {
                this.gridButtons.Visibility = Visibility.Collapsed;
            }

            this.ShowDialog();

            return MsgBoxResult;
        }


        /// <summary>
        /// Ignores e.Uri and always starts the same fixed address, so the link's NavigateUri
        /// affects only what the hyperlink reports.
        /// </summary>
        private static void OpenPolicy(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start("http://support.example/contactus");
        }

        #region UI Methods

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Registered for the title grid in XAML, so the borderless window can be dragged by
            // its title bar.
            this.DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing from the title bar counts as Cancel for every button set.
            MsgBoxResult = MessageBoxResult.Cancel;

            Close();
        }

        private void InitializeButtons(MessageBoxButton AButton)
        {
            // Clearing first removes the buttons defined in XAML or added by an earlier call, so
            // repeated calls do not stack buttons.
            this.gridButtons.Children.Clear();
            // Buttons are added in order with the negative choice first and the affirmative one
            // last. Any other enum value adds none and leaves the row empty.
            switch (AButton)
            {
                case MessageBoxButton.OK:
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrOK"), MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrCancel"), MessageBoxResult.Cancel);
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrOK"), MessageBoxResult.OK);
                    break;
                case MessageBoxButton.YesNo:
                    //modify btn order for design request 
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrNo"), MessageBoxResult.No);
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrYes"), MessageBoxResult.Yes);
                    break;
                case MessageBoxButton.YesNoCancel:
                    //modify btn order for design request 
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrCancel"), MessageBoxResult.Cancel);
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrNo"), MessageBoxResult.No);
                    CreateControlButton(Utility.GetLocalizedValue<string>("resStrYes"), MessageBoxResult.Yes);
                    break;
                default:
                    break;
            }
        }

        //only for message box button  design change
        private void CreateControlButton(string AText, MessageBoxResult AMsgBoxResult, bool AIsDefault = false)
        {
            // Each button carries its result in Tag, which OnControlButtonClick reads back.
            // AIsDefault makes Enter press that button, but every caller here leaves it false.
            Button button = new Button();
            // If the style is missing, GetLocalResourceStyle returns null and the button keeps its
            // default look.
            button.Style = GetLocalResourceStyle("SXCompStyle_ButtonDialogGrey");
            button.Content = AText;
            button.Tag = AMsgBoxResult;
            button.IsDefault = AIsDefault;
            button.Click += OnControlButtonClick;

            gridButtons.Children.Add(button);
        }

        private void OnControlButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null && button.Tag is MessageBoxResult)
            {
                // A sender that is not a Button or has no MessageBoxResult tag leaves the stored
                // result unchanged, but the window still closes.
                MsgBoxResult = (MessageBoxResult)button.Tag;
            }
            this.Close();
        }

        public Style GetLocalResourceStyle(string ResName)
        {
            Style LocalResourceStyle = null;

            try
            {
                // FindResource searches this window, its ancestors and the application resources,
                // and throws when the key is absent. That exception, like a failed cast, is
                // swallowed and gives null.
                LocalResourceStyle = (Style)this.FindResource(ResName);
            }
            catch (Exception)
            {
                // ignored
            }

            return LocalResourceStyle;
        }

        public double GetLocalResourceDouble(string ResName)
        {
            double LocalResourceDouble = 0.0;

            try
            {
                // The unboxing cast needs a stored double, so a missing key or any other type, an
                // int included, falls back to 0.0.
                LocalResourceDouble = (double)this.FindResource(ResName);
            }
            catch (Exception)
            {
                // ignored
            }

            return LocalResourceDouble;
        }


        /// <summary>
        /// Shows the message box with caller-given texts for the approve and deny buttons.
        /// </summary>
        /// <param name="AMessageBoxText"></param>
        /// <param name="approveButtonText"></param>
        /// <param name="ACaption"></param>
        /// <param name="AButton"></param>
        /// <param name="denyButtonText"></param>
        /// <param name="forceShowClose"></param>
        /// <returns></returns>
        public MessageBoxResult ShowMessageBoxWithSpecificBtn(string AMessageBoxText, string approveButtonText,
                                                                           string ACaption, MessageBoxButton AButton, string denyButtonText = null, bool forceShowClose = false)
        {
            lblMainTitle.Text = ACaption;
            tbMessage.Text = AMessageBoxText;
            // Unlike InitializeButtons, this uses caller-given texts for the approve and deny
            // buttons, while Cancel stays localized. It also clears the row first.
            this.gridButtons.Children.Clear();
            if (AButton == MessageBoxButton.OKCancel || AButton == MessageBoxButton.YesNoCancel)
            {
                CreateControlButton(Utility.GetLocalizedValue<string>("resStrCancel"), MessageBoxResult.Cancel);
            }
            else
            {
                // Only sets without Cancel touch btnClose here, so for OKCancel and YesNoCancel
                // its visibility stays as it was before the call.
                btnClose.Visibility = forceShowClose ? Visibility.Visible : Visibility.Hidden;
            }

            if (AButton == MessageBoxButton.OK || AButton == MessageBoxButton.OKCancel)
            {
                CreateControlButton(approveButtonText, MessageBoxResult.OK, false);
            }
            else if (AButton == MessageBoxButton.YesNo)
            {
                // A null denyButtonText yields a No button with no caption.
                CreateControlButton(denyButtonText, MessageBoxResult.No, false);
                CreateControlButton(approveButtonText, MessageBoxResult.Yes, false);
            }
            else if (AButton == MessageBoxButton.YesNoCancel)
            {
                CreateControlButton(denyButtonText, MessageBoxResult.No, false);
                CreateControlButton(approveButtonText, MessageBoxResult.Yes, false);

            }

            this.ShowDialog();


            return MsgBoxResult;
        }

        public MessageBoxResult ShowMessageBoxWithoutCloseBtn(string AMessageBoxText, string approveButtonText,
                                                              string ACaption, MessageBoxButton AButton, string denyButtonText = null)
        {
            // Hiding the close button here first matters for OKCancel and YesNoCancel, where
            // ShowMessageBoxWithSpecificBtn leaves btnClose alone. For the other sets it hides the
            // button again itself.
            this.btnClose.Visibility = Visibility.Hidden;
            ShowMessageBoxWithSpecificBtn(AMessageBoxText, approveButtonText, ACaption, AButton, denyButtonText);

            return MsgBoxResult;
        }

        #endregion
    }
}
