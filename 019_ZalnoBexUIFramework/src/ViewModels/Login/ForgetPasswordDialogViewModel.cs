namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    using Talrerio.Platform.Analytics;
    using Talrerio.Platform.Cloud;
    using Talrerio.Platform.Cloud.Utils;

    using Talrerio.Platform.Storage;
    using ZalnoBex.UI.Framework.Utils;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Drives the forgotten-password dialog in two stages: an email step that asks the server to
    /// send a reset code, then a password step with the code, the new password and its
    /// confirmation, plus a resend countdown.
    /// </summary>
    public class ForgetPasswordDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// To count down for the resend feature.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// If the resend is available or not.
        /// </summary>
        private bool isResendAvailable;

        /// <summary>
        /// Indicate how many seconds remains to resend the veri code.
        /// </summary>
        private int secondsToResend;

        /// <summary>
        /// The new password
        /// </summary>
        private string password;

        /// <summary>
        /// The confirmation of the new password
        /// </summary>
        private string passwordConfirmation;

        /// <summary>
        /// The email validity
        /// </summary>
        private bool isEmailInvalid;

        /// <summary>
        /// If the email does not exist
        /// </summary>
        private bool _IsEmailNotExistError;

        /// <summary>
        /// The veri code
        /// </summary>
        private string resetCode;

        /// <summary>
        /// The veri code validity
        /// </summary>
        private bool isResetCodeInvalid;

        /// <summary>
        /// This flag is true if the forget password process is to check veri code.
        /// </summary>
        private bool isPasswordView;

        /// <summary>
        /// The new password validity
        /// </summary>
        private bool isPasswordValid;

        /// <summary>
        /// The confirmation of the new password validity
        /// </summary>
        private bool isConfirmPasswordValid = false;

        /// <summary>
        /// To count down the seconds of resend.
        /// </summary>
        private const int SECONDS_TO_RESEND = 60;

        /// <summary>
        /// Confirm email command.
        /// </summary>
        /// <returns>void</returns>
        public RelayCommand ConfirmEmailCommand { get; private set; }

        /// <summary>
        /// Check email command.
        /// </summary>
        /// <returns>void</returns>
        public RelayCommand CheckEmailCommand { get; private set; }

        /// <summary>
        /// Confirm password command.
        /// </summary>
        /// <returns>void</returns>
        public RelayCommand ConfirmPasswordCommand { get; private set; }

        /// <summary>
        /// Resend code command.
        /// </summary>
        /// <returns>void</returns>
        public RelayCommand ResendCodeCommand { get; private set; }

        public string Email { get; set; }

        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
                this.RaisePropertyChanged(() => this.Password);
            }
        }

        public string PasswordConfirmation
        {
            get
            {
                return this.passwordConfirmation;
            }

            set
            {
                this.passwordConfirmation = value;
                this.RaisePropertyChanged(() => this.PasswordConfirmation);
            }
        }

        public bool IsEmailInvalid
        {
            get
            {
                return this.isEmailInvalid;
            }

            set
            {
                this.isEmailInvalid = value;
                this.RaisePropertyChanged(() => this.IsEmailInvalid);
            }
        }

        public bool IsEmailNotExistError
        {
            get
            {
                return this._IsEmailNotExistError;
            }

            set
            {
                if (this._IsEmailNotExistError != value)
                {
                    this._IsEmailNotExistError = value;
                    this.RaisePropertyChanged(() => this.IsEmailNotExistError);
                }
            }
        }

        public string ResetCode
        {
            get
            {
                return this.resetCode;
            }

            set
            {
                this.resetCode = value;
                this.RaisePropertyChanged(() => this.ResetCode);
            }
        }

        public bool IsResetCodeInvalid
        {
            get
            {
                return this.isResetCodeInvalid;
            }

            set
            {
                this.isResetCodeInvalid = value;
                this.RaisePropertyChanged(() => this.IsResetCodeInvalid);
            }
        }

        public bool IsPasswordView
        {
            get
            {
                return this.isPasswordView;
            }

            set
            {
                this.isPasswordView = value;
                this.RaisePropertyChanged(() => this.IsPasswordView);
            }
        }

        /// <summary>
        /// Despite the backing field being named isPasswordValid, true here means the new password
        /// failed the check, and the same field is read directly in CheckPasswordResetData.
        /// </summary>
        public bool IsPasswordInvalid
        {
            get
            {
                return this.isPasswordValid;
            }

            set
            {
                this.isPasswordValid = value;
                this.RaisePropertyChanged(() => this.IsPasswordInvalid);
            }
        }

        /// <summary>
        /// True means the confirmation does not match the password; the backing field name says the
        /// opposite.
        /// </summary>
        public bool IsConfirmPasswordInvalid
        {
            get
            {
                return this.isConfirmPasswordValid;
            }

            set
            {
                this.isConfirmPasswordValid = value;
                this.RaisePropertyChanged(() => this.IsConfirmPasswordInvalid);
            }
        }

        /// <summary>
        /// The setter raises no change notification, so only StartResendCountdown and its timer,
        /// which raise it themselves, update the view.
        /// </summary>
        public int SecondsToResend
        {
            get
            {
                return this.secondsToResend;
            }

            set
            {
                this.secondsToResend = value;
            }
        }

        /// <summary>
        /// The setter raises no change notification; the countdown timer raises it when resend
        /// becomes possible again.
        /// </summary>
        public bool IsResendAvailable
        {
            get
            {
                return this.isResendAvailable;
            }

            set
            {
                this.isResendAvailable = value;
            }
        }

        public event EventHandler PasswordUpdatedEvent;

        /// <summary>
        /// Constructor of the forget password model, to bind the commands.
        /// </summary>
        public ForgetPasswordDialogViewModel()
        {
            // Wrapped in an async lambda because ConfirmEmail returns a Task and is also public,
            // while RelayCommand needs a void action.
            this.ConfirmEmailCommand = new RelayCommand(async () => await this.ConfirmEmail());
            this.CheckEmailCommand = new RelayCommand(this.CheckEmail);
            this.ConfirmPasswordCommand = new RelayCommand(this.ConfirmPassword);
            this.ResendCodeCommand = new RelayCommand(this.ResendCode);
        }

        /// <summary>
        /// Check with the new password and the confirm passowrd data.
        /// </summary>
        /// <returns>If the data is valid.</returns>
        private bool CheckPasswordResetData()
        {
            // A null password counts as not matching, even when the confirmation is null too.
            this.IsConfirmPasswordInvalid = !(this.Password?.Equals(this.PasswordConfirmation) ?? false);
            this.IsPasswordInvalid = !PasswordValidity.IsPasswordValid(this.Password);
            this.IsResetCodeInvalid = string.IsNullOrEmpty(this.ResetCode);

            // Reads the backing fields, which at this point hold the "invalid" flags just set
            // above, so any single failure returns false and all three error flags stay visible
            // together.
            return !(this.isResetCodeInvalid || this.isPasswordValid || this.isConfirmPasswordValid);
        }

        /// <summary>
        /// Check with the email of signing in. 
        /// </summary>
        private void CheckEmail()
        {
            this.IsEmailInvalid = !EmailAddressValidity.IsEmailValid(this.Email);
            if (this.IsEmailInvalid)
            {
                // An address that fails the format check was never sent to the server, so a
                // leftover "email not exist" message would contradict the format error.
                this.IsEmailNotExistError = false; // to hide the email not exist message.
            }
        }

        /// <summary>
        /// Set the veri code to change forgeting password.
        /// </summary>
        /// <returns>void.</returns>
        public async Task ConfirmEmail()
        {
            this.CheckEmail();
            // The wait cursor is set before the network check, so every early return has to clear
            // it again.
            Mouse.OverrideCursor = Cursors.Wait;
            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                Mouse.OverrideCursor = null;
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), null, MessageBoxButton.OK);
                return;
            }
            if (!this.isEmailInvalid)
            {
                bool result;
                result = await TalrerioAccount.Instance.ForgetPassword(this.Email);

                // if return result true, means email exist, can go to next step to reset password, else, means email not exist.
                this.IsEmailNotExistError = !result;
                // Only a known email moves the dialog to the password stage; an unknown one stays
                // on the email stage with the error shown.
                this.IsPasswordView = result;
                // The countdown starts even when the email is unknown, so resend stays locked for
                // 60 seconds either way.
                this.StartResendCountdown();
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Confirm the password to setting.
        /// </summary>
        /// <returns>void.</returns>
        private async void ConfirmPassword()
        {
            // Local validation runs first, so no network check or server call happens while any
            // field is invalid.
            bool result = this.CheckPasswordResetData();
            if (result)
            {
                if (!NetWorkConnectivity.IsNetWorkConnected())
                {
                    Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), null, MessageBoxButton.OK);
                    return;
                }
                Mouse.OverrideCursor = Cursors.Wait;
                result = await TalrerioAccount.Instance.ResetPassword(this.ResetCode, this.Password);
                if (result)
                {
                    // Signs in again with the new password right away; the reset counts as
                    // successful only if this sign-in also succeeds.
                    result = await TalrerioAccount.Instance.UserSignIn(TalrerioAccount.Instance.User.Email, this.Password);
                    if (result)
                    { 
                        // store login message to registry data
                        UserManager.Instance.RegistrationInfo.UpdateLoginWay(false);
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Reset Password", string.Empty, 1);
                    }
                    else
                    {
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Reset Password", string.Empty, 0);
                    }
                }
                else
                {
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Reset Password", string.Empty, 0);
                }

                Mouse.OverrideCursor = null;
                // Both a rejected reset and a failed sign-in end up here as a false result and are
                // shown to the user as an invalid code.
                if (result)
                {
                    this.PasswordUpdatedEvent.Invoke(this, null);
                }
                else
                {
                    this.IsResetCodeInvalid = true;
                }
            }
        }

        /// <summary>
        /// Re-send the veri code.
        /// </summary>
        /// <returns>void.</returns>
        private async void ResendCode()
        {
            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), null, MessageBoxButton.OK);
                return;
            }

            // The countdown starts before the request, so resend is locked for 60 seconds even if
            // the request fails; the result is not checked.
            this.StartResendCountdown();

            bool result;
            result = await TalrerioAccount.Instance.ForgetPassword(this.Email);
        }

        /// <summary>
        /// Start a 60s timer to user resend code.
        /// </summary>
        private void StartResendCountdown()
        {
            // Resets the count and notifies by hand because the property setters raise no change
            // notification.
            this.secondsToResend = SECONDS_TO_RESEND;
            this.RaisePropertyChanged(() => this.SecondsToResend);
            this.isResendAvailable = false;
            this.RaisePropertyChanged(() => this.IsResendAvailable);
            // Ticks once a second after a one-second delay, so resend becomes available about 61
            // seconds after start, once the count reaches 0 and one more tick passes. A new call
            // replaces the field without disposing any earlier timer.
            this.timer = new Timer(
                t =>
                {
                    // Runs on a thread-pool thread, not the UI thread; change notifications are
                    // raised from there.
                    if (this.secondsToResend > 0)
                    {
                        this.secondsToResend--;
                        this.RaisePropertyChanged(() => this.SecondsToResend);
                    }
                    else
                    {
                        this.timer.Dispose();
                        this.isResendAvailable = true;
                        this.RaisePropertyChanged(() => this.IsResendAvailable);
                    }
                },
                null,
                1000,
                1000);
        }
    }
}
