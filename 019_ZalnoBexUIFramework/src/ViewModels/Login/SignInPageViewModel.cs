/*
 * Runs the sign-in page: email and password sign-in, plus Google, Facebook and SXFI sign-in, each
 * ending by passing a navigation key to LoginPageNavigatingEventHandler. The constructor binds
 * commands to private handlers. The email flow checks the address format, checks that the email
 * exists, checks the password and connectivity, then signs in through the account singleton and
 * may link a stored SXFI token. Social flows get a token and validate it with the account service;
 * on success they fetch the user, otherwise they open a sign-up dialog through
 * SignupWithSocialAccount. Errors go through ShowSignInErrorMsg, and the wait cursor is set around
 * network work and reset to null as the flows finish.
 */
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.SXFI;
using ZalnoBex.UI.Framework.Views.Login;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.Analytics;
using Talrerio.SuperXFi.CloudSDK.Client;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Utils;
using SuperXFiCloudUserData = Talrerio.SuperXFi.CloudSDK.UserData;
using static ZalnoBex.UI.Framework.Utils.Utility;

namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    using GalaSoft.MvvmLight.Command;
    /// <summary>
    /// View model for sign in page
    /// </summary>
    public class SignInPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Sent as client_id in the login URL built by AuthenticateFacebookAsync; it is protected
        /// and not const, so derived view models can assign another value.
        /// </summary>
        protected String FacebookAppID = "<FACEBOOK_APP_ID>";

        /// <summary>
        /// Used both as redirect_uri in the login URL and as the literal prefix of the regex in
        /// ParseAuthenticationResult, so the two uses stay consistent only while this single value
        /// feeds both.
        /// </summary>
        private const string FacebookRedirectUri = "https://api.vendor.example/clpl/v1/facebook/redirect";

        /// <summary>
        /// The event handler will trigger when user call the ForgetPassword/SignIn/Back 
        /// button of options page in login 
        /// </summary>
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;

        /// <summary>
        /// Created on first use by InitSXFIInfo and reused by later calls on this view model.
        /// </summary>
        SuperXFiCloud SXFiCloud;

        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Private variable
        /// <summary>
        /// Backing field for StrEmail; it starts empty, so IsValidEmail reports an invalid address
        /// until the user types one.
        /// </summary>
        private String strEmail = "";

        /// <summary>
        /// Filled only by ExecChangePassword, which reads the PasswordBox passed as the command
        /// parameter; StrPassword exposes it but nothing here binds it to the view.
        /// </summary>
        private String strPwd = "";

        /// <summary>
        /// Set by GetUserID just before InitializeUserIDTracking builds the tracker config from it;
        /// it is null when there is no stored token or the user lookup throws.
        /// </summary>
        public string userID;

        /// <summary>
        /// Rebuilt as "FirstName LastName" after every successful sign-in path and returned by
        /// GetUserName; it stays empty before any sign-in.
        /// </summary>
        private String userName = "";

        /// <summary>
        /// Remembered by LoginWFacebook so SignupWithSocialAccount can reopen the Facebook dialog
        /// on the same grid to log out.
        /// </summary>
        private Grid loginPage;

        /// <summary>
        /// Starts as the localized incorrect email or password text and is replaced by
        /// ShowSignInErrorMsg; the social catch blocks only raise a change for it, so the view
        /// shows whatever text was stored last.
        /// </summary>
        private String failMessge =
            Utility.GetLocalizedValue<String>("resIncorrectEmailOrPassword");

        /// <summary>
        /// Set by IsUserExists after the existence check and cleared by IsValidEmail on every
        /// validation.
        /// </summary>
        private bool _IsUserNotExists;

        /// <summary>
        /// These two flags are written directly in many places with no notification, so code that
        /// needs the view to update raises PropertyChanged for IsLoginErrorMsg or IsInvEmailMessage
        /// itself.
        /// </summary>
        private bool isLoginErrorMsg;
        private bool isInvEmailMsg;
        #endregion

        #region public variable

        /// <summary>
        /// Recomputed on every read and never announced, so the view sees a new value only when it
        /// reads the property again.
        /// </summary>
        public bool IsAvailableInCountry
        {
            get
            {
                return Utility.IsFeatureSupported(RestrictedFeature.SXFI);
            }
        }

        /// <summary>
        /// The setter raises no change notification; the view pushes the typed text in, and nothing
        /// here pushes a new value back out.
        /// </summary>
        public String StrEmail 
        {
            get
            {
                return strEmail;
            }
            set
            {
                strEmail = value;
            }
        }

        public String StrPassword
        {
            get
            {
                return strPwd;
            }
            set 
            {
                strPwd = value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so setting it to its
        /// current value does nothing.
        /// </summary>
        public bool IsUserNotExists
        {
            get
            {
                return this._IsUserNotExists;
            }
            set
            {
                if (_IsUserNotExists != value)
                {
                    _IsUserNotExists = value;
                    RaisePropertyChanged(() => IsUserNotExists);
                }
            }
        }


        /// <summary>
        /// The setter is silent; Login, LoginWFacebook and ShowSignInErrorMsg write the field and
        /// raise the notification themselves.
        /// </summary>
        public bool IsLoginErrorMsg
        {
            get
            {
                return this.isLoginErrorMsg;
            }

            set
            {
                this.isLoginErrorMsg = value;
            }
        }


        public bool IsInvEmailMessage
        {
            get
            {
                return isInvEmailMsg;
            }
            set
            {
                isInvEmailMsg = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Wires every command to its handler and starts with both message flags off, so the page
        /// opens without error text.
        /// </summary>
        public SignInPageViewModel(Device device)
            : base(device)
        {
            this.ForgetPasswordCommand =
                new RelayCommand(ForgetPassword);

            this.NavigatToRegisterwEmailCommand =
                new RelayCommand(RegisterWithEmail);

            this.LoginCommand =
                new RelayCommand(this.Login);

            this.CancelCommand =
                new RelayCommand(Cancel);

            this.CheckEmailValidation =
                new RelayCommand(CheckEmail);

            // RelayCommand takes a plain Action, so the awaitable LoginWGoogle is wrapped in an
            // async lambda and passed null for both optional arguments.
            this.LoginWGoogleCommand =
                new RelayCommand(async () =>
                    { await LoginWGoogle(null, null); });

            // Takes the command parameter as object; LoginWFacebook expects the Grid that hosts
            // the login dialog.
            this.LoginWFacebookCommand =
                new RelayCommand<object>(LoginWFacebook);
            this.LoginWSXFICommand =
                new RelayCommand(LoginWSXFI);
            isInvEmailMsg = false;
            isLoginErrorMsg = false;
        }
        #endregion

        #region Command
        public RelayCommand NavigatToRegisterwEmailCommand
        {
            get;
            private set;
        }

        public RelayCommand ForgetPasswordCommand
        {
            get;
            private set;
        }

        public RelayCommand LoginCommand
        {
            get;
            private set;
        }

        public RelayCommand CancelCommand
        {
            get;
            private set;
        }

        public RelayCommand CheckEmailValidation
        {
            get;
            private set;
        }

        public RelayCommand LoginWGoogleCommand
        {
            get;
            protected set;
        }

        public RelayCommand LoginWSXFICommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns a new RelayCommand on every read, and each one forwards the PasswordBox
        /// parameter to ExecChangePassword.
        /// </summary>
        public ICommand PasswordChangedCommand
        {
            get
            {
                return new RelayCommand<object>(ExecChangePassword);
            }
        }

        public RelayCommand<object> LoginWFacebookCommand
        {
            get;
            set;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Get current user name
        /// </summary>
        /// <returns></returns>
        public String GetUserName()
        {
            // Empty until one of the sign-in paths sets it.
            return this.userName;
        }

        public String FailMessge
        {
            get
            {
                return failMessge;
            }
            set
            {
                failMessge = value;
            }
        }

        /// <summary>
        /// User Login function
        /// </summary>
        private async void Login()
        {

            // Clears the previous error before a new attempt, so a stale message does not stay
            // visible while the checks run.
            this.isLoginErrorMsg = false;
            this.RaisePropertyChanged(() => this.IsLoginErrorMsg);

            // The local format check runs first, so a badly formed address never reaches the
            // account service.
            if (!this.IsValidEmail())
                return;

            // The existence check comes before the password check, so an unknown email shows the
            // IsUserNotExists message rather than a password error.
            if (!await IsUserExists())
                return;

            if (String.IsNullOrEmpty(this.strPwd))
            {
                ShowSignInErrorMsg("resIncorrectPwd");
                return;
            }

            // From here on, the cursor is reset to null on each exit: on disconnection, after
            // success, on a false result, and in the catch block.
            Mouse.OverrideCursor = Cursors.Wait;

            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                ShowSignInErrorMsg("resInternetDisconnected");
                Mouse.OverrideCursor = null;
                return;
            }

            try
            {
                // A false result goes to the else branch; a thrown exception goes to the catch
                // block, and both show the same incorrect email or password message.
                if (await TalrerioAccount.Instance.UserSignIn(this.strEmail, this.strPwd))
                {
                    // For example, FirstName "Ann" and LastName "Lee" give "Ann Lee".
                    userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

                    // false records an email and password login; the social paths pass true.
                    UserManager.Instance.RegistrationInfo.UpdateLoginWay(false);
                    InitializeUserIDTracking();

                    // The last argument is 1 for a successful login and 0 in the failure and
                    // exception branches.
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", this.device.DeviceName, 1);

                    Mouse.OverrideCursor = null;
                    string sxfiToken = UserManager.Instance.SuperXFiSettings.GetSXFiToken();

                    //If we can link SXFI, then link here.
                    if (String.IsNullOrEmpty(TalrerioAccount.Instance.User.SXFIEmail)
                        && !String.IsNullOrEmpty(sxfiToken))
                    {
                        // Linking is tried only when the signed-in account has no SXFI email, a
                        // token is stored, and the service confirms the link is allowed.
                        bool canLinkSXFI = await SXFILinkUtility.CanLinkSXFI(sxfiToken);
                        if (canLinkSXFI)
                        {
                            await SXFILinkUtility.LinkUnlinkSXFIAccount(this.device, false, sxfiToken, false);
                        }
                    }

                    // The handler is optional, so the navigation key is sent only when a page has
                    // subscribed.
                    if (this.LoginPageNavigatingEventHandler != null)
                        LoginPageNavigatingEventHandler("resInfoLowerCase");

                }
                else
                {
                    ShowSignInErrorMsg("resIncorrectEmailOrPassword");
                    Mouse.OverrideCursor = null;

                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", this.device.DeviceName, 0);
                }
            }
            catch (Exception)
            {
                // Any exception, whether from the network or the sign-in call, is shown as a wrong
                // email or password.
                Mouse.OverrideCursor = null;
                ShowSignInErrorMsg("resIncorrectEmailOrPassword");

                GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", this.device.DeviceName, 0);
            }
        }


        protected virtual async Task LoginWGoogle(string clientId=null, string clientSecret=null)
        {
            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                ShowSignInErrorMsg("resInternetDisconnected");
                return;
            }
            // An empty result means no tokens came back; the method returns before the wait cursor
            // is set, so nothing needs resetting.
            var result = await GoogleLoginHelper.Login(clientId, clientSecret);
            if (String.IsNullOrEmpty(result)) return;

            // The result is parsed as a flat JSON object of string values, and both the access and
            // ID tokens must be present and non-empty to continue.
            Dictionary<string, string> tokens = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
            string AccessToken = tokens["access_token"];
            string IDToken = tokens["id_token"];
            if (String.IsNullOrEmpty(AccessToken) || String.IsNullOrEmpty(IDToken)) return;

            Mouse.OverrideCursor = Cursors.Wait;
            // A valid ID token means an account already exists and the user is fetched; otherwise
            // the else branch offers sign-up with the Google profile.
            if (await TalrerioAccount.Instance.ValidateGoogleToken(IDToken))
            {
                try
                {
                    if (await TalrerioAccount.Instance.FetchUser())
                    {
                        userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

                        if (this.LoginPageNavigatingEventHandler != null)
                            LoginPageNavigatingEventHandler("resInfoLowerCase");

                        // Stores the service token, marks the user as signed in and records a
                        // social login, the same steps as LoginToAccountPage.
                        UserManager.Instance.RegistrationInfo.UpdateAccessToken(TalrerioAccount.Instance.Token);
                        UserManager.Instance.RegistrationInfo.UpdateSignedInState(true);
                        UserManager.Instance.RegistrationInfo.UpdateLoginWay(true);

                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 1);
                    }
                }
                catch (Exception)
                {
                    // Raises a change for FailMessge without replacing its text, then returns
                    // early, because the cursor reset at the end of the method is skipped.
                    this.RaisePropertyChanged(() => FailMessge);
                    Mouse.OverrideCursor = null;

                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 0);

                    return;
                }
            }
            else
            {
                // A null profile ends the flow silently, apart from the cursor reset below.
                var userData = await TalrerioAccount.Instance.GetGoogleUserData(AccessToken);
                if (userData != null)
                    SignupWithSocialAccount(SocialAccount.Google, AccessToken, userData);
            }
            Mouse.OverrideCursor = null;
        }

        protected virtual async void LoginWSXFI()
        {
            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                ShowSignInErrorMsg("resInternetDisconnected");
                return;
            }

            // A token saved by an earlier SXFI sign-in; it is used only if it still resolves to an
            // email and the user agrees to continue with it.
            string sxfiToken = UserManager.Instance.SuperXFiSettings.GetSXFiToken();

            //Ignore token from registry if the same user not sign in before.
            string email = null;
            if (!String.IsNullOrEmpty(sxfiToken))
            {
                // An empty email means the stored token cannot be used, so it falls through to the
                // interactive sign-in below.
                email = await SXFILinkUtility.GetSXFIEmail(sxfiToken);
                if(!String.IsNullOrEmpty(email))
                {
                    String msg1 = Utility.GetLocalizedValue<String>("resContinueWithSXFI");
                    String msg2 = String.Format(Utility.GetLocalizedValue<String>("resPreviousSignInSXFI"),
                        email);
                    String LButtonContent = Utility.GetLocalizedValue<String>("resContinue");
                    String RButtonContent = Utility.GetLocalizedValue<String>("resUseAnotherAccount");
                    // Yes continues with the stored account, No drops both token and email so a
                    // fresh SXFI sign-in follows, and Cancel ends the command before any cursor
                    // change.
                    MessageBoxResult result = Utility.ShowMessageBoxWithSpecificBtn(msg2, LButtonContent, msg1, MessageBoxButton.YesNo, RButtonContent, true);
                    if (result == MessageBoxResult.No)
                    {
                        sxfiToken = null;
                        email = null;
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // Runs when either value is missing and returns both as a tuple; if either still comes
            // back empty, the block below is skipped.
            if (String.IsNullOrEmpty(sxfiToken) || String.IsNullOrEmpty(email))
            {
                (sxfiToken, email) = SXFILinkUtility.SignInSXFI(this.device);
            }
            
            if (!String.IsNullOrEmpty(sxfiToken) && !String.IsNullOrEmpty(email))
            {
                // Saves the token now so the next SXFI sign-in can offer to reuse it.
                UserManager.Instance.SuperXFiSettings.UpdateSXFiToken(sxfiToken);

                Mouse.OverrideCursor = Cursors.Wait;
                // Any result other than Success leads to the email-based recovery below rather
                // than an error message.
                ELoginState result = await TalrerioAccount.Instance.LoginSXFI(sxfiToken);
                if (result == ELoginState.Success)
                {
                    try
                    {
                        if (await TalrerioAccount.Instance.FetchUser())
                        {
                            LoginToAccountPage();
                        }
                    }
                    catch (Exception)
                    {
                        this.RaisePropertyChanged(() => FailMessge);
                        Mouse.OverrideCursor = null;

                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 0);
                    }
                } 
                else
                {
                    // The SXFI account's email already has a local account, so the user is asked
                    // for that account's password with the email filled in, and linking follows
                    // only after that sign-in.
                    if (await TalrerioAccount.Instance.CheckEmailExists(email))
                    {
                        //We try to simulate doing "Sign In" with stored user token and user email addres
                        //so we just need to use user email address to do the "Sign In".

                        //set "Sign In" dialog email text box with SXFI email
                        Mouse.OverrideCursor = null;
                        SignInDialogViewModel signInViewModel = new SignInDialogViewModel();
                        signInViewModel.UserEmail = email;

                        var signInDialog = new SignInDialog(signInViewModel);
                        signInDialog.Owner = Application.Current.MainWindow;
                        if (signInDialog.ShowDialog() == true)
                        {
                            // A non-empty Token on the dialog's view model means the password
                            // sign-in succeeded; otherwise the user is sent through password reset
                            // for the same email.
                            if (!String.IsNullOrEmpty(signInViewModel.Token))
                            {
                                bool canLinkSXFI = await SXFILinkUtility.CanLinkSXFI(sxfiToken);
                                if (canLinkSXFI)
                                {
                                    // The last argument is true here, while Login passes false
                                    // after a plain password sign-in.
                                    await SXFILinkUtility.LinkUnlinkSXFIAccount(this.device, false, sxfiToken, true);
                                }

                                userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

                                if (this.LoginPageNavigatingEventHandler != null)
                                    LoginPageNavigatingEventHandler("resInfoLowerCase");
                            }
                            else
                            {
                                ForgetPasswordDialogViewModel viewModel = new ForgetPasswordDialogViewModel();
                                viewModel.Email = email;

                                var forgetPasswordDialog = new ForgetPasswordDialog(viewModel);
                                // The reset request is sent with ConfirmEmail before the dialog is
                                // shown, and only a true dialog result goes on to linking and
                                // navigation.
                                await viewModel.ConfirmEmail();
                                forgetPasswordDialog.Owner = Application.Current.MainWindow;
                                if (forgetPasswordDialog.ShowDialog() == true)
                                {
                                    bool canLinkSXFI = await SXFILinkUtility.CanLinkSXFI(sxfiToken);
                                    if (canLinkSXFI)
                                    {
                                        await SXFILinkUtility.LinkUnlinkSXFIAccount(this.device, false, sxfiToken, true);
                                    }

                                    userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

                                    if (this.LoginPageNavigatingEventHandler != null)
                                        LoginPageNavigatingEventHandler("resInfoLowerCase");
                                }
                            }
                        }
                    }
                    else
                    {

                        // No local account uses this email, so the SXFI profile is turned into
                        // sign-up data; null means the lookup failed and nothing is shown.
                        SocialUserData userData = await InitSXFIInfo(sxfiToken);
                        if (userData != null)
                            SignupWithSocialAccount(SocialAccount.SXFI, sxfiToken, userData);
                    }
                }
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Maps the SXFI profile to SocialUserData, using the email as both SocialId and Email; any
        /// exception, such as RegionInfo rejecting the country value, is logged and gives null.
        /// </summary>
        async Task<SocialUserData> InitSXFIInfo(string sxfiToken)
        {
            if (SXFiCloud == null)
            {
                SXFiCloud = new SuperXFiCloud(Constants.SxfiAppAccessToken, false);
            }
            try
            {
                SuperXFiCloudUserData sxfiUserData = await SXFiCloud.GetUserData(sxfiToken);
                if (sxfiUserData != null)
                {
                    SocialUserData userData = new SocialUserData()
                    {
                        FirstName = sxfiUserData.FirstName,
                        LastName = sxfiUserData.LastName,
                        Country = new System.Globalization.RegionInfo(sxfiUserData.Country),
                        SocialId = sxfiUserData.Email,
                        Email = sxfiUserData.Email
                    };
                    return userData;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Shared by the SXFI and social sign-up paths: it navigates first, then stores the token,
        /// signed-in state and social login way, and sends a success event.
        /// </summary>
        private void LoginToAccountPage()
        {
            userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

            if (this.LoginPageNavigatingEventHandler != null)
                LoginPageNavigatingEventHandler("resInfoLowerCase");

            UserManager.Instance.RegistrationInfo.UpdateAccessToken(TalrerioAccount.Instance.Token);
            UserManager.Instance.RegistrationInfo.UpdateSignedInState(true);
            UserManager.Instance.RegistrationInfo.UpdateLoginWay(true);

            GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 1);
        }

        /// <summary>
        /// Handle click event as select register with email button
        /// </summary>
        private void RegisterWithEmail()
        {
            // Clears both flags without notification before leaving for the sign-up page.
            this.isLoginErrorMsg = false;
            this.isInvEmailMsg = false;
            if (this.LoginPageNavigatingEventHandler != null)
                LoginPageNavigatingEventHandler("resSignUpButton");
        }

        /// <summary>
        /// Handle click event as select cancel button
        /// </summary>
        private void Cancel()
        {
            // Resets the flags without notification and returns to the sign-in options page
            // through the navigation key.
            this.isLoginErrorMsg = false;
            this.isInvEmailMsg = false;
            if (this.LoginPageNavigatingEventHandler != null)
                LoginPageNavigatingEventHandler("resSigInOptUpperCase");
        }

        /// <summary>
        /// A check flow to call the isEmailExists web service to check 
        /// if the input email is exists or not. 
        /// </summary>
        private async Task<bool> IsUserExists()
        {
            // Besides returning the result, it sets IsUserNotExists, which notifies the view.
            bool isExists = await TalrerioAccount.Instance.CheckEmailExists(this.StrEmail);

            this.IsUserNotExists = !isExists;

            return isExists;
        }

        /// <summary>
        /// Local implemetation of sign in with forget password
        /// </summary>
        private void ForgetPassword()
        {
            // Opens with a null view model; a true result means the user signed in through the
            // reset, so the name is read from the account singleton and the page moves on.
            ForgetPasswordDialog forgotPssWdDlg = new ForgetPasswordDialog(null);
            forgotPssWdDlg.Owner = Application.Current.MainWindow;
            if (forgotPssWdDlg.ShowDialog() == true)
            {
                userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                if (this.LoginPageNavigatingEventHandler != null)
                    LoginPageNavigatingEventHandler("resInfoLowerCase");
            }
            return;
        }

       /// <summary>
        /// Check if an email string wirte in the correct format or not
        /// </summary>
        /// <returns>true if email is in the correct format</returns>
        private bool IsValidEmail()
        {
            // Sets the invalid-email flag, clears the user-not-exists flag and notifies both, so
            // changing the email hides an earlier "no such user" message.
            this.isInvEmailMsg = !EmailAddressValidity.IsEmailValid(this.strEmail);
            this.IsUserNotExists = false;
            RaisePropertyChanged(() => IsInvEmailMessage);
            return !isInvEmailMsg;
        }

        private void CheckEmail()
        {
            this.IsValidEmail();

            // An empty email counts as invalid in IsValidEmail, but the message is hidden here, so
            // an empty box shows no error until Login is run.
            if (String.IsNullOrEmpty(this.strEmail))
                this.isInvEmailMsg = false;

            RaisePropertyChanged(() => IsInvEmailMessage);
        }

        void ExecChangePassword(object obj)
        {
            // A direct cast, so a parameter that is not a PasswordBox throws InvalidCastException.
            PasswordBox pwd = (PasswordBox)obj;
            strPwd = pwd.Password;
        }

        void ShowSignInErrorMsg(string msg)
        {
            // msg is a resource key, not display text; it is looked up before being stored.
            failMessge = Utility.GetLocalizedValue<String>(msg);
            RaisePropertyChanged(() => FailMessge);
            this.isLoginErrorMsg = true;
            RaisePropertyChanged(() => IsLoginErrorMsg);
        }

        string RestoreClientID()
        {
            var storedTraceInfo =
                        RegistryKeyUtility.GetCurrentUserRegistryKey(String.Empty,
                            "GoogleAnalyticsTrackingId",
                             Utility.GetAppId(""),
                            null);

            // When no client id is stored in the registry, a new GUID is made on every call.
            return (!String.IsNullOrEmpty(storedTraceInfo) ? storedTraceInfo : Guid.NewGuid().ToString());
        }
        /// <summary>
        /// GetUserID must run first, because the tracker config is built from the userID it sets.
        /// </summary>
        private void InitializeUserIDTracking()
        {
            GetUserID();

            String clientId = RestoreClientID();


            GoogleAnalyticsTracker.TrackerConfig config = new GoogleAnalyticsTracker.TrackerConfig(userID,clientId);
            try
            {
                // A failed Initialize is logged, and StartTracking is still called afterwards.
                GoogleAnalyticsTracker.Instance.Initialize(config);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Error when initializing GoogleAnalyticsTracker, exception is {0}", ex));
            }

            GoogleAnalyticsTracker.Instance.StartTracking();

        }

        private void GetUserID()
        {
            // Copies the stored access token into the account singleton before User is read;
            // reading User sits inside the try so a failure leaves userID null.
            TalrerioAccount.Instance.Token = UserManager.Instance.RegistrationInfo.GetAccessToken();

            try
            {
                if (!String.IsNullOrEmpty(TalrerioAccount.Instance.Token))
                {
                    userID = TalrerioAccount.Instance.User.Email;
                }
                else
                {
                    userID = null;
                }
            }
            catch (Exception)
            {
                userID = null;
            }
        }

        /// <summary>
        /// Using a WebBrowser to logoin Facebook.
        /// This allows user to safely input their userID and Password.
        /// </summary>
        private async void LoginWFacebook(object obj)
        {
            // The cursor is set before the connectivity check, so the disconnected branch has to
            // reset it.
            Mouse.OverrideCursor = Cursors.Wait;
            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                ShowSignInErrorMsg("resInternetDisconnected");
                Mouse.OverrideCursor = null;
                return;
            }

            this.isLoginErrorMsg = false;
            this.RaisePropertyChanged(() => this.IsLoginErrorMsg);

            // The as cast gives null when the parameter is not a Grid, while InitDialog still
            // receives the original object.
            loginPage = obj as Grid;
            FacebookLoginHelper.InitDialog(obj);
            string AccessToken = await AuthenticateFacebookAsync();
            if (String.IsNullOrEmpty(AccessToken))
            {
                Mouse.OverrideCursor = null;
                return;
            }
            // A valid token means an existing account; otherwise the else branch offers sign-up
            // with the Facebook profile.
            if (await TalrerioAccount.Instance.ValidateFacebookToken(AccessToken))
            {
                try
                {
                    if (await TalrerioAccount.Instance.FetchUser())
                    {
                        userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

                        if (this.LoginPageNavigatingEventHandler != null)
                            LoginPageNavigatingEventHandler("resInfoLowerCase");

                        UserManager.Instance.RegistrationInfo.UpdateAccessToken(TalrerioAccount.Instance.Token);
                        UserManager.Instance.RegistrationInfo.UpdateSignedInState(true);
                        UserManager.Instance.RegistrationInfo.UpdateLoginWay(true);

                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 1);
                    }
                }
                catch (Exception)
                {
                    this.RaisePropertyChanged(() => FailMessge);
                    Mouse.OverrideCursor = null;

                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 0);

                    // Returns after resetting the cursor, because the reset at the end of the
                    // method is skipped on this path.
                    return;
                }
            }
            else
            {
                SocialUserData userData = await TalrerioAccount.Instance.GetFacebookUserData(AccessToken);
                if (userData != null)
                    SignupWithSocialAccount(SocialAccount.Facebook, AccessToken, userData);
            }
            Mouse.OverrideCursor = null;
        }

        private async Task<String> AuthenticateFacebookAsync()
        {
            try
            {
                // Builds a login URL with response_type token, so the access token comes back in
                // the URL fragment that ParseAuthenticationResult reads.
                Facebook.FacebookClient fb = new Facebook.FacebookClient();
                Uri loginUrl = fb.GetLoginUrl(new
                {
                    client_id = FacebookAppID,
                    redirect_uri = FacebookRedirectUri,
                    scope = "email",
                    display = "popup",
                    response_type = "token"
                });

                string authenticationResult = await FacebookLoginHelper.AuthenticateAsync(loginUrl, Utility.GetLocalizedValue<String>("resLogin"));
                // null means no result came back; any exception also gives null, which
                // LoginWFacebook treats as a cancelled login.
                if (authenticationResult == null)
                    return null;

                string AccessToken = ParseAuthenticationResult(authenticationResult);
                // The login cookie is deleted only after a result has been parsed; the early null
                // return and the catch block skip this.
                FacebookLoginHelper.DeleteUserLoginCookie();

                return AccessToken;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parse the authenticationResult and extract access_token. 
        /// For example, the uri is https://www.facebook.com/connect/login_success.html#access_token=228239837238&expires_in=6369024
        /// </summary>
        /// <param name="authResult">Facebook authentication result in string format.</param>
        /// <returns>access token value</returns>
        public static string ParseAuthenticationResult(string authResult)
        {
            // For example, the redirect URI followed by "?#access_token=abc&expires_in=60" gives
            // "abc"; the greedy groups split at the last "&expires_in=" in the string.
            string pattern = string.Format("{0}[?]#access_token={1}&expires_in={2}", 
                    FacebookRedirectUri, "(?<access_token>.+)", "(?<expires_in>.+)");

            Match match = Regex.Match(authResult, pattern);    // extract OAuth Token

            // When the pattern does not match, Group.Value is empty, and LoginWFacebook stops on
            // that through IsNullOrEmpty.
            return match.Groups["access_token"].Value;
        }

        /// <summary>
        /// async void, so callers continue without waiting; only the Facebook logout step awaits
        /// anything.
        /// </summary>
        private async void SignupWithSocialAccount(SocialAccount socialAccount, string token, SocialUserData userData)
        {

            var FBSignUpDlg = new SocialSignUpDialog(socialAccount, token, userData);
            FBSignUpDlg.Owner = Application.Current.MainWindow;

            // The cursor is cleared before the modal dialog opens so the form does not show as
            // busy while the user fills it in.
            Mouse.OverrideCursor = null;
            bool? dialogResult = FBSignUpDlg.ShowDialog();
            Mouse.OverrideCursor = null;
            if (dialogResult == true)
            {
                // A true dialog result means the account was created, so the same finishing steps
                // as a direct social login run.
                LoginToAccountPage();
            }
            else
            {
                // Only a Facebook cancel does anything: it opens the logout URL with the token in
                // the same dialog host to end that session, while Google and SXFI cancels do
                // nothing here.
                if (socialAccount == SocialAccount.Facebook)
                {
                    Facebook.FacebookClient fb = new Facebook.FacebookClient();
                    var parameters = new Dictionary<string, object>
                    {
                        { "access_token", token },
                        { "next", "https://www.facebook.com/" }
                    };
                    Uri logoutUrl = fb.GetLogoutUrl(parameters);
                    FacebookLoginHelper.InitDialog(loginPage);
                    await FacebookLoginHelper.AuthenticateAsync(logoutUrl, Utility.GetLocalizedValue<String>("resLogin"));
                }
            }
        }
        #endregion
    }
}
