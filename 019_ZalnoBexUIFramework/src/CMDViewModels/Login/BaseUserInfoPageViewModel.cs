/*
 * Backs the account page: it signs out, opens the change-password and edit-profile dialogs, and
 * handles their confirm commands. Both dialogs get this instance as DataContext, so their bindings
 * and the done commands act on this view model's state. Each done command validates input, shows a
 * wait cursor, checks network connectivity, calls the account service and closes the dialog passed
 * in; a lost connection closes the dialog and reopens it after the message box. The remaining
 * properties are computed validation flags and show-password toggles that raise notifications only
 * on real changes.
 */
using System;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.UI.Framework.ViewModels.Login;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using ZalnoBex.UI.Framework.CMDDialogs.Login;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Cloud.Utils;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.UI.Framework.CMDViewModels.Login
{
    public class BaseUserInfoPageViewModel : UserInfoPageViewModel
    {
        public RelayCommand EditProfileCommand
        {
            get;
            private set;
        }

        public RelayCommand ChangePasswordCommand
        {
            get;
            private set;
        }

        public RelayCommand<Object> ChangePasswordDoneCommand
        {
            get;
            set;
        }

        public RelayCommand<Object> EditProfileDoneCommand
        {
            get;
            set;
        }

        public RelayCommand PopUpInfoCommand
        {
            get;
            set;
        }
        public BaseUserInfoPageViewModel(Talrerio.Platform.Devices.Models.Device device) : base(device)
        {
            EditProfileCommand = new RelayCommand(EditProfile);
            ChangePasswordCommand = new RelayCommand(ChangePassword);
            ChangePasswordDoneCommand = new RelayCommand<object>((p) => ChangePasswordDone(p));
            EditProfileDoneCommand = new RelayCommand<object>((p) => EditProfileDone(p));
            PopUpInfoCommand = new RelayCommand(PopUpInfoAction);
        }

        /// <summary>
        /// Clears the stored access token and signed-in flag as well as the in-memory token before
        /// navigating, so no session state remains for the login page.
        /// </summary>
        protected override void SignOut()
        {
            UserManager.Instance.RegistrationInfo.UpdateAccessToken("");
            UserManager.Instance.RegistrationInfo.UpdateSignedInState(false);
            TalrerioAccount.Instance.Token = null;

            LoginPageNavigatingEventHandler?.Invoke("resLoginTitle");
        }

        private void ChangePassword()
        {
            ChangePasswordDialog changePwdDialog = new ChangePasswordDialog();
            changePwdDialog.DataContext = this;
            changePwdDialog.InitializeComponent();
            changePwdDialog.Owner = System.Windows.Application.Current.MainWindow;
            bool? result = changePwdDialog.ShowDialog();
        }

        /// <summary>
        /// All three checks run before the early return, so every input error is flagged in one
        /// pass.
        /// </summary>
        private async void ChangePasswordDone(object obj)
        {
            bool hasEmptyCurrentPwd = string.IsNullOrEmpty(strCurrentPwd) ? true : false;
            // checkPwd is true when the new password fails PasswordValidity.
            bool checkPwd = PasswordValidity.IsPasswordValid(strPwd) ? false : true;
            // With a null strPwd the comparison yields null, which is not equal to false, so no
            // mismatch is reported; strPwd "abc" against "abd" gives false and flags the confirm
            // box.
            bool checkConfirmPwd = strPwd?.Equals(strConfirmPwd) == false;

            // The command parameter must be this tuple of three password boxes and the dialog
            // window; any other object throws on the cast.
            Tuple<PasswordBox, PasswordBox, PasswordBox, Window> values =
                                (Tuple<PasswordBox, PasswordBox, PasswordBox, Window>)obj;

            if (hasEmptyCurrentPwd)
            {
                isErrorCurrentPWDMsg = true;
                RaisePropertyChanged(() => IsErrorCurrentPWDMessage);

            }
            if (checkPwd)
            {
                incorrectNewPwd = Utility.GetLocalizedValue<string>("resInvPwdInfo");
                RaisePropertyChanged(() => IncorrectNewPwd);
                isErrorPWDMsg = true;
                RaisePropertyChanged(() => IsErrorPWDMessage);
            }
            if (checkConfirmPwd)
            {
                incorrectConfirmPwd = Utility.GetLocalizedValue<string>("resWrgCfmPwdMsg");
                RaisePropertyChanged(() => IncorrectConfirmPwd);
                isErrorConfirmPWDMsg = true;
                RaisePropertyChanged(() => IsErrorConfirmPWDMessage);
            }

            if (hasEmptyCurrentPwd || checkPwd || checkConfirmPwd)
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            strEmail = TalrerioAccount.Instance.User.Email;

            if (NetWorkConnectivity.IsNetWorkConnected())
            {
                bool succeed = true;

                // Signing in with the account's email and the current password confirms that
                // password before ChangePassword is called.
                succeed = await TalrerioAccount.Instance.UserSignIn(strEmail, strCurrentPwd);
                if (succeed)
                {
                    succeed = await TalrerioAccount.Instance.ChangePassword(strCurrentPwd, strPwd);
                    if (succeed)
                    {
                        //change password ok
                        Mouse.OverrideCursor = null;

                        isErrorCurrentPWDMsg = false;
                        RaisePropertyChanged(() => IsErrorCurrentPWDMessage);

                        values.Item1.Clear();
                        values.Item2.Clear();
                        values.Item3.Clear();
                        values.Item4.Close();

                        Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resPasswordChanged"),
                                        null, MessageBoxButton.OK);
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;

                        values.Item1.Clear();
                        values.Item2.Clear();
                        values.Item3.Clear();
                        values.Item4.Close();

                        var messageBoxResult = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resResetFailInfo"),
                                        null, MessageBoxButton.OK);

                        // Any result other than None reopens a fresh, cleared dialog for another
                        // attempt.
                        if (messageBoxResult != MessageBoxResult.None)
                            ChangePassword();
                    }
                }
                else
                {
                    // A rejected current password keeps the dialog open, flags only the
                    // current-password field and clears only the first box, so the new password
                    // entries remain.
                    Mouse.OverrideCursor = null;

                    isErrorCurrentPWDMsg = true;
                    RaisePropertyChanged(() => IsErrorCurrentPWDMessage);

                    values.Item1.Clear();
                }
            }
            else
            {
                // Offline, the wait cursor was already set, so it is reset here before the dialog
                // closes and the reopen prompt appears.
                Mouse.OverrideCursor = null;

                values.Item1.Clear();
                values.Item2.Clear();
                values.Item3.Clear();
                values.Item4.Close();

                var messageBoxResult = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"),
                                        null, MessageBoxButton.OK);

                //Open EditPassword dialog when clicked OK/X button
                if (messageBoxResult != MessageBoxResult.None)
                    ChangePassword();
            }
        }

        /// <summary>
        /// The selected month and year are seeded from the stored values, so each opening,
        /// including a reopen after a network failure, drops unsaved month and year choices.
        /// </summary>
        private void EditProfile()
        {

            selectedYear = strYear;
            RaisePropertyChanged(() => SelectedYear);
            selectedMonth = strMonth;
            RaisePropertyChanged(() => SelectedMonth);

            EditProfileDialog dlg = new EditProfileDialog();
            dlg.DataContext = this;
            dlg.InitializeComponent();
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            bool? result = dlg.ShowDialog();
        }

        private async void EditProfileDone(object obj)
        {
            // Raising both flags lets the dialog show empty-name errors before the blank check
            // stops the save.
            RaisePropertyChanged(() => IsEmptyFNameMessage);
            RaisePropertyChanged(() => IsEmptyLNameMessage);

            if (IsEmptyFNameMessage || IsEmptyLNameMessage)
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            Window dialog = obj as Window;

            // DateTime.Parse throws FormatException if the formatted month and year cannot be
            // parsed.
            DateTime? dob = DateTime.Parse(Utility.FormatDateofBirth(selectedMonth, selectedYear, months));

            // The selected country, which starts as the stored one, is sent; with none the stored
            // country or the current region is used.
            if (string.IsNullOrEmpty(selectedCountry))
                selectedCountry = StrRegion;

            if (NetWorkConnectivity.IsNetWorkConnected())
            {
                // RegionInfo throws ArgumentException if the converted country name is not a
                // recognised region.
                var country = new System.Globalization.RegionInfo((CountryNameConverter.Converter(selectedCountry)));

                bool succeed = await TalrerioAccount.Instance.UpdateUserProfile(strFirstName, strLastName, null, dob, country, isLiketoReceiveNews);

                if (succeed)
                {
                    //after email,refresh useraccount info
                    succeed = await TalrerioAccount.Instance.FetchUser();
                    // The dialog closes and the page refreshes only when both the update and the
                    // refetch succeed; if the refetch fails the dialog stays open and no analytics
                    // event is sent.
                    if (succeed)
                    {
                        dialog.Close();
                        RefreshPage();
                        RefreshUserName();
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Profile", "Edit", 1);
                    }
                }
                else
                {
                    // A failed update is reported with value 0 and the dialog stays open for
                    // correction.
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Profile", "Edit", 0);
                }

                Mouse.OverrideCursor = null;
            }
            else
            {
                // The dialog closes before the message box and EditProfile reopens it unless the
                // result is None; names already typed stay, since EditProfile resets only month
                // and year.
                Mouse.OverrideCursor = null;

                dialog.Close();

                var messageBoxResult = Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"),
                                                null, MessageBoxButton.OK);

                //Open EditProfile dialog when clicked OK/X button
                if (messageBoxResult != MessageBoxResult.None)
                    EditProfile();
            }

        }

        private void PopUpInfoAction()
        {
            // The localized info text gets a trailing newline and is shown under the localized
            // title.
            string messageInfo = Utility.GetLocalizedValue<string>("resUserDOBInfo") + "\n";
            Utility.ShowMessageBox(messageInfo, Utility.GetLocalizedValue<string>("resSocialDOB"), MessageBoxButton.OK);
        }

        public bool IsAvailableInCountry
        {
            get
            {
                // The flag depends on Utility.IsFeatureSupported for RestrictedFeature.SXFI.
                return Utility.IsFeatureSupported(RestrictedFeature.SXFI);
            }
        }


        /// <summary>
        /// These flags are recomputed on every read, so they only reach the view when raised
        /// explicitly, as EditProfileDone does for the two name flags.
        /// </summary>
        public bool IsEmptyFNameMessage
        {
            get { return string.IsNullOrWhiteSpace(StrFirstName); }
        }

        public bool IsEmptyLNameMessage
        {
            get { return string.IsNullOrWhiteSpace(StrLastName); }
        }

        public bool IsEmptyMonthMessage
        {
            get { return string.IsNullOrEmpty(SelectedMonth); }
        }

        public bool IsEmptyYearMessage
        {
            get { return string.IsNullOrEmpty(SelectedYear); }
        }


        private bool isShowCurrentPassword;
        public bool IsShowCurrentPassword
        {
            get { return isShowCurrentPassword; }
            set
            {
                // A notification is raised only when the value changes, so setting the same value
                // again does nothing; the two toggles below follow the same rule.
                if (value != isShowCurrentPassword)
                {
                    isShowCurrentPassword = value;
                    RaisePropertyChanged(() => IsShowCurrentPassword);
                }
            }
        }

        private bool isShowNewPassword;
        public bool IsShowNewPassword
        {
            get { return isShowNewPassword; }
            set
            {
                if (value != isShowNewPassword)
                {
                    isShowNewPassword = value;
                    RaisePropertyChanged(() => IsShowNewPassword);
                }
            }
        }

        private bool isShowConfirmPassword;
        public bool IsShowConfirmPassword
        {
            get { return isShowConfirmPassword; }
            set
            {
                if (value != isShowConfirmPassword)
                {
                    isShowConfirmPassword = value;
                    RaisePropertyChanged(() => IsShowConfirmPassword);
                }
            }
        }
    }
}
