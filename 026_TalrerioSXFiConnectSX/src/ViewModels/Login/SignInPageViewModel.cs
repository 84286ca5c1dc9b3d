/*
 * Runs a sign-in page: email and password login, Google and Facebook login, a forgot-password
 * dialog and navigation to sign-up, each bound to the view as a command. Credentials come in
 * through StrEmail and PasswordChangedCommand, are checked locally, then go to the TalrerioAccount
 * singleton. On success the user's full name is cached for GetUserName and
 * LoginPageNavigatingEventHandler is raised with the resource key of the next page. Social logins
 * get a provider token and ask the account service to validate it; they then either fetch the
 * existing user or open a sign-up dialog. Errors reach the view through FailMessge and
 * IsLoginErrorMsg, and the network paths show a wait cursor that their handled exits clear.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views.Login;
using Facebook;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Talrerio.SXFiConnect.SX.ViewModels.Login
{
    public class SignInPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Keyed to the declaring type, so log lines carry this class's name.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Called with a localized resource key: "resInfoLowerCase" after a sign-in and
        /// "resSignUpButton" for registration. Every call site null-checks it, so the page may
        /// leave it unset.
        /// </summary>
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;
        /// <summary>
        /// Both start empty, so Login returns at once until a password has been supplied.
        /// </summary>
        private string strEmail = "";
        private string strPwd = "";
        /// <summary>
        /// Set by GetUserID to the fetched user's email, or to null on failure, and then handed to
        /// the analytics tracker config.
        /// </summary>
        public string userID;
        private string userName = "";
        /// <summary>
        /// Captured on Facebook login so SignupWithSocialAccount can reopen the Facebook dialog
        /// over the same page for logout.
        /// </summary>
        private Grid loginPage;
        private bool isLoginErrorMsg = false;
        private bool isInvEmailMsg = false;
        /// <summary>
        /// Default error text; ShowInvEmailMsg replaces it with the localized text for whichever
        /// error key it is given.
        /// </summary>
        private string failMessge = Utility.GetLocalizedValue<string>("resLoginErrorMsg");
        /// <summary>
        /// Client credentials passed to GoogleLoginHelper.Login at the start of the Google flow.
        /// </summary>
        private const string googleClientId = "YOUR_GOOGLE_CLIENT_ID";
        private const string googleClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";

        /// <summary>
        /// The false argument is MvvmLight's keepTargetAlive flag, so these commands hold their
        /// actions through weak references.
        /// </summary>
        public SignInPageViewModel(Device device) : base(device)
        {
            this.ForgetPasswordCommand = new RelayCommand(new Action(this.ForgetPassword), false);
            this.NavigatToRegisterwEmailCommand = new RelayCommand(new Action(this.RegisterWithEmail), false);
            this.LoginCommand = new RelayCommand(new Action(this.Login), false);
            this.CheckEmailValidation = new RelayCommand(new Action(this.CheckEmail), false);
            this.LoginWGoogleCommand = new RelayCommand(new Action(this.LoginWGoogle), false);
            this.LoginWFacebookCommand = new RelayCommand<object>(this.LoginWFacebook);
        }

        public RelayCommand NavigatToRegisterwEmailCommand { get; private set; }

        public RelayCommand ForgetPasswordCommand { get; private set; }

        public RelayCommand LoginCommand { get; private set; }

        public RelayCommand CheckEmailValidation { get; private set; }

        public RelayCommand LoginWGoogleCommand { get; private set; }

        /// <summary>
        /// A new command is built on every read. PasswordBox.Password cannot be data-bound, so the
        /// view passes the box itself as the parameter.
        /// </summary>
        public ICommand PasswordChangedCommand => new RelayCommand<object>(new Action<object>(this.ExecChangePassword));

        /// <summary>
        /// Its parameter is the page grid that hosts the Facebook login dialog.
        /// </summary>
        public RelayCommand<object> LoginWFacebookCommand { get; set; }

        /// <summary>
        /// A true dialog result makes this read the name from TalrerioAccount.Instance.User, so
        /// that user must be populated by the time the dialog closes with true.
        /// </summary>
        private void ForgetPassword()
        {
            Window window = new ForgetPasswordDialog();
            window.Owner = Application.Current.MainWindow;
            bool? dialogResult = window.ShowDialog();
            // ShowDialog returns bool?; both null and false skip navigation.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                this.userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;

                if (LoginPageNavigatingEventHandler != null)
                {
                    LoginPageNavigatingEventHandler("resInfoLowerCase");
                }

            }
        }

        private async void Login()
        {
            // IsValidEmail updates isInvEmailMsg here without raising a change notification; only
            // CheckEmail refreshes that binding.
            if (string.IsNullOrEmpty(this.strPwd) || !this.IsValidEmail())
                return;

            // The wait cursor is set before the connectivity check, so the offline branch has to
            // clear it itself.
            Mouse.OverrideCursor = Cursors.Wait;
            if (!Talrerio.Platform.Cloud.Utils.NetWorkConnectivity.IsNetWorkConnected())
            {
                this.ShowInvEmailMsg("resInternetDisconnected");
                Mouse.OverrideCursor = null;
            }
            else
            {
                try
                {
                    // A false result and a thrown exception are reported the same way: the
                    // localized login error plus an analytics event with value 0.
                    if (await TalrerioAccount.Instance.UserSignIn(this.strEmail, this.strPwd))
                    {
                        this.userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                        this.isLoginErrorMsg = false;

                        //Set LoginWay as false to indicate that it is authenticated by Email
                        UserManager.Instance.RegistrationInfo.UpdateLoginWay(false);

                        //Get user ID from cloud
                        await this.GetUserID();
                        // Runs after GetUserID has been awaited, so the tracker config sees the
                        // final userID (an email or null).
                        this.InitializeUserIDTracking();

                        // The last argument is 1 for success and 0 on the failure branches.
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", this.device.DeviceName, 1L);
                        if (LoginPageNavigatingEventHandler != null)
                        {
                            LoginPageNavigatingEventHandler("resInfoLowerCase");
                        }
                    }
                    else
                    {
                        this.ShowInvEmailMsg("resLoginErrorMsg");
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", this.device.DeviceName, 0L);
                    }
                    Mouse.OverrideCursor = null;
                }
                catch (Exception)
                {
                    Mouse.OverrideCursor = null;
                    this.ShowInvEmailMsg("resLoginErrorMsg");
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", this.device.DeviceName, 0L);
                }
            }
        }

        private async void LoginWGoogle()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (!Talrerio.Platform.Cloud.Utils.NetWorkConnectivity.IsNetWorkConnected())
            {
                this.ShowInvEmailMsg("resInternetDisconnected");
                Mouse.OverrideCursor = null;
            }
            else
            {
                // A null or empty response ends the flow quietly: the cursor is cleared and no
                // message is shown.
                string GoogleResponse = await GoogleLoginHelper.Login(googleClientId, googleClientSecret);

                if (string.IsNullOrEmpty(GoogleResponse))
                {
                    Mouse.OverrideCursor = null;
                    return;
                }
                // Both keys must be present, because the Dictionary indexer throws
                // KeyNotFoundException for a missing key.
                var GoogleResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(GoogleResponse);

                string AccessToken = GoogleResult["access_token"];
                string IdToken = GoogleResult["id_token"];

                if (string.IsNullOrEmpty(AccessToken) || string.IsNullOrEmpty(IdToken))
                {
                    Mouse.OverrideCursor = null;
                    return;
                }
                // If the service accepts the ID token, the existing account is fetched. Otherwise
                // the Google profile is loaded and offered to the sign-up dialog.
                if (await TalrerioAccount.Instance.ValidateGoogleToken(IdToken))
                {
                    try
                    {
                        if (await TalrerioAccount.Instance.FetchUser())
                        {
                            this.userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                            if (LoginPageNavigatingEventHandler != null)
                            {
                                LoginPageNavigatingEventHandler("resInfoLowerCase");
                            }

                            //Update access token and set user state to be logged in
                            UserManager.Instance.RegistrationInfo.UpdateAccessToken(TalrerioAccount.Instance.Token);
                            // Persists the new token and the signed-in state. Passing true as the
                            // login way marks a social login, where Login passes false for email.
                            UserManager.Instance.RegistrationInfo.UpdateSignedInState(true);
                            UserManager.Instance.RegistrationInfo.UpdateLoginWay(true);

                            GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 1L);
                        }
                    }
                    catch (Exception)
                    {
                        // Raises a change without changing the text, so the view re-reads whatever
                        // message is current.
                        this.RaisePropertyChanged(() => this.FailMessge);
                        Mouse.OverrideCursor = null;
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 0L);
                        return;
                    }
                }
                else
                {
                    // A null profile ends the flow with only the cursor reset below.
                    var userData = await TalrerioAccount.Instance.GetGoogleUserData(AccessToken);
                    if (userData != null)
                    {
                        this.SignupWithSocialAccount(SocialAccount.Google, AccessToken, userData);
                    }
                }
                Mouse.OverrideCursor = null;
            }

        }

        /// <summary>
        /// Clears both message flags without notifying the view, then asks the page to show
        /// sign-up.
        /// </summary>
        private void RegisterWithEmail()
        {
            this.isLoginErrorMsg = false;
            this.isInvEmailMsg = false;
            if (LoginPageNavigatingEventHandler != null)
                LoginPageNavigatingEventHandler("resSignUpButton");
        }

        /// <summary>
        /// Stores the inverse of validity in isInvEmailMsg and returns the validity, so callers get
        /// the answer and the flag in one step.
        /// </summary>
        private bool IsValidEmail()
        {
            this.isInvEmailMsg = !EmailAddressValidity.IsEmailValid(this.strEmail);
            return !this.isInvEmailMsg;
        }

        /// <summary>
        /// Command the view fires to check the email on its own; unlike Login, it raises the flag
        /// change so the warning appears.
        /// </summary>
        private void CheckEmail()
        {
            this.IsValidEmail();
            this.RaisePropertyChanged(() => this.IsInvEmailMessage);
        }

        /// <summary>
        /// Any parameter that is not a PasswordBox throws InvalidCastException here.
        /// </summary>
        private void ExecChangePassword(object passwordBox)
        {
            this.strPwd = ((PasswordBox)passwordBox).Password;
        }

        /// <summary>
        /// Shared by every error, not just invalid email. The message is set and announced before
        /// the flag turns true, so the view has the right text when the error shows.
        /// </summary>
        private void ShowInvEmailMsg(string msg)
        {
            this.failMessge = Utility.GetLocalizedValue<string>(msg);
            this.RaisePropertyChanged(() => this.FailMessge);
            this.isLoginErrorMsg = true;
            this.RaisePropertyChanged(() => this.IsLoginErrorMsg);
        }

        private void InitializeUserIDTracking()
        {

            // The tracker is configured with the user ID and no session ID.
            string SessionID = null;
            var UsrCfg = new GoogleAnalyticsTracker.TrackerConfig(this.userID, SessionID);

            // A failed Initialize is only logged; StartTracking below still runs either way.
            try
            {
                GoogleAnalyticsTracker.Instance.Initialize(UsrCfg);
            }
            catch (Exception e)
            {
                Logger.Error($"Error when initializing GoogleAnalyticsTracker, exception is {e}");
            }
            GoogleAnalyticsTracker.Instance.StartTracking();
        }

        /// <summary>
        /// Copies the stored access token into the account, then fetches the user. The email
        /// becomes the ID on success; a false result or an exception leaves the ID null.
        /// </summary>
        private async Task GetUserID()
        {
            //Restore access token and retrieve user informations with access token
            TalrerioAccount.Instance.Token = UserManager.Instance.RegistrationInfo.GetAccessToken();

            try
            {
                if (await TalrerioAccount.Instance.FetchUser())
                {
                    // Use the Email as the User ID
                    this.userID = TalrerioAccount.Instance.User.Email;
                }
                else
                {
                    this.userID = null;
                }
            }
            catch (Exception)
            {
                // Set User ID as null on fail
                this.userID = null;
            }
            // Failures never propagate, so the awaiting Login always goes on to tracking and
            // navigation.
            return;
        }

        /// <summary>
        /// Mirrors LoginWGoogle, but the token comes from the embedded Facebook dialog hosted in
        /// pageGrid.
        /// </summary>
        private async void LoginWFacebook(object pageGrid)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (!Talrerio.Platform.Cloud.Utils.NetWorkConnectivity.IsNetWorkConnected())
            {
                this.ShowInvEmailMsg("resInternetDisconnected");
                Mouse.OverrideCursor = null;
            }
            else
            {
                // Hides any earlier error before the dialog opens.
                this.isLoginErrorMsg = false;
                this.RaisePropertyChanged(() => this.IsLoginErrorMsg);
                this.loginPage = pageGrid as Grid;
                FacebookLoginHelper.InitDialog(pageGrid);
                string accessToken = await this.AuthenticateFacebookAsync();
                // Null comes only from a failed or cancelled authentication. An unmatched redirect
                // URL yields an empty string instead, which still goes on to validation.
                if (accessToken == null)
                {
                    Mouse.OverrideCursor = null;
                }
                else if (await TalrerioAccount.Instance.ValidateFacebookToken(accessToken))
                {
                    try
                    {
                        if (await TalrerioAccount.Instance.FetchUser())
                        {
                            this.userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                            if (LoginPageNavigatingEventHandler != null)
                                LoginPageNavigatingEventHandler("resInfoLowerCase");

                            //Update access token and set user state to be logged in
                            UserManager.Instance.RegistrationInfo.UpdateAccessToken(TalrerioAccount.Instance.Token);
                            UserManager.Instance.RegistrationInfo.UpdateSignedInState(true);
                            UserManager.Instance.RegistrationInfo.UpdateLoginWay(true);

                            GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 1L);
                        }
                    }
                    catch (Exception)
                    {
                        this.RaisePropertyChanged(() => this.FailMessge);
                        Mouse.OverrideCursor = null;
                        GoogleAnalyticsTracker.Instance.SendEvent("User", "Login with Facebook", this.device.DeviceName, 0L);
                        return;
                    }
                }
                else
                {
                    // An unrecognized token leads to the Facebook profile and the sign-up dialog,
                    // as in the Google flow.
                    var userData = await TalrerioAccount.Instance.GetFacebookUserData(accessToken);
                    if (userData != null)
                    {
                        this.SignupWithSocialAccount(SocialAccount.Facebook, accessToken, userData);
                    }
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Builds a login URL with response_type token, so Facebook returns the access token in the
        /// fragment of the redirect URL; the helper returns that final URL. Exceptions are logged
        /// by message only, and the method returns null.
        /// </summary>
        private async Task<string> AuthenticateFacebookAsync()
        {
            try
            {
                string authResult = await FacebookLoginHelper.AuthenticateAsync(new FacebookClient().GetLoginUrl(new
                {
                    client_id = "YOUR_FACEBOOK_APP_ID",
                    redirect_uri = "https://www.facebook.com/connect/login_success.html",
                    scope = "email",
                    display = "popup",
                    response_type = "token"
                }), Utility.GetLocalizedValue<string>("resLogin"));
                // A null result from the helper stays null instead of being parsed.
                return authResult == null ? null : SignInPageViewModel.ParseAuthenticationResult(authResult);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error when authenticating with Facebook, exception is {ex.Message}");
                return null;
            }
        }

        public static string ParseAuthenticationResult(string authResult)
        {
            string pattern = string.Format("{0}#access_token={1}&expires_in={2}", "https://www.facebook.com/connect/login_success.html", "(?<access_token>.+)", "(?<expires_in>.+)");
            return Regex.Match(authResult, pattern).Groups["access_token"].Value;
        }

        /// <summary>
        /// ShowDialog blocks, so a caller's cursor reset after this call runs only once the dialog
        /// has closed.
        /// </summary>
        private async void SignupWithSocialAccount(SocialAccount socialAccount, string token, SocialUserData userData)
        {
            Window window = new SocialSignUpDialog(socialAccount, token, userData);
            window.Owner = Application.Current.MainWindow;
            // The cursor is cleared both before and after the dialog, so the modal window never
            // shows the wait cursor.
            Mouse.OverrideCursor = null;
            bool? dialogResult = window.ShowDialog();
            Mouse.OverrideCursor = null;
            // On success the dialog is relied on to have filled TalrerioAccount.Instance.User
            // before the name is read.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                this.userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                if (LoginPageNavigatingEventHandler != null)
                    LoginPageNavigatingEventHandler("resInfoLowerCase");
            }
            else if (socialAccount == SocialAccount.Facebook)
            {
                // On Facebook cancel, the logout URL is loaded in the same embedded dialog with
                // the token and a next page. Google has no equivalent step.
                var parameters = new Dictionary<string, object>()
                {
                    { "access_token", token },
                    { "next", "https://www.facebook.com/" }
                };
                Uri logoutUrl = new FacebookClient().GetLogoutUrl(parameters);
                FacebookLoginHelper.InitDialog(this.loginPage);
                await FacebookLoginHelper.AuthenticateAsync(logoutUrl, Utility.GetLocalizedValue<string>("resLogin"));
            }
        }

        /// <summary>
        /// A plain property without change notification; setting it does not revalidate the email.
        /// </summary>
        public string StrEmail
        {
            get
            {
                return this.strEmail;
            }
            set
            {
                this.strEmail = value;
            }
        }

        /// <summary>
        /// Shares strPwd with ExecChangePassword, so the last writer wins.
        /// </summary>
        public string StrPassword
        {
            get
            {
                return this.strPwd;
            }
            set
            {
                this.strPwd = value;
            }
        }

        /// <summary>
        /// Setter raises no notification; ShowInvEmailMsg and LoginWFacebook raise it themselves.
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

        /// <summary>
        /// Written by IsValidEmail, and announced only by CheckEmail.
        /// </summary>
        public bool IsInvEmailMessage
        {
            get
            {
                return this.isInvEmailMsg;
            }
            set
            {
                this.isInvEmailMsg = value;
            }
        }

        /// <summary>
        /// Returns "First Last" from the most recent successful path, or an empty string before any
        /// sign-in.
        /// </summary>
        public string GetUserName()
        {
            return this.userName;
        }

        /// <summary>
        /// Spelled FailMessge; the bindings and the RaisePropertyChanged calls refer to this exact
        /// name.
        /// </summary>
        public string FailMessge
        {
            get
            {
                return this.failMessge;
            }
            set
            {
                this.failMessge = value;
            }
        }
    }
}
