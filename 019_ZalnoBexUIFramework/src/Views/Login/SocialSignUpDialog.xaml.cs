/*
 * Shows a sign-up form for a social account. Its view model is built from the account, access
 * token and user data passed in. Pressing the left button on the title grid drags the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Talrerio.Platform.Cloud;
using ZalnoBex.UI.Framework.ViewModels.Login;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Views.Login
{
    /// <summary>
    /// Interaction logic for SocialSignUpDialog.xaml
    /// </summary>
    public partial class SocialSignUpDialog : Window
    {
        public SocialSignUpDialog(SocialAccount socialAccountName, String accessToken, SocialUserData userData)
        {
            InitializeComponent();
            // DataContext is set after InitializeComponent, so bindings resolve once it is
            // assigned.
            DataContext = new SocialSignUpDialogViewModel(socialAccountName, accessToken, userData);
        }
        
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
