/*
 * Drives a signed-in user's profile page, which has three modes: showing the profile, editing it,
 * and changing the password. ChangeVisibility sets the three view flags and ChangeButtonVisibility
 * sets the nullable button states, and every command switches modes through these two. Profile
 * data comes from TalrerioAccount.Instance.User and the stored registration info. UpdatePage and
 * RefreshPage copy it into fields and raise change notifications, and ParseExtractDOB turns the
 * birth date into month and year text. The password boxes pass their text in through the changed
 * commands, and the validation commands set error flags that ChangePasswordDone reads later.
 * Saving checks network connectivity first, then awaits the account calls under a wait cursor.
 */
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views.Login;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.ViewModels.Login {
    // Inside the namespace so MvvmLight's RelayCommand wins over ViewModels.RelayCommand.
    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// OnUILanguageChanged overrides a hook of ProductPageContainerViewModel, and the constructor
    /// passes the device straight to it.
    /// </summary>
    public class UserInfoPageViewModel : ProductPageContainerViewModel {

        /// <summary>
        /// SignOut raises this with the key resLogin. If nothing subscribes, sign-out still clears
        /// the stored token and signed-in state but raises nothing.
        /// </summary>
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;
        /// <summary>
        /// EditProfileDone calls this after the saved profile has been fetched back and the page
        /// refreshed.
        /// </summary>
        public RefreshUserNameEventHandler RefreshUserName;

        private string strRegion;
        /// <summary>
        /// strMonth and strYear hold the stored birth month and year as text, and are empty when
        /// the stored date is 1900-01-01. The selected fields hold the edit form's current choices.
        /// </summary>
        protected string strMonth;
        protected string strYear;
        protected string strFirstName;
        protected string strLastName;
        protected string selectedCountry;
        protected string selectedMonth;
        protected string selectedYear;

        protected bool isLiketoReceiveNews;
        private bool isEditProfileView;
        private bool isChangePasswordView;
        /// <summary>
        /// The three button states are always set together by ChangeButtonVisibility. They are null
        /// in the plain profile mode and true or false in the edit and password modes.
        /// </summary>
        private bool? isEditProfileButton;
        private bool? isChangePasswordButton;
        private bool? isSignOutButton;
        protected bool isErrorCurrentPWDMsg;
        protected bool isErrorPWDMsg;
        protected bool isErrorConfirmPWDMsg;
        private bool isEmptyFNameMsg;
        private bool isEmptyLNameMsg;
        private List<string> countries;
        protected List<string> months;
        private List<string> years;
        /// <summary>
        /// The password fields are copied from the PasswordBoxes by the changed commands, because
        /// the view hands over the boxes rather than binding their text.
        /// </summary>
        protected string strEmail = "";
        protected string strPwd = "";
        protected string strConfirmPwd = "";
        protected string strCurrentPwd = "";
        /// <summary>
        /// This name replaces userPhotoPath whenever UpdatePage finds the path empty.
        /// </summary>
        protected string defaultPhotoPath = "ImageDefaultUserPhoto";
        private string userPhotoPath = "ImageDefaultUserPhoto";

        /// <summary>
        /// These three are the only flags here whose setters raise PropertyChanged themselves.
        /// </summary>
        private bool isShowCurrentPassword = true;
        private bool isShowNewPassword = true;
        private bool isShowConfirmPassword = true;

        /// <summary>
        /// At most one of the three view flags is true at a time, because ChangeVisibility is only
        /// called with one true argument.
        /// </summary>
        private bool isUserInfoView = true;
        /// <summary>
        /// ChangePasswordDone fills these error texts, either with an empty-field message or with a
        /// specific error such as a wrong current password.
        /// </summary>
        private string incorrectPwd = "";
        protected string incorrectNewPwd = "";
        protected string incorrectConfirmPwd = "";

        /// <summary>
        /// Builds the month, year and country lists, creates the commands, picks the region and
        /// starts in the profile mode. The name, birth date and photo are not loaded here;
        /// UpdatePage loads them.
        /// </summary>
        public UserInfoPageViewModel(Device device) : base(device) {
            InitializeCountryList();
            InitializeMonths();
            years = Utility.InitYears();
            EditProfileDoneCommand = new RelayCommand(EditProfileDone);
            EditProfileCancelCommand = new RelayCommand(EditProfileCancel);
            EditProfileCommand = new RelayCommand(EditProfile);
            ChangePasswordCommand = new RelayCommand<object>((p) => ChangePassword(p));

            SignOutCommand = new RelayCommand(SignOut);
            CheckPwdValidation = new RelayCommand(CheckPassword);
            CheckConfirmPwdValidation = new RelayCommand(CheckConfirmPassword);
            CheckFNameEmpty = new RelayCommand(CheckFirstName);
            CheckLNameEmpty = new RelayCommand(CheckLastName);
            ForgetPasswordCommand = new RelayCommand(ForgetPassword);
            ChangePasswordDoneCommand = new RelayCommand<object>((p) => ChangePasswordDone(p));

            // When no country is stored, the region of the current culture is used, so en-US gives
            // "United States".
            strRegion = UserManager.Instance.RegistrationInfo.GetCountry();
            if (string.IsNullOrEmpty(strRegion)) {
                RegionInfo regionInfo = new RegionInfo(CultureInfo.CurrentCulture.LCID);
                strRegion = regionInfo.EnglishName;
            }
            isEditProfileView = false;
            isChangePasswordView = false;
            isUserInfoView = true;

            isEditProfileButton = null;
            isChangePasswordButton = null;
            isSignOutButton = null;

            // strMonth and strYear are not filled yet at this point, so both selections start out
            // null until EditProfile or a language change copies them.
            selectedMonth = strMonth;
            selectedYear = strYear;
            selectedCountry = strRegion;
            // The email is read from the signed-in user, so a user must already be signed in when
            // this view model is built.
            strEmail = TalrerioAccount.Instance.User.Email;
            this.RaisePropertyChanged<string>(() => StrEmail);
            InitializeErrorMsgVisibility();
        }

        public RelayCommand EditProfileCancelCommand { get; private set; }
        public RelayCommand EditProfileDoneCommand { get; private set; }
        public RelayCommand<object> ChangePasswordDoneCommand { get; set; }
        public RelayCommand EditProfileCommand { get; private set; }
        public RelayCommand<object> ChangePasswordCommand { get; private set; }
        public RelayCommand SignOutCommand { get; private set; }
        public RelayCommand CheckPwdValidation { get; private set; }
        public RelayCommand CheckConfirmPwdValidation { get; private set; }
        public RelayCommand CheckFNameEmpty { get; private set; }
        public RelayCommand CheckLNameEmpty { get; private set; }
        /// <summary>
        /// Each read of these three properties creates a new command instance. Each command hands a
        /// PasswordBox to its handler.
        /// </summary>
        public ICommand CurPasswordChangedCommand {
            get { return new RelayCommand<object>(CurPasswordChanged, null); }
        }
        public ICommand NewPasswordChangedCommand {
            get { return new RelayCommand<object>(NewPasswordChanged, null); }
        }
        public ICommand ConfirmPasswordChangedCommand {
            get { return new RelayCommand<object>(ConfirmPasswordChanged, null); }
        }

        public RelayCommand ForgetPasswordCommand {
            get;
            private set;
        }

        /// <summary>
        /// Loads the displayed profile from the signed-in user and the stored registration info. If no
        /// country is stored, the region of the current culture is used.
        /// </summary>
        public void UpdatePage() {
            strFirstName = TalrerioAccount.Instance.User.FirstName;
            strLastName = TalrerioAccount.Instance.User.LastName;

            ParseExtractDOB(TalrerioAccount.Instance.User.DateOfBirth);
            // The path is set to empty, so the check below always replaces it with the default
            // photo name.
            userPhotoPath = "";

            if (string.IsNullOrEmpty(userPhotoPath)) {
                userPhotoPath = defaultPhotoPath;
            }

            this.RaisePropertyChanged<string>(() => UserPhotoPath);

            // This uses the same region fallback as the constructor, so a cleared stored country
            // shows the culture's region again.
            strRegion = UserManager.Instance.RegistrationInfo.GetCountry();
            if (string.IsNullOrEmpty(strRegion)) {
                RegionInfo regionInfo = new RegionInfo(CultureInfo.CurrentCulture.LCID);
                strRegion = regionInfo.EnglishName;
            }

            this.isLiketoReceiveNews = TalrerioAccount.Instance.User.WantsEmail;
            this.RaisePropertyChanged<bool>(() => IsLiketoReceiveNews);

            this.RaisePropertyChanged<string>(() => StrRegion);
        }

        public List<string> Countries {
            get {
                return countries;
            }
        }

        private void InitializeCountryList() {
            countries = Utility.GetCountryList();
        }

        /// <summary>
        /// The months list is rebuilt, and the birth date is parsed again with the current UI
        /// culture. The month selection is then reset from the newly formatted name, but the year
        /// is left alone.
        /// </summary>
        protected override void OnUILanguageChanged() {
            InitializeMonths();
            ParseExtractDOB(TalrerioAccount.Instance.User.DateOfBirth);
            selectedMonth = strMonth;
            this.RaisePropertyChanged<string>(() => SelectedMonth);
        }

        public List<string> Months {
            get {
                return months;
            }
        }

        private void InitializeMonths() {
            months = Utility.GetMonths();
        }

        public List<string> Years {
            get {
                return years;
            }
        }

        /// <summary>
        /// Only the three password error flags are cleared here. The first and last name flags keep
        /// their values.
        /// </summary>
        private void InitializeErrorMsgVisibility() {
            isErrorConfirmPWDMsg = false;
            this.RaisePropertyChanged<bool>(() => IsErrorConfirmPWDMessage);
            isErrorPWDMsg = false;
            this.RaisePropertyChanged<bool>(() => IsErrorPWDMessage);
            isErrorCurrentPWDMsg = false;
            this.RaisePropertyChanged<bool>(() => IsErrorCurrentPWDMessage);
        }

        /// <summary>
        /// Returns to the profile mode without saving. The edited field values are not reloaded
        /// here.
        /// </summary>
        private void EditProfileCancel() {
            ChangeVisibility(true, false, false);
            ChangeButtonVisibility(null, null, null);
            InitializeErrorMsgVisibility();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The wait cursor it sets is cleared on
        /// each of its exit paths after the connectivity check.
        /// </summary>
        private async void EditProfileDone() {
            // A missing name stops the save silently. The CheckFNameEmpty and CheckLNameEmpty
            // commands are what show the empty-name flags.
            if (String.IsNullOrEmpty(StrFirstName) || String.IsNullOrEmpty(strLastName))
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            // 1900-01-01 is the placeholder date that ParseExtractDOB turns back into an empty
            // month and year. It is sent when either month or year is not chosen.
            string dateOfBirth = "1900-01-01";
            if (!string.IsNullOrEmpty(selectedMonth) && !string.IsNullOrEmpty(selectedYear))
                dateOfBirth = Utility.FormatDateofBirth(selectedMonth, selectedYear, months);

            selectedCountry = "";

            // Without a connection, the cursor is restored and a message is shown. No account call
            // is made.
            bool bInternetConnected = Talrerio.Platform.Cloud.Utils.NetWorkConnectivity.IsNetWorkConnected();
            if (!bInternetConnected) {
                Mouse.OverrideCursor = null;
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), null, MessageBoxButton.OK);
                return;
            }

                        // The profile is updated first and then fetched back, so the page shows
                        // what the server returns rather than the edited fields.
                        if (await TalrerioAccount.Instance.UpdateUserProfile(strFirstName, strLastName, TalrerioAccount.Instance.User.Email, DateTime.Parse(dateOfBirth), CountryNameConverter.StringToRegionInfoConverter(selectedCountry), isLiketoReceiveNews)) {
                // If the fetch fails, the page stays in edit mode and no analytics event is sent.
                if (await TalrerioAccount.Instance.FetchUser()) {
                    RefreshPage();

                    strRegion = UserManager.Instance.RegistrationInfo.GetCountry();
                    this.RaisePropertyChanged<string>(() => StrRegion);
                    RefreshUserName();
                    ChangeVisibility(true, false, false);
                    ChangeButtonVisibility(null, null, null);

                    // The analytics event sends value 1 after a successful update and fetch. The
                    // else branch sends 0 when the update itself fails.
                    Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("User", "Profile", "Edit", 1);
                }
            }
            else {
                Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("User", "Profile", "Edit", 0);
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Copies the stored month and year into the edit selections, so the form starts from the
        /// saved birth date. Empty strings are copied when no date is stored.
        /// </summary>
        private void EditProfile() {
            ChangeVisibility(false, true, false);
            ChangeButtonVisibility(true, false, false);
            selectedYear = strYear;
            this.RaisePropertyChanged<string>(() => SelectedYear);
            selectedMonth = strMonth;
            this.RaisePropertyChanged<string>(() => SelectedMonth);
        }

        /// <summary>
        /// The command parameter must be a Tuple of three PasswordBoxes in the order current, new,
        /// confirm. Item1 is focused on a wrong current password, Item2 on a bad new password and
        /// Item3 on a mismatch.
        /// </summary>
        private async void ChangePasswordDone(object obj) {
            bool bCPwdEmpty = string.IsNullOrEmpty(strCurrentPwd);
            bool bPwdEmpty = string.IsNullOrEmpty(strPwd);
            bool bCfmPwdEmpty = string.IsNullOrEmpty(strConfirmPwd);
            Tuple<PasswordBox, PasswordBox, PasswordBox> tuple = (Tuple<PasswordBox, PasswordBox, PasswordBox>)obj;

            // If all three boxes are empty, the press acts as a cancel: it goes back to the
            // profile mode and clears the errors.
            if (bCPwdEmpty && bPwdEmpty && bCfmPwdEmpty) {
                ChangeVisibility(true, false, false);
                ChangeButtonVisibility(null, null, null);
                InitializeErrorMsgVisibility();
                return;
            }

            // Each empty box gets its own message, built by Utility.CustomMessage from the
            // resEmptySerialNo resource and that field's resource. All missing fields are flagged
            // before returning.
            if (bCPwdEmpty) {
                incorrectPwd = Utility.CustomMessage(Utility.GetLocalizedValue<string>("resEmptySerialNo"), Utility.GetLocalizedValue<string>("resCurrentPassword"));
                this.RaisePropertyChanged<string>(() => IncorrectPwd);
                isErrorCurrentPWDMsg = true;
                this.RaisePropertyChanged<bool>(() => IsErrorCurrentPWDMessage);
            }

            if (bPwdEmpty) {
                incorrectNewPwd = Utility.CustomMessage(Utility.GetLocalizedValue<string>("resEmptySerialNo"), Utility.GetLocalizedValue<string>("resNewPassword"));
                this.RaisePropertyChanged<string>(() => IncorrectNewPwd);
                isErrorPWDMsg = true;
                this.RaisePropertyChanged<bool>(() => IsErrorPWDMessage);
            }

            if (bCfmPwdEmpty) {
                incorrectConfirmPwd = Utility.CustomMessage(Utility.GetLocalizedValue<string>("resEmptySerialNo"), Utility.GetLocalizedValue<string>("resConfirmPassword"));
                this.RaisePropertyChanged<string>(() => IncorrectConfirmPwd);
                isErrorConfirmPWDMsg = true;
                this.RaisePropertyChanged<bool>(() => IsErrorConfirmPWDMessage);
            }

            if (bCPwdEmpty || bPwdEmpty || bCfmPwdEmpty)
                return;

            // isErrorPWDMsg is not recomputed here; it comes from the last run of CheckPassword.
            // Only the confirmation check is rerun, with its result stored in
            // isErrorConfirmPWDMsg.
            IsConfirmPwdValid();
            // When both flags are clear, the current password is verified by signing in with the
            // stored email, and only then is the password changed.
            if (!isErrorPWDMsg && !isErrorConfirmPWDMsg) {
                Mouse.OverrideCursor = Cursors.Wait;

                strEmail = TalrerioAccount.Instance.User.Email;
                this.RaisePropertyChanged<string>(() => StrEmail);

                bool bInternetConnected = Talrerio.Platform.Cloud.Utils.NetWorkConnectivity.IsNetWorkConnected();
                if (!bInternetConnected) {
                    Mouse.OverrideCursor = null;
                    Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), null, MessageBoxButton.OK);
                    return;
                }

                if (await TalrerioAccount.Instance.UserSignIn(strEmail, strCurrentPwd)) {
                    // On success the boxes are cleared and the view returns to the profile mode.
                    // On failure a message is shown and the form stays open.
                    if (await TalrerioAccount.Instance.ChangePassword(strCurrentPwd, strPwd)) {
                        Mouse.OverrideCursor = null;
                        isErrorCurrentPWDMsg = false;
                        this.RaisePropertyChanged<bool>(() => IsErrorCurrentPWDMessage);
                        Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resPasswordChanged"), null, MessageBoxButton.OK);
                        ChangeVisibility(true, false, false);
                        tuple.Item1.Clear();
                        tuple.Item2.Clear();
                        tuple.Item3.Clear();
                        ChangeButtonVisibility(null, null, null);
                    }
                    else {
                        Mouse.OverrideCursor = null;
                        Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resResetFailInfo"), null, MessageBoxButton.OK);
                    }
                }
                else {
                    // A failed sign-in is reported as a wrong current password, and that box's
                    // text is selected so it can be retyped.
                    Mouse.OverrideCursor = null;
                    incorrectPwd = Utility.GetLocalizedValue<string>("resWrongCurrentPassword");
                    this.RaisePropertyChanged<string>(() => IncorrectPwd);
                    isErrorCurrentPWDMsg = true;
                    this.RaisePropertyChanged<bool>(() => IsErrorCurrentPWDMessage);
                    tuple.Item1.Focus();
                    tuple.Item1.SelectAll();
                }
            }
            else {
                Mouse.OverrideCursor = null;
                // When both errors are set, the new-password format error takes priority and the
                // mismatch message is not shown.
                if (isErrorPWDMsg) {
                    incorrectNewPwd = Utility.GetLocalizedValue<string>("resWrongPasswordFormat");
                    this.RaisePropertyChanged<string>(() => IncorrectNewPwd);
                    isErrorPWDMsg = true;
                    this.RaisePropertyChanged<bool>(() => IsErrorPWDMessage);
                    tuple.Item2.Focus();
                    tuple.Item2.SelectAll();
                }
                else {
                    incorrectConfirmPwd = Utility.GetLocalizedValue<string>("resWrgCfmPwdMsg");
                    this.RaisePropertyChanged<string>(() => IncorrectConfirmPwd);
                    isErrorConfirmPWDMsg = true;
                    this.RaisePropertyChanged<bool>(() => IsErrorConfirmPWDMessage);
                    tuple.Item3.Focus();
                    tuple.Item3.SelectAll();
                }
            }
        }

        /// <summary>
        /// Opens the password mode with empty boxes and no error flags, so values typed earlier
        /// never carry over.
        /// </summary>
        private void ChangePassword(object obj) {
            Tuple<PasswordBox, PasswordBox, PasswordBox> tuple = (Tuple<PasswordBox,
                          PasswordBox, PasswordBox>)obj;

            tuple.Item1.Clear();
            tuple.Item2.Clear();
            tuple.Item3.Clear();
            InitializeErrorMsgVisibility();
            ChangeVisibility(false, false, true);
            ChangeButtonVisibility(false, true, false);
        }

        /// <summary>
        /// Clears the stored access token and signed-in state before resetting the page. The view
        /// is therefore back in the profile mode before the navigation handler runs.
        /// </summary>
        protected virtual void SignOut() {
            UserManager.Instance.RegistrationInfo.UpdateAccessToken("");
            UserManager.Instance.RegistrationInfo.UpdateSignedInState(false);
            ChangeButtonVisibility(null, null, null);
            ChangeVisibility(true, false, false);
            if (null != LoginPageNavigatingEventHandler) {
                LoginPageNavigatingEventHandler("resLogin");
            }
        }

        /// <summary>
        /// Typing in the current-password box clears its error at once. The new and confirm boxes
        /// only store the text, and their errors stay until rechecked.
        /// </summary>
        private void CurPasswordChanged(object obj) {
            PasswordBox passwordBox = (PasswordBox)obj;
            strCurrentPwd = passwordBox.Password;
            isErrorCurrentPWDMsg = false;
            this.RaisePropertyChanged<bool>(() => IsErrorCurrentPWDMessage);
        }
        private void NewPasswordChanged(object obj) {
            PasswordBox passwordBox = (PasswordBox)obj;
            strPwd = passwordBox.Password;
        }

        private void ConfirmPasswordChanged(object obj) {
            PasswordBox passwordBox = (PasswordBox)obj;
            strConfirmPwd = passwordBox.Password;
        }

        /// <summary>
        /// The dialog is modal and owned by the main window. Only a true result refreshes the name
        /// and birth date and returns to the profile mode; false or null leaves the current mode.
        /// </summary>
        private void ForgetPassword() {
            Window window = new ForgetPasswordDialog();
            window.Owner = Application.Current.MainWindow;
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value) {
                RefreshPage();
                ChangeVisibility(true, false, false);
                ChangeButtonVisibility(null, null, null);
            }
        }

        /// <summary>
        /// Each mode is one true flag: (true,false,false) shows the profile, (false,true,false) the
        /// edit form, and (false,false,true) the password form.
        /// </summary>
        private void ChangeVisibility(bool bUserInfo, bool bEditProfile, bool bChangePassword) {
            isUserInfoView = bUserInfo;
            this.RaisePropertyChanged<bool>(() => IsUserInfoView);
            isEditProfileView = bEditProfile;
            this.RaisePropertyChanged<bool>(() => IsEditProfileView);
            isChangePasswordView = bChangePassword;
            this.RaisePropertyChanged<bool>(() => IsChangePasswordView);
        }

        /// <summary>
        /// Each field is raised individually, because the matching property setters raise no
        /// notifications.
        /// </summary>
        private void ChangeButtonVisibility(bool? btnEditProfile, bool? btnChangePassword, bool? btnSignOut) {
            isEditProfileButton = btnEditProfile;
            this.RaisePropertyChanged<bool?>(() => IsEditProfileButton);
            isChangePasswordButton = btnChangePassword;
            this.RaisePropertyChanged<bool?>(() => IsChangePasswordButton);
            isSignOutButton = btnSignOut;
            this.RaisePropertyChanged<bool?>(() => IsSignOutButton);
        }
        /// <summary>
        /// Reloads the name and birth date from the signed-in user. Region, photo and the newsletter
        /// choice are left as they are.
        /// </summary>
        protected void RefreshPage() {
            strFirstName = TalrerioAccount.Instance.User.FirstName;
            strLastName = TalrerioAccount.Instance.User.LastName;
            // The birth date is parsed again so that StrMonth and StrYear follow the fetched
            // value.
            ParseExtractDOB(TalrerioAccount.Instance.User.DateOfBirth);
            this.RaisePropertyChanged<string>(() => StrFirstName);
            this.RaisePropertyChanged<string>(() => StrLastName);
        }

        #region properties

        /// <summary>
        /// Like most properties below, this setter only stores a changed value and raises no
        /// notification. The methods in this class that change the backing fields raise
        /// PropertyChanged themselves.
        /// </summary>
        public string StrRegion {
            get {
                return strRegion;
            }

            set {
                if (value != strRegion) {
                    strRegion = value;
                }
            }
        }


        public string StrMonth {
            get {
                return strMonth;
            }

            set {
                if (value != strMonth) {
                    strMonth = value;
                }
            }
        }

        public string StrYear {
            get {
                return strYear;
            }

            set {
                if (value != strYear) {
                    strYear = value;
                }
            }
        }

        public string StrEmail {
            get {
                return strEmail;
            }

            set {
                strEmail = value;
            }
        }

        public string StrFirstName {
            get {
                return strFirstName;
            }

            set {
                if (value != strFirstName) {
                    strFirstName = value;
                }
            }
        }

        public string StrLastName {
            get {
                return strLastName;
            }

            set {
                if (value != strLastName) {
                    strLastName = value;
                }
            }
        }

        public string UserPhotoPath {
            get {
                return userPhotoPath;
            }

            set {
                if (value != userPhotoPath) {
                    userPhotoPath = value;
                }
            }
        }

        public string SelectedCountry {
            get {
                return selectedCountry;
            }

            set {
                if (value != selectedCountry) {
                    selectedCountry = value;
                }
            }
        }

        public string SelectedMonth {
            get {
                return selectedMonth;
            }

            set {
                if (value != selectedMonth) {
                    selectedMonth = value;
                }
            }
        }

        public string SelectedYear {
            get {
                return selectedYear;
            }

            set {
                if (value != selectedYear) {
                    selectedYear = value;
                }
            }
        }


        public bool IsLiketoReceiveNews {
            get {
                return isLiketoReceiveNews;
            }

            set {
                if (value != isLiketoReceiveNews) {
                    isLiketoReceiveNews = value;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, these three raise PropertyChanged when the value changes, so
        /// the view can toggle them directly.
        /// </summary>
        public bool IsShowCurrentPassword {
            get {
                return isShowCurrentPassword;
            }

            set {
                if (value != isShowCurrentPassword) {
                    isShowCurrentPassword = value;
                    this.RaisePropertyChanged<bool>(() => IsShowCurrentPassword);
                }
            }
        }

        public bool IsShowNewPassword {
            get {
                return isShowNewPassword;
            }

            set {
                if (value != isShowNewPassword) {
                    isShowNewPassword = value;
                    this.RaisePropertyChanged<bool>(() => IsShowNewPassword);
                }
            }
        }

        public bool IsShowConfirmPassword {
            get {
                return isShowConfirmPassword;
            }

            set {
                if (value != isShowConfirmPassword) {
                    isShowConfirmPassword = value;
                    this.RaisePropertyChanged<bool>(() => IsShowConfirmPassword);
                }
            }
        }

        public bool IsUserInfoView {
            get {
                return isUserInfoView;
            }

            set {
                if (value != isUserInfoView) {
                    isUserInfoView = value;
                }
            }
        }

        public bool IsEditProfileView {
            get {
                return isEditProfileView;
            }

            set {
                if (value != isEditProfileView) {
                    isEditProfileView = value;
                }
            }
        }

        public bool IsChangePasswordView {
            get {
                return isChangePasswordView;
            }

            set {
                if (value != isChangePasswordView) {
                    isChangePasswordView = value;
                }
            }
        }

        public bool? IsEditProfileButton {
            get {
                return isEditProfileButton;
            }

            set {
                if (value != isEditProfileButton) {
                    isEditProfileButton = value;
                }
            }
        }

        public bool? IsChangePasswordButton {
            get {
                return isChangePasswordButton;
            }

            set {
                if (value != isChangePasswordButton) {
                    isChangePasswordButton = value;
                }
            }
        }

        public bool? IsSignOutButton {
            get {
                return isSignOutButton;
            }

            set {
                if (value != isSignOutButton) {
                    isSignOutButton = value;
                }
            }
        }

        /// <summary>
        /// These setters store the value without an equality check or a notification. The check and
        /// error methods raise the change instead.
        /// </summary>
        public bool IsErrorCurrentPWDMessage {
            get {
                return isErrorCurrentPWDMsg;
            }

            set {
                isErrorCurrentPWDMsg = value;
            }
        }

        public bool IsErrorPWDMessage {
            get {
                return isErrorPWDMsg;
            }

            set {
                isErrorPWDMsg = value;
            }
        }

        public bool IsErrorConfirmPWDMessage {
            get {
                return isErrorConfirmPWDMsg;
            }

            set {
                isErrorConfirmPWDMsg = value;
            }
        }

        public bool IsEmptyFNameMessage {
            get {
                return isEmptyFNameMsg;
            }

            set {
                isEmptyFNameMsg = value;
            }
        }

        public bool IsEmptyLNameMessage {
            get {
                return isEmptyLNameMsg;
            }

            set {
                isEmptyLNameMsg = value;
            }
        }

        public string IncorrectPwd {
            get {
                return incorrectPwd;
            }

            set {
                incorrectPwd = value;
            }
        }

        public string IncorrectNewPwd {
            get {
                return incorrectNewPwd;
            }

            set {
                incorrectNewPwd = value;
            }
        }

        public string IncorrectConfirmPwd {
            get {
                return incorrectConfirmPwd;
            }

            set {
                incorrectConfirmPwd = value;
            }
        }

        /// <summary>
        /// This is computed on every read from GetLoginWay and is true when that returns false. No
        /// notification is raised when the stored value changes.
        /// </summary>
        public bool IsChangePwdBtnVisible => !UserManager.Instance.RegistrationInfo.GetLoginWay();

        /// <summary>
        /// The flag is cleared first and set again only on a mismatch, so isErrorConfirmPWDMsg
        /// always holds the latest result. Two empty strings count as equal, but ChangePasswordDone
        /// rejects empty boxes before it gets here.
        /// </summary>
        private bool IsConfirmPwdValid() {
            isErrorConfirmPWDMsg = false;

            if (strConfirmPwd == strPwd) {
                return true;
            }
            else {
                isErrorConfirmPWDMsg = true;
                return false;
            }
        }

        /// <summary>
        /// The password rules live in PasswordValidity.IsPasswordValid. The flag set here is the
        /// one ChangePasswordDone relies on for the new password.
        /// </summary>
        private void CheckPassword() {
            if (Talrerio.Platform.Cloud.Utils.PasswordValidity.IsPasswordValid(strPwd)) {
                isErrorPWDMsg = false;
            }
            else {
                isErrorPWDMsg = true;
            }
            this.RaisePropertyChanged<bool>(() => IsErrorPWDMessage);
        }

        private void CheckConfirmPassword() {
            IsConfirmPwdValid();
            this.RaisePropertyChanged<bool>(() => IsErrorConfirmPWDMessage);
        }

        /// <summary>
        /// Only null or empty counts as missing, so a name of spaces passes both this check and the
        /// save guard.
        /// </summary>
        private void CheckFirstName() {
            isEmptyFNameMsg = (string.IsNullOrEmpty(strFirstName)) ? true : false;
            this.RaisePropertyChanged<bool>(() => IsEmptyFNameMessage);
        }

        private void CheckLastName() {
            isEmptyLNameMsg = (string.IsNullOrEmpty(strLastName)) ? true : false;
            this.RaisePropertyChanged<bool>(() => IsEmptyLNameMessage);
        }

        /// <summary>
        /// The date is formatted as yyyy-MM-dd before comparing with 1900-01-01, so any time of day
        /// on that date still counts as no date.
        /// </summary>
        private void ParseExtractDOB(DateTime dob) {
            if (dob.ToString("yyyy-MM-dd").Equals("1900-01-01")) {
                strMonth = String.Empty;
                strYear = String.Empty;
            }
            else {
                strYear = dob.ToString("yyyy");
                // The month name uses the UI culture, so 1985-03-14 gives "1985" and "March" under
                // en-US. A German UI would give "März" instead.
                strMonth = dob.ToString("MMMM", Thread.CurrentThread.CurrentUICulture);
            }

            this.RaisePropertyChanged<string>(() => StrYear);
            this.RaisePropertyChanged<string>(() => StrMonth);
        }
        #endregion
    }
}
