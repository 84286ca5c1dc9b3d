/*
 * Drives a password reset dialog: the email is checked as it is typed, and Continue validates it,
 * checks network connectivity and asks the cloud client to send a reset email. The outcome is
 * shown by toggling bound flags: either an error text with IsShowEmailMessage, or a switch from
 * the normal view to the password-changed view on success. The flags are plain properties, so the
 * helper that changes them follows each change with an explicit PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.SuperXFi.CloudSDK.Client;
using static ZalnoBex.UI.Framework.Utils.Utility;

namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    using GalaSoft.MvvmLight.Command;
    public class SuperXFiPasswordResetDialogViewModel : ViewModelBase
    {
        private const int SECONDS_TO_RESEND = 60;

        public SuperXFiPasswordResetDialogViewModel()
        {
            ContinueCommand = new RelayCommand(Continue);
            CheckEmailCommand = new RelayCommand(CheckEmail);

            // CloseCommand expects the dialog Window as its command parameter.
            CloseCommand = new RelayCommand<Window>((p) =>
            {
                CloseDialog(p);
                return;
            });

            // One cloud client per dialog, created with the application's access token.
            this.SXFiCloud = new SuperXFiCloud(ZalnoBex.UI.Framework.Utils.Constants.SxfiAppAccessToken);
        }

        public RelayCommand ContinueCommand { get; private set; }

        public RelayCommand CheckEmailCommand { get; private set; }

        public RelayCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// Async void command handler: the wait cursor is set before the checks and cleared on
        /// every exit path, including after a failed request.
        /// </summary>
        private async void Continue()
        {

            // Validates again here, so isShowEmailMsg matches the current text even if UserEmail
            // was never set.
            CheckEmail();

            bool isEmailEmpty = string.IsNullOrEmpty(userEmail);

            Mouse.OverrideCursor = Cursors.Wait;

            if (isEmailEmpty || isShowEmailMsg)
            {               
                ShowInvEmailMsg("resSXFiInvalidEmail");
                Mouse.OverrideCursor = null;
                return;
            }
            else if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                ShowInvEmailMsg("resInternetDisconnected");
                Mouse.OverrideCursor = null;
                return;
            }

            if (!string.IsNullOrEmpty(userEmail) && !isShowEmailMsg)
            {
                bool isSuccess = false;

                // Any exception from ResetPassword, not just an unknown address, ends in the
                // not-registered message.
                try
                {
                    // send reset password email API
                    await SXFiCloud.ResetPassword(userEmail, null);
                    isSuccess = true;

                }
                catch (Exception)
                {
                    Mouse.OverrideCursor = null;
                }

                if (isSuccess)
                {
                    Mouse.OverrideCursor = null;
                    // On success the form is hidden and the confirmation view is shown.
                    ChangeVisibility(false, true);
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    ShowInvEmailMsg("resEmailNotRegisteredError");
                }

            }

        }

        private void CheckEmail()
        {
            // An invalid address sets the flag that shows the error text; a valid one clears it.
            isShowEmailMsg = !EmailAddressValidity.IsEmailValid(userEmail);
            RaisePropertyChanged(() => IsShowEmailMessage);
        }

        /// <summary>
        /// Loads the localised text for the given key and shows it; it also sets isShowEmailMsg,
        /// which the next CheckEmail recomputes from the address.
        /// </summary>
        private void ShowInvEmailMsg(string msg)
        {
            invEmailMessage = GetLocalizedValue<string>(msg);
            RaisePropertyChanged(() => InvEmailMessage);
            isShowEmailMsg = true;
            RaisePropertyChanged(() => IsShowEmailMessage);
        }

        private void InitailErrorMsgVisibility()
        {
            isErrorPWDMsg = false;
            RaisePropertyChanged(() => IsErrorPWDMessage);
        }

        private void CloseDialog(object obj)
        {
            var window = obj as Window;
            window.Close();
        }

        private void ChangeVisibility(bool normalView, bool pwdChangedView)
        {
            IsNormalView = normalView;
            IsPwdChangedView = pwdChangedView;

            RaisePropertyChanged(() => IsNormalView);
            RaisePropertyChanged(() => IsPwdChangedView);
        }

        private SuperXFiCloud SXFiCloud;
        private string userEmail = "";
        private bool isNormalView = true;
        /// <summary>
        /// The first message text, loaded when the view model is constructed.
        /// </summary>
        private string invEmailMessage = GetLocalizedValue<String>("resInvEmailMsg");
        public string UserEmail
        {
            get { return userEmail; }
            // Each edit validates again and notifies IsShowEmailMessage; UserEmail itself raises
            // no change notification.
            set { userEmail = value; CheckEmail(); }
        }
        private bool isShowEmailMsg;
        private bool isPwdChangedView;
        private bool isErrorPWDMsg;
        public bool IsShowEmailMessage
        {
            get { return this.isShowEmailMsg; }
            set { isShowEmailMsg = value; }
        }
        public bool IsNormalView
        {
            get { return this.isNormalView; }
            set { isNormalView = value; }
        }
        public bool IsPwdChangedView
        {
            get { return this.isPwdChangedView; }
            set { isPwdChangedView = value; }
        }
        public bool IsErrorPWDMessage
        {
            get { return this.isErrorPWDMsg; }
            set { isErrorPWDMsg = value; }
        }
        public string InvEmailMessage
        {
            get { return this.invEmailMessage; }
            set { invEmailMessage = value; }
        }
    }
}
