namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Talrerio.Platform.Storage;
    using ZalnoBex.UI.Framework.Localization;
    using ZalnoBex.UI.Framework.Utils;
    using log4net;
    using Talrerio.Platform.Devices.Models;
    using Talrerio.Platform.Cloud;
    using Talrerio.Platform.Analytics;

    /// <summary>
    ///  The login page view model calss.
    /// </summary>
    /// 
    public class LoginPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Delegate for updating the user name
        /// </summary>
        public UpdateUserNameEventHandler UpdateUserName;
        /// <summary>
        /// Log instance
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Field For Sign in option view model
        /// </summary>
        protected SignInOptionPageViewModel SignInOptionPage;

        /// <summary>
        /// Field For Sign in view model
        /// </summary>
        protected SignInPageViewModel SignInPage;

        /// <summary>
        /// Field For Sign Up view model
        /// </summary>
        protected SignUpPageViewModel SignUpPage;

        /// <summary>
        /// Field For Use and product view model
        /// </summary>
        protected UserAndProductInfoPageViewModel InfoPages;

        /// <summary>
        /// Current user login status
        /// </summary>
        protected bool isSignedIn;

        /// <summary>
        /// A Map for tab name to TabItem 
        /// </summary>
        protected Dictionary<string, TabItem> TabItemMapper;

        /// <summary>
        /// TabItem For Sign In 
        /// </summary>
        protected TabItem SignInTabItem;

        /// <summary>
        /// TabItem For Sign Up 
        /// </summary>
        protected TabItem SignUpTabItem;

        /// <summary>
        /// TabItem For Sign in option
        /// </summary>
        protected TabItem SignInOptionTabItem;

        /// <summary>
        /// TabItem For information
        /// </summary>
        protected TabItem InfoPagesTabItem;

        /// <summary>
        /// Default user photo resource name
        /// </summary>
        protected string defaultUserPhoto = "ImageLogin";

        
        /// <summary>
        /// Userphoto file path
        /// </summary>
        protected string userPhotoPath = "ImageLogin";

        /// <summary>
        /// User name
        /// </summary>
        protected String userName;

        /// <summary>
        /// constructor of loginpage view model
        /// </summary>
        /// <param name="device"></param>
        public LoginPageViewModel(global::Talrerio.Platform.Devices.Models.Device device)
             : base(device)
        {
            Logger.Debug("Initialize InitialFirstPage Start");
            this.InitialFirstPage();
            Logger.Debug("Initialize InitializeTabPageViewModelMapper Start");
            this.InitializeTabPageViewModelMapper();
            Logger.Debug("Initialize End");
        }

        public string GetUserName()
        {
            return userName;
        }

        public string GetUserPhotoPath()
        {
            
            if (this.userPhotoPath != "")
            {
                return userPhotoPath;
            }
            else
            {
                return defaultUserPhoto;
            }
        }
        /// <summary>
        /// Initial the first tab page of login page
        /// </summary>
        protected virtual void InitialFirstPage()
        {
            // Chooses the single starting tab: the sign-in page for guests, the user's info page
            // when a stored sign-in with a first name exists.
            this.isSignedIn = this.IsSignedInUser();
            if (!this.isSignedIn)
            {              
                this.SignInPage = new SignInPageViewModel(device);
                this.SignInPage.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;
                this.SignInTabItem = new TabItem("resLogin", this.SignInPage);
                this.Tabs.Add(this.SignInTabItem);
            }
            else
            {
                //user signin page will show directly
                GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", device.DeviceName, 1);
                this.InfoPages = new UserAndProductInfoPageViewModel(device);
                this.InfoPages.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;
                this.InfoPages.RefreshUserName += this.RefreshUserName;
                this.InfoPagesTabItem = new TabItem("resInfoLowerCase", this.InfoPages);
                this.InfoPages.UpdatePage();
                // userName was set by GetNameAndPhoto during IsSignedInUser; this branch runs only
                // when that call returned true, so the name is present.
                this.InfoPagesTabItem.Header = userName.ToUpper();
                this.Tabs.Add(this.InfoPagesTabItem);              
            }
            this.SelectedTab = this.Tabs[0];
            // Sets the selected tab's header, so it must run after SelectedTab is assigned on the
            // line above.
            this.RefreshUserName();
        }

        /// <summary>
        /// Initial a simgle page
        /// </summary>
        /// <param name="pageName"></param>
        protected virtual void InitialPage(string pageName)
        {
            switch (pageName)
            {
                case "resSignUpButton": // -----click sign up

                    //new view page, bind event and save attribute logic
                    this.SignUpPage = new SignUpPageViewModel(device);
                    this.SignUpPage.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;
                    this.SignUpTabItem = new TabItem("resSignUpButton", this.SignUpPage);

                    //TabItemMapper record initialized tab name and tab itme, the key is the tab name
                    this.TabItemMapper[pageName] = this.SignUpTabItem;
                    break;

                case "resLogin":// -----click Login From Option Page

                    //new view page, bind event and save attribute logic
                    this.SignInPage = new SignInPageViewModel(device);
                    this.SignInPage.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;
                    this.SignInTabItem = new TabItem("resLogin", this.SignInPage);

                    //TabItemMapper record initialized tab name and tab itme, the key is the tab name
                    this.TabItemMapper[pageName] = this.SignInTabItem;
                    break;

                case "resInfoLowerCase":// -----click signin seccessfully
                    //new view page, bind event and save attribute logic
                    this.InfoPages = new UserAndProductInfoPageViewModel(device);
                    this.InfoPages.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;

                    this.InfoPages.RefreshUserName += this.RefreshUserName;
                    this .InfoPagesTabItem = new TabItem("resInfoLowerCase", this.InfoPages);

                    //TabItemMapper record initialized tab name and tab itme, the key is the tab name
                    this.TabItemMapper[pageName] = this.InfoPagesTabItem;
                    break;

                case "resSigInOptUpperCase":// ------run app nor online

                    //new view page, bind event and save attribute logic
                    this.SignInOptionPage = new SignInOptionPageViewModel(device);
                    this.SignInOptionPage.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;
                    this.SignInOptionTabItem = new TabItem("resSigInOptUpperCase", this.SignInOptionPage);

                    //TabItemMapper record initialized tab name and tab itme, the key is the tab name
                    this.TabItemMapper[pageName] = this.SignInOptionTabItem;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Update user page when user click the info tab 
        /// </summary>
        protected virtual void UpdateInfoPage()
        {
            //to update  the user name
            this.userName = this.SelectedTab.Key == "resLogin" ? this.SignInPage.GetUserName() 
                : this.SignUpPage.GetUserName();
            this.isSignedIn = true;
            this.InfoPages.UpdatePage();
            this.userName = this.userName.ToUpper();
        }

        /// <summary>
        /// When clicking tab item or sign in/up, the tab item image/title should be updating. And should update user page when click into info tab       
        /// </summary>
        /// <param name="pageName">Page name in current tab</param>
        
        protected virtual void OnLoginPageNavigatingEventHandler(string pageName)
        {
            // Cleared first so the header and name update below run only when one of the following
            // branches sets a name.
            this.userName = "";
            //the current tab item is the first initialized tab item?
            if (this.TabItemMapper[pageName] == null)
            {
                //the first initialized tab item is not clicked?
                this.InitialPage(pageName);
            }
         
            //click into tab info tabs ,need to analyse user from login or sign page .then update the user page.
            if ((this.SelectedTab.Key == "resLogin" || this.SelectedTab.Key == "resSignUpButton" || this.SelectedTab.Key == "resLoginTitle")
               && pageName == "resInfoLowerCase")
            {
                //need to update userpage by the view model from login page or sign page 
               this.UpdateInfoPage();
            }

            // Leaving the info page for sign-in, or going to the login title, counts as signing
            // out.
            if ((this.SelectedTab.Key == "resInfoLowerCase" && pageName == "resLogin")
              || pageName == "resLoginTitle")
            {
                this.isSignedIn = false;
                this.userName = Utility.GetLocalizedValue<string>("resLogin");
            }

            TabItem tmpTabItem = this.TabItemMapper[pageName];
            if (!String.IsNullOrEmpty(userName))
            {
                // Signed in: the header shows the name. Otherwise it shows the localized title for
                // the page key.
                tmpTabItem.Header = this.isSignedIn ? userName : Utility.GetLocalizedValue<string>(pageName);
                this.userPhotoPath = this.isSignedIn ? this.defaultUserPhoto : "";
                this.userPhotoPath = this.userPhotoPath == "" ? this.defaultUserPhoto : this.userPhotoPath;
                // Invoked without a null check, unlike in RefreshUserName, so a subscriber must be
                // attached before any navigation sets a name.
                UpdateUserName(userName, userPhotoPath);
            }

            //remove first tab and insert the updated tab content, then set the header image/text of tab.
            this.Tabs.RemoveAt(0);
            // The tab is removed and added again instead of edited in place, so the view sees the
            // new content for the only tab.
            this.Tabs.Add(tmpTabItem);

            this.SelectedTab = tmpTabItem;
        }

        /// <summary>
        /// When switching UI language, this function will be called.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            this.userPhotoPath = this.userPhotoPath == "" ? this.defaultUserPhoto : this.userPhotoPath;
            
            if (!this.isSignedIn)
            {
                this.userName = Utility.GetLocalizedValue<string>("resLogin");
            }
            if (this.SelectedTab != null)
            {
                // The info page is rebuilt from scratch so that its texts are localized again. The
                // old view model is dropped without its handlers being removed.
                if (this.SelectedTab.Key == "resInfoLowerCase")
                {
                    this.RefreshUserName();
                    this.Tabs.RemoveAt(0);

                    this.InfoPages = new UserAndProductInfoPageViewModel(this.device);
                    this.InfoPages.LoginPageNavigatingEventHandler += this.OnLoginPageNavigatingEventHandler;
                    this.InfoPages.RefreshUserName += this.RefreshUserName;
                    this.InfoPagesTabItem = new TabItem("resInfoLowerCase", this.InfoPages);
                    this.TabItemMapper["resInfoLowerCase"] = this.InfoPagesTabItem;
                    this.InfoPages.UpdatePage();
                    this.InfoPagesTabItem.Header = userName.ToUpper();
                    this.Tabs.Add(this.InfoPagesTabItem);
                    
                    this.SelectedTab = this.Tabs[0];
                }
                else
                {
                    this.UpdateUserName(userName, userPhotoPath);
                }
            }
        }

        /// <summary>
        /// Initialize map for tab name and tab item.
        /// </summary>
        protected virtual void InitializeTabPageViewModelMapper()
        {
            //---------------------:Map attribute name to attribute --------------------
            this.TabItemMapper = new Dictionary<string, TabItem>();
            // Pages not built at startup are stored as null here.
            // OnLoginPageNavigatingEventHandler reads a null entry as "not built yet". All four
            // keys must stay present, or that lookup throws.
            this.TabItemMapper.Add("resSigInOptUpperCase", this.SignInOptionTabItem);
            this.TabItemMapper.Add("resLogin", this.SignInTabItem);
            this.TabItemMapper.Add("resSignUpButton", this.SignUpTabItem);
            this.TabItemMapper.Add("resInfoLowerCase", this.InfoPagesTabItem);
        }

        /// <summary>
        /// Signed in only when the stored state says so and the account has a first name; a missing
        /// name counts as signed out.
        /// </summary>
        protected bool IsSignedInUser()
        {
            bool result = UserManager.Instance.RegistrationInfo.GetSignedInState();
            if (result)
            {
                result = GetNameAndPhoto();
            }
            return result;
        }

        /// <summary>
        /// Get ther username and photo
        /// </summary>
        /// <returns>bool: photo and data</returns>
        private bool GetNameAndPhoto()
        {
            //update login status
            TalrerioAccount.Instance.Token = UserManager.Instance.RegistrationInfo.GetAccessToken();

            try
            {
                // Any exception while reading the user, such as a missing user object, is treated
                // as signed out instead of stopping startup.
                if (!String.IsNullOrEmpty(TalrerioAccount.Instance.User.FirstName))
                {
                    this.userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                    // Empty means "use the default photo"; GetUserPhotoPath and the refresh code
                    // map "" back to defaultUserPhoto.
                    this.userPhotoPath = "";
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Update User name when profile change. 
        /// </summary>
        protected virtual void RefreshUserName()
        {
            //update user name property
            if (isSignedIn)
            {
                userName = (TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName).ToUpper();
            }
            else
            {
                userName = Utility.GetLocalizedValue<string>("resLogin");
            }

            //update current tab
            this.selectedTab.Header = this.isSignedIn ? userName 
                                    : Utility.GetLocalizedValue<string>("resLogin");

            this.userPhotoPath = this.userPhotoPath == "" ? this.defaultUserPhoto : this.userPhotoPath;
            UpdateUserName?.Invoke(userName, userPhotoPath);
        }
    }
}
