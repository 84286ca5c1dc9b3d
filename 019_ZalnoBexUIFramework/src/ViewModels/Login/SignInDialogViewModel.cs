/*
 * Drives a sign-in dialog. The sign-in command first checks the entered password locally, then
 * awaits the account sign-in, copies the returned token and raises CompletedEvent with IsSignedIn
 * set. The forgot-password command raises the same event with ContinueForgotPassword set instead.
 * IsPasswordWrong is refreshed by the local check at the start of every sign-in attempt, so the
 * view can flag a password before any remote call is made.
 */
using GalaSoft.MvvmLight;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using System;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    using GalaSoft.MvvmLight.Command;
    /// <summary>
    /// Carries the outcome to CompletedEvent handlers: the sign-in path sets only IsSignedIn and
    /// the forgot-password path sets only ContinueForgotPassword.
    /// </summary>
    public class SignInEventArgs : EventArgs
    {
        public Boolean IsSignedIn { get; set; }

        public Boolean ContinueForgotPassword { get; set; }

        public SignInEventArgs() : base()
        {

        }
    }
    public class SignInDialogViewModel : ViewModelBase
    {
        private bool isPasswordWrong = false;

        public RelayCommand SignInCommand { get; private set; }

        public RelayCommand ForgetPasswordCommand { get; private set; }

        /// <summary>
        /// Handlers receive a SignInEventArgs through the EventArgs parameter and read its flags to
        /// learn which path ended the dialog.
        /// </summary>
        public event EventHandler CompletedEvent;

        public SignInDialogViewModel()
        {
            SignInCommand = new RelayCommand(SignIn, false);
            ForgetPasswordCommand = new RelayCommand(ForgetPassword, false);
        }
        /// <summary>
        /// The method is async void so it can serve as a RelayCommand action. The wait cursor is
        /// set only after the local check passes, and it is cleared once the awaited call returns.
        /// </summary>
        private async void SignIn()
        {
            bool checkPassword = CheckPassword();

            if (checkPassword)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                bool signInStatus = await TalrerioAccount.Instance.UserSignIn(UserEmail, Password);
                
                if (signInStatus)
                {
                    // The token is copied before CompletedEvent fires, so handlers can already
                    // read Token.
                    Token = TalrerioAccount.Instance.Token;
                    SignedIn();
                }
                else
                {
                    IsPasswordWrong = PasswordValidity.IsPasswordValid(Password);
                    RaisePropertyChanged(() => IsPasswordWrong);
                }
                Mouse.OverrideCursor = null;
            }
        }

        private void ForgetPassword()
        {
            SignInEventArgs args = new SignInEventArgs()
            {
                ContinueForgotPassword = true
            };

            CompletedEvent(this, args);
        }

        private void SignedIn()
        {
            SignInEventArgs args = new SignInEventArgs()
            {
                IsSignedIn = true
            };

            CompletedEvent(this, args);
        }

        /// <summary>
        /// Returns true when the password passes the local rule. It also sets IsPasswordWrong
        /// through its setter, which raises PropertyChanged.
        /// </summary>
        private bool CheckPassword()
        {
            IsPasswordWrong = !PasswordValidity.IsPasswordValid(Password);
            return !IsPasswordWrong;
        }

        public string UserEmail { get; set; }

        public string Password { get; set; }

        public string Token { get; set; }

        public bool IsPasswordWrong
        {
            get { return isPasswordWrong; }
            set
            {
                isPasswordWrong = value;
                RaisePropertyChanged(() => IsPasswordWrong);
            }
        }
    }
}
