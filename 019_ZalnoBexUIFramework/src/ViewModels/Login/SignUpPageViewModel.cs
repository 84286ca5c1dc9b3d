/*
 * Runs the sign-up form: it collects name, email, password, birth month and year, country and
 * consent, validates them, and calls the account service to create the account. Name, email,
 * country and birth fields are written to the shared RegistrationInfo store as the user types, and
 * the constructor reads them back, so a half-filled form survives leaving the page. Three panels
 * (form, success, failure) are switched together by ChangeVisibility. Navigation to other pages
 * goes through LoginPageNavigatingEventHandler, which receives a page key. The field validators
 * raise notifications for error flags that the view binds to.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;
using System.Threading.Tasks;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    // Inside the namespace so MvvmLight's RelayCommand wins over ViewModels.RelayCommand.
    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// Product-specific subclasses can override SignInPageName, EmptyCountryInfo, OpenEUGDPR and
    /// LearnMore; the rest of the flow is shared.
    /// </summary>
    public class SignUpPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Called with a page key to move to another page; the null-conditional calls mean nothing
        /// happens when no handler is attached.
        /// </summary>
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;

        string strEmail = "",strFirstName, strLastName, strPwd="", strConfirmPwd="";
        string selectedCountry, selectedMonth;
        string selectedYear;
        /// <summary>
        /// isSignUpView, isSuccessfulView and isFailedView choose which of the three panels is
        /// visible; the other flags drive individual inline error messages.
        /// </summary>
        bool agreeToTerms, isSignUpView = true, isSuccessfulView, isFailedView, isShowUnCheckMsg, isWantEmail, isErrorPWDMsg, isInvEmailMsg,
        isErrorConfirmPWDMsg, isEmptyFNameMsg, isEmptyLNameMsg, isEmptyCountry;
        /// <summary>
        /// signupFailMessage starts with the generic failure text, so the failure panel still has a
        /// message on paths that do not set one, such as the exception path in Signup.
        /// </summary>
        string userName = "", pwdErrorMsg = "", signupFailMessage = Utility.GetLocalizedValue<string>("resSignUpFailMsg2") , emptyCountryMsg;
        bool isShowPassword = true, isShowconfirmPassword = true;        
        List<string> countries;
        List<string> months;
        List<string> years;      

        public RelayCommand SignupCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand CheckEmailValidation { get; private set; }

        public RelayCommand CheckPwdValidation { get; private set; }
        public RelayCommand<object> CheckConfirmPwdValidation { get; private set; }
        /// <summary>
        /// PasswordBox.Password is not a bindable property, so the view passes the box itself and
        /// the command copies its text into strPwd. A new command object is built on each read of
        /// this property.
        /// </summary>
        public ICommand PasswordChangedCommand
        {
            get
            {
                return new RelayCommand<object>(ExecChangePassword);
            }
        }
        public RelayCommand OKCommand { get; private set; }
        public RelayCommand ContinueCommand { get; private set; }

        public RelayCommand CheckFNameEmpty { get; private set; }
        public RelayCommand CheckLNameEmpty { get; private set; }
        public ICommand ConfirmPasswordChangedCommand
        {
            get
            {
                return new RelayCommand<object>(ConfirmPasswordChanged);
            }
        }
        public RelayCommand OpenEUGDPRCommand { get; private set; }
        public RelayCommand LearnMoreCommand { get; private set; }
        public RelayCommand OpenPrivacyPolicy { get; private set; }
        public List<string> Countries { get { return countries; } }

        /// <summary>
        /// Key of the sign-in page that Cancel returns to; product login pages may use another key.
        /// </summary>
        public virtual string SignInPageName => "resLogin";

        /// <summary>
        /// Message shown when no country is chosen. The default reuses the generic "empty field"
        /// resource, formatted with the localized word for country.
        /// </summary>
        public virtual string EmptyCountryInfo => Utility.CustomMessage(Utility.GetLocalizedValue<string>("resEmptySerialNo"), Utility.GetLocalizedValue<string>("resCountry"));
        
        /// <summary>
        /// Builds the country, month and year lists, wires every command, shows the form panel and
        /// then restores any saved registration fields.
        /// </summary>
        public SignUpPageViewModel(Device device) : base(device)
        {
            InitializeCountryList();
            // The default country comes from the current culture's region, for example en-US gives
            // "United States"; UpdateUserInfo at the end of the constructor replaces it with the
            // stored country.
            System.Globalization.RegionInfo regionInfo = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
            selectedCountry = regionInfo.EnglishName;
            InitializeMonths();
            years = Utility.InitYears();
            SignupCommand = new RelayCommand(Signup);
            CancelCommand = new RelayCommand(Cancel);
            CheckEmailValidation = new RelayCommand(CheckEmail);
            CheckPwdValidation = new RelayCommand(CheckPassword);
            CheckConfirmPwdValidation = new RelayCommand<object>((p) => CheckConfirmPassword(p));
            CheckFNameEmpty = new RelayCommand(CheckFirstName);
            CheckLNameEmpty= new RelayCommand(CheckLastName);
            OpenEUGDPRCommand = new RelayCommand(OpenEUGDPR);
            LearnMoreCommand = new RelayCommand(LearnMore);
            OpenPrivacyPolicy = new RelayCommand(OpenPolicy);
            isSuccessfulView = false;
            isFailedView = false;
            isSignUpView = true;
            OKCommand = new RelayCommand(OK);
            ContinueCommand = new RelayCommand(Continue);
            InitializeErrorMsgVisibility();
            UpdateUserInfo();
        }       

        void InitializeCountryList()
        {
            countries = Utility.GetCountryList();
        }

        void InitializeErrorMsgVisibility()
        {
            isInvEmailMsg = isErrorConfirmPWDMsg = isErrorPWDMsg=isEmptyFNameMsg=isEmptyLNameMsg = false;
        }

        /// <summary>
        /// Month names are localized, so the list is rebuilt when the UI language changes.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            InitializeMonths();
        }

        public List<string> Months { get { return months; } }

        void InitializeMonths()
        {
            months = Utility.GetMonths();
        }
        public List<string> Years { get { return years; } }
        /// <summary>
        /// Clears the error flags and both password strings held in memory before returning to the
        /// sign-in page; the other form fields stay in the registration store.
        /// </summary>
        void Cancel()
        {
            InitializeErrorMsgVisibility();
            strPwd = strConfirmPwd = "";
            GoogleAnalyticsTracker.Instance.SendEvent("User", "Signup Cancel", device.DeviceName, 1);
            LoginPageNavigatingEventHandler?.Invoke(SignInPageName);
        }

        /// <summary>
        /// Order of checks: consent first, then field validation, then network, then the service
        /// call. The &amp;&amp; chain short-circuits, so an invalid email stops the password,
        /// confirmation and empty-field checks from running and showing their messages.
        /// </summary>
        async void Signup()
        {
            if (!agreeToTerms)
            {
                IsShowUnCheckMsg = true;
                RaisePropertyChanged(() => IsShowUnCheckMsg);
                return;
            }

            if (IsEmailValid() && IsPasswordValid() && IsConfirmPwdValid() && IsEmptyInfo())
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // With no connection the failure panel shows the offline text instead of the
                // generic failure text, and the wait cursor set just above is cleared before
                // returning.
                if (!NetWorkConnectivity.IsNetWorkConnected())
                {
                    ChangeVisibility(false, false, true);
                    signupFailMessage = Utility.GetLocalizedValue<string>("resInternetDisconnected");
                    RaisePropertyChanged(() => SignUpFailMessage);
                    Mouse.OverrideCursor = null;
                    return;
                }
                try
                {                    
                    // Used when month or year is missing, so the service always gets a parseable
                    // date; only when both are chosen is the formatted birth date used.
                    string strDateOfBirth = "1900-01-01";
                    if (!string.IsNullOrEmpty(selectedMonth) && !string.IsNullOrEmpty(selectedYear))
                    {
                        strDateOfBirth = Utility.FormatDateofBirth(selectedMonth, selectedYear, months);
                    }
                                        
                    // The country name is converted to a region code before building RegionInfo;
                    // IsWantEmail passes the newsletter choice.
                    if (await TalrerioAccount.Instance.UserSignUp(strFirstName, strLastName, strEmail, DateTime.Parse(strDateOfBirth), new System.Globalization.RegionInfo(CountryNameConverter.Converter(selectedCountry)), strPwd, IsWantEmail, ""))
                    {                       
                        // Kept so the success panel can greet the user through GetUserName.
                        userName = strFirstName + " " + strLastName;
                        ChangeVisibility(false, true, false);
                        // After success the form fields and their stored copies are emptied, so a
                        // later visit starts blank.
                        CleanUpLocalUserInfo();
                        UserManager.Instance.RegistrationInfo.UpdateLoginWay(false);
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Signup", device.DeviceName, 1);
                    }
                    else
                    {
                        ChangeVisibility(false, false, true);
                        signupFailMessage = Utility.GetLocalizedValue<string>("resSignUpFailMsg2");
                        RaisePropertyChanged(() => SignUpFailMessage);
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Signup", device.DeviceName, 0);
                    }
                    Mouse.OverrideCursor = null;
                }
                catch (Exception)
                {
                    // Any exception from parsing, region lookup or the service call lands here;
                    // the failure panel keeps whatever signupFailMessage held last.
                    Mouse.OverrideCursor = null;
                    ChangeVisibility(false, false, true);
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Signup", device.DeviceName, 0);
                }

            }

        }

        void ExecChangePassword(object obj)
        {
            PasswordBox passwordBox = (PasswordBox)obj;
            strPwd = passwordBox.Password;
        }

        void ConfirmPasswordChanged(object obj)
        {
            PasswordBox confirmPasswordBox = (PasswordBox)obj;
            strConfirmPwd = confirmPasswordBox.Password;
        }

        /// <summary>
        /// Leaves for the page keyed "resInfoLowerCase" and resets to the form panel, so returning
        /// later shows the form rather than the result.
        /// </summary>
        void OK()
        {
            LoginPageNavigatingEventHandler?.Invoke("resInfoLowerCase");
            ChangeVisibility(true, false, false);
        }
        void Continue()
        {
            ChangeVisibility(true, false, false);
        }

        /// <summary>
        /// Sets all three panel flags and raises each one, since the IsSignUpView, IsSuccessfulView
        /// and IsFailedView setters raise no notification themselves.
        /// </summary>
        void ChangeVisibility(bool bSignUp, bool bSuccessful, bool bFailed)
        {
            isSuccessfulView = bSuccessful;
            RaisePropertyChanged(() => IsSuccessfulView);
            isSignUpView = bSignUp;
            RaisePropertyChanged(() => IsSignUpView);
            isFailedView = bFailed;
            RaisePropertyChanged(() => IsFailedView);
        }

        /// <summary>
        /// Each setter writes through to RegistrationInfo so the value is restored by
        /// UpdateUserInfo the next time the page is built.
        /// </summary>
        public string StrEmail { get { return strEmail;} set { strEmail = value;
                 UserManager.Instance.RegistrationInfo.UpdateUserEmail(strEmail);
             } }

        public string StrFirstName { get { return strFirstName; } set { strFirstName = value;
                 UserManager.Instance.RegistrationInfo.UpdateFirstName(strFirstName);
             } }

        public string StrLastName { get { return strLastName; } set { strLastName = value;
                 UserManager.Instance.RegistrationInfo.UpdateLastName(strLastName);
             } }
        /// <summary>
        /// The store is updated only when the value actually changes.
        /// </summary>
        public string SelectedCountry
        {
            get { return selectedCountry; }
            set
            {
                if (value != selectedCountry)
                {
                    selectedCountry = value;
                    UserManager.Instance.RegistrationInfo.UpdateCountry(selectedCountry);
                }
            }
        }
        public string SelectedMonth
        {
            get { return selectedMonth; }
            set
            {
                if (value != selectedMonth)
                {
                    selectedMonth = value;
                    UserManager.Instance.RegistrationInfo.UpdateBirthMonth(selectedMonth);
                }
            }
        }

        public string SelectedYear
        {
            get { return selectedYear; }
            set
            {
                if (value != selectedYear)
                {
                    selectedYear = value;
                    UserManager.Instance.RegistrationInfo.UpdateBirthYear(selectedYear);
                }
            }
        }
        /// <summary>
        /// Raises the consent message on every set: false shows it and true hides it, even if the
        /// value is unchanged.
        /// </summary>
        public bool AgreeToTerms
        {
            get { return agreeToTerms; }
            set
            {
                if (value != agreeToTerms)
                {
                    agreeToTerms = value;
                }
                IsShowUnCheckMsg = !agreeToTerms;
                RaisePropertyChanged(() => IsShowUnCheckMsg);
            }
        }

        public bool IsSignUpView
        {
            get { return isSignUpView; }
            set
            {
                if (value != isSignUpView)
                {
                    isSignUpView = value;
                }
            }
        }

        public bool IsSuccessfulView
        {
            get { return isSuccessfulView; }
            set
            {
                if (value != isSuccessfulView)
                {
                    isSuccessfulView = value;
                }
            }
        }

        public bool IsFailedView
        {
            get { return isFailedView; }
            set
            {
                if (value != isFailedView)
                {
                    isFailedView = value;
                }
            }
        }

        public string GetUserName()
        {
            return userName;
        }

        

        public string PwdErrorMsg
        {
            get { return pwdErrorMsg; }
            set
            {
                if (value != pwdErrorMsg)
                {
                    pwdErrorMsg = value;
                }
            }
        }

        public string SignUpFailMessage {
            get { return signupFailMessage; }
            set { signupFailMessage = value; }
        }

        /// <summary>
        /// These plain setters raise nothing; the validation methods set the backing fields and
        /// raise the notifications themselves.
        /// </summary>
        public bool IsShowUnCheckMsg {
            get { return isShowUnCheckMsg; }
            set { isShowUnCheckMsg = value; }
        }
        
        public bool IsWantEmail
        {
            get { return isWantEmail; }
            set { if (isWantEmail != value) {
                    isWantEmail = value;
                    RaisePropertyChanged(() => IsWantEmail);
                }
            }
        }
        public bool IsShowPassword
        {
            get { return isShowPassword; }
            set
            {
                if (value != isShowPassword)
                {
                    isShowPassword = value;
                    RaisePropertyChanged(() => IsShowPassword);
                }
            }
        }

        public bool IsShowconfirmPassword
        {
            get { return isShowconfirmPassword; }
            set
            {
                if (value != isShowconfirmPassword)
                {
                    isShowconfirmPassword = value;
                    RaisePropertyChanged(() => IsShowconfirmPassword);
                }
            }
        }

        public bool IsErrorPWDMessage {
            get { return isErrorPWDMsg; }
            set { isErrorPWDMsg = value; }
        }

        public bool IsInvEmailMessage {
            get { return isInvEmailMsg; }
            set { isInvEmailMsg = value; }
        }

        public bool IsErrorConfirmPWDMessage {
            get { return isErrorConfirmPWDMsg; }
            set { isErrorConfirmPWDMsg = value; }
        }

        public bool IsEmptyFNameMessage {
            get { return isEmptyFNameMsg; }
            set { isEmptyFNameMsg = value; }
        }

        public bool IsEmptyLNameMessage {
            get { return isEmptyLNameMsg; }
            set { isEmptyLNameMsg = value; }
        }
        
        public bool IsEmptyCountry {
            get { return isEmptyCountry; }
            set { if (isEmptyCountry != value) {
                    isEmptyCountry = value;
                    RaisePropertyChanged(() => IsEmptyCountry);
                }
            }
        }

        public string EmptyCountryMsg {
            get { return emptyCountryMsg; }
            set { emptyCountryMsg = value; }
        }

        /// <summary>
        /// Sets the flag from the password rules. Text and notifications are raised only on
        /// failure, so a later success needs the caller's raise to hide the message.
        /// </summary>
        bool IsPasswordValid()
        {
            isErrorPWDMsg = !PasswordValidity.IsPasswordValid(strPwd);
            if (isErrorPWDMsg)
            {
                pwdErrorMsg = Utility.GetLocalizedValue<string>("resInvPwdMsg");
                RaisePropertyChanged(() => PwdErrorMsg);
                RaisePropertyChanged(() => IsErrorPWDMessage);
            }
            return !isErrorPWDMsg;
        }

        bool IsEmailValid()
        {
            isInvEmailMsg = !EmailAddressValidity.IsEmailValid(strEmail);
            RaisePropertyChanged(() => IsInvEmailMessage);
            return !isInvEmailMsg;
        }

        /// <summary>
        /// Plain string equality, so two empty boxes count as a match; the notification is raised
        /// only on mismatch.
        /// </summary>
        bool IsConfirmPwdValid()
        {
            isErrorConfirmPWDMsg = false;
            if(strConfirmPwd == strPwd)
            {
                return true;
            }
            isErrorConfirmPWDMsg = true;
            RaisePropertyChanged(()=> IsErrorConfirmPWDMessage);
            return false;
        }

        void CheckEmail() {
            IsEmailValid();
            RaisePropertyChanged(() => IsInvEmailMessage);
        }

        void CheckPassword() {
            // IsPasswordValid raises only on failure; this raise is what hides the message once
            // the password becomes valid.
            IsPasswordValid();
            RaisePropertyChanged(() => IsErrorPWDMessage);
        }

        /// <summary>
        /// The parameter must be a Tuple of the password and confirmation boxes. When the two
        /// entries match, it first tries to sign in with them; if that succeeds, the account
        /// already exists, so the existed-user text is shown in the password error slot and both
        /// boxes are emptied.
        /// </summary>
        async void CheckConfirmPassword(object obj) {
            var ps = (Tuple< PasswordBox, PasswordBox>) obj;
            if (strConfirmPwd == strPwd) {
                if (await CheckExistedUser()) {
                    pwdErrorMsg = Utility.GetLocalizedValue<string>("resExistedUser");
                    RaisePropertyChanged(() => PwdErrorMsg);
                    isErrorPWDMsg=true;
                    RaisePropertyChanged(() => IsErrorPWDMessage);
                    ps.Item1.Clear();
                    ps.Item2.Clear();
                    return;
                }
            }
            IsConfirmPwdValid();
            // IsConfirmPwdValid raises only on mismatch, so this raise clears the message when the
            // entries match.
            RaisePropertyChanged(() => IsErrorConfirmPWDMessage);
        }
        void CheckFirstName()
        {
            isEmptyFNameMsg = string.IsNullOrEmpty(strFirstName)?true:false;
            RaisePropertyChanged(() => IsEmptyFNameMessage);
        }
        void CheckLastName()
        {
            isEmptyLNameMsg = string.IsNullOrEmpty(strLastName) ? true : false;
            RaisePropertyChanged(() => IsEmptyLNameMessage);
        }
        /// <summary>
        /// Also sets the message text: EmptyCountryInfo when no country is chosen, an empty string
        /// otherwise.
        /// </summary>
        void CheckCountry()
        {
            isEmptyCountry = string.IsNullOrEmpty(selectedCountry)?true:false;
            RaisePropertyChanged(()=> IsEmptyCountry);
            if (isEmptyCountry)
            {
                emptyCountryMsg = EmptyCountryInfo;
                RaisePropertyChanged(() => EmptyCountryMsg);
            }
            else {
                emptyCountryMsg = "";
                RaisePropertyChanged(() => EmptyCountryMsg);
            }
        }
        /// <summary>
        /// Returns true when first name, last name and country are all non-empty, running all three
        /// checks so every missing field shows its message at once.
        /// </summary>
        bool IsEmptyInfo()
        {
            CheckFirstName();
            CheckLastName();
            CheckCountry();
            return (!isEmptyFNameMsg && !isEmptyLNameMsg && !isEmptyCountry) ;
        }

        /// <summary>
        /// Consent is always reset to false, so it must be given again on each visit; passwords are
        /// never stored and start empty.
        /// </summary>
        void UpdateUserInfo()
        {
            strFirstName = UserManager.Instance.RegistrationInfo.GetFirstName();
            strLastName = UserManager.Instance.RegistrationInfo.GetLastName();
            strEmail = UserManager.Instance.RegistrationInfo.GetUserEmail();
            selectedMonth = UserManager.Instance.RegistrationInfo.GetBirthMonth();
            selectedYear = UserManager.Instance.RegistrationInfo.GetBirthYear();
            agreeToTerms = false;
            selectedCountry = UserManager.Instance.RegistrationInfo.GetCountry();
        }

        /// <summary>
        /// Empties the in-memory fields, including both passwords, then writes the empty values to
        /// the store so the next visit starts blank.
        /// </summary>
        void CleanUpLocalUserInfo()
        {
            strEmail = strFirstName = strLastName = selectedCountry = selectedMonth = selectedYear = strPwd = strConfirmPwd  = "";

            UserManager.Instance.RegistrationInfo.UpdateBirthMonth(selectedMonth);
            UserManager.Instance.RegistrationInfo.UpdateBirthYear(selectedYear);
            UserManager.Instance.RegistrationInfo.UpdateCountry(selectedCountry);
            UserManager.Instance.RegistrationInfo.UpdateFirstName(strFirstName);
            UserManager.Instance.RegistrationInfo.UpdateLastName(strLastName);
            UserManager.Instance.RegistrationInfo.UpdateUserEmail(strEmail);
        }

        /// <summary>
        /// Treats a successful sign-in with the entered email and password as proof that the
        /// account exists; any exception counts as not existing.
        /// </summary>
        async Task<bool> CheckExistedUser() {
            try {
                return await TalrerioAccount.Instance.UserSignIn(strEmail, strPwd)?true:false;
                
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Shows the consent notice as a dialog with two localized texts; subclasses may replace
        /// it.
        /// </summary>
        protected virtual void OpenEUGDPR()
        {
            Utility.ShowSpecialMessageBox(Utility.GetLocalizedValue<string>("resEUGDPRMsg1"), Utility.GetLocalizedValue<string>("resEUGDPRMsg2"), "Sound Blaster Connect", MessageBoxButton.OKCancel);
        }

        protected virtual void LearnMore()
        {
            Utility.ShowSpecialMessageBox(Utility.GetLocalizedValue<string>("resLearnMoreMsg1"), "", "Sound Blaster Connect", MessageBoxButton.OKCancel);
        }

        /// <summary>
        /// Opens the privacy policy address with the system's default handler for that address.
        /// </summary>
        static void OpenPolicy()
        {
            Process.Start("http://www.vendor.example//personaldata");
        }
    }
}
