/*
 * Shows one tab at a time: a sign-in page, a sign-up page, or a page with the signed-in user's
 * info. It swaps that tab whenever a child page asks to navigate. At construction it blocks on a
 * check of the stored sign-in state and, when signed in, a cloud fetch of the account name; the
 * result picks the first tab. Navigation requests carry a page key, which also serves as the tab
 * key and the header resource key. The handler builds the target page on first use through a
 * key-to-tab map, replaces the visible tab, and pushes the header name and photo key through
 * UpdateUserName. A UI language change rebuilds the info tab, or re-sends the localized name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Login;

namespace Talrerio.SXFiConnect.SX.ViewModels.Login
{
    public class LoginPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Receives the header text and photo key each time they change, from navigation, language
        /// changes and RefreshUserName.
        /// </summary>
        public UpdateUserNameEventHandler UpdateUserName;

        private SignInPageViewModel SignInPage;
        private SignUpPageViewModel SignUpPage;
        private UserAndProductInfoPageViewModel InfoPages;

		private bool isSignedIn;
		/// <summary>
		/// Keyed by "resLogin", "resSignUpButton" and "resInfoLowerCase". A null value means that
		/// page has not been built yet.
		/// </summary>
		private Dictionary<string, TabItem> TabItemMapper;
        private TabItem SignInTabItem;
        private TabItem SignUpTabItem;
        private TabItem InfoPagesTabItem;
        private string userName;
        /// <summary>
        /// An empty string stands for "no photo" and is turned into defaultUserPhoto before
        /// anything is handed out.
        /// </summary>
        private string userPhotoPath = defaultUserPhoto;
        private const string defaultUserPhoto = "ImageLogin";

        public LoginPageViewModel(Device device) : base(device)
        {
            // InitialFirstPage must run first, so the map built next captures the one tab item it
            // created; the other entries start as null.
            InitialFirstPage();
            InitializeTabPageViewModelMapper();
        }

        public string GetUserName()
        {
            return userName;
        }

        public string GetUserPhotoPath()
        {
            // Only the empty string falls back to the default; a null path is returned as is.
            if (userPhotoPath != "")
            {
                return userPhotoPath;
            }else{
                return defaultUserPhoto;
            }
        }

		private void InitialFirstPage()
		{
            // The async check runs on a thread-pool thread and the constructor blocks until it
            // finishes. Its awaits therefore never need the blocked caller's context, and the
            // sign-in state is known before the first tab is chosen.
            isSignedIn = Task.Run(() => IsSignedInUser()).GetAwaiter().GetResult();
			if (!isSignedIn)
			{
				SignInPage = new SignInPageViewModel(device);
                SignInPage.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
				SignInTabItem = new TabItem("resLogin", SignInPage);
				Tabs.Add(SignInTabItem);
			}
			else
			{
				GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", device.DeviceName, 1);
				
                // userName was filled by GetNameAndPhoto during the sign-in check, so ToUpper
                // below has a value to work on.
                InfoPages = new UserAndProductInfoPageViewModel(device);
				InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                InfoPages.RefreshUserName += RefreshUserName;
				InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
                InfoPages.UpdatePage();
                InfoPagesTabItem.Header = userName.ToUpper();
                Tabs.Add(InfoPagesTabItem);
			}
            SelectedTab = Tabs[0];
            // Replaces the header with the upper-cased account name or the localized login text,
            // and notifies subscribers.
            RefreshUserName();
        }

        /// <summary>
        /// Builds the page for a key, hooks its navigation event (and, for the info page, its name
        /// refresh), wraps it in a tab and records it in the map. An unknown key leaves everything
        /// unchanged.
        /// </summary>
        private void InitialPage(string pageName)
        {
            switch(pageName)
            {
                case "resLogin":
                    SignInPage = new SignInPageViewModel(device);
                    SignInPage.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                    SignInTabItem = new TabItem("resLogin", SignInPage);
                    TabItemMapper[pageName] = SignInTabItem;
                    break;

                case "resSignUpButton":
                    SignUpPage = new SignUpPageViewModel(device);
                    SignUpPage.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                    SignUpTabItem = new TabItem("resSignUpButton", SignUpPage);
                    TabItemMapper[pageName] = SignUpTabItem;
                    break;

                case "resInfoLowerCase":
                    InfoPages = new UserAndProductInfoPageViewModel(device);
                    InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                    InfoPages.RefreshUserName += RefreshUserName;
                    InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
                    TabItemMapper[pageName] = InfoPagesTabItem;
                    break;
            }
        }

        /// <summary>
        /// userName is cleared first, so the header and photo update only on two transitions:
        /// sign-in or sign-up to info, and info to sign-in. Any other move, such as sign-in to
        /// sign-up, just swaps the tab. Example: the selected tab is "resLogin" and the target is
        /// "resInfoLowerCase". The name comes from SignInPage, isSignedIn becomes true, and the
        /// header shows the upper-cased name.
        /// </summary>
        private void OnLoginPageNavigatingEventHandler(string pageName)
		{
            userName = "";
            // pageName must be one of the three map keys; the dictionary indexer throws for any
            // other key.
            if (TabItemMapper[pageName] == null)
            {
                InitialPage(pageName);
            }
			if ((SelectedTab.Key == "resLogin" || SelectedTab.Key == "resSignUpButton") &&
			    (pageName == "resInfoLowerCase"))
			{
                userName = SelectedTab.Key == "resLogin" ? SignInPage.GetUserName() : SignUpPage.GetUserName();
                isSignedIn = true;

                InfoPages.UpdatePage();
                userName = userName.ToUpper();
			}
			else if((SelectedTab.Key == "resInfoLowerCase") &&
			        (pageName == "resLogin"))
			{
				isSignedIn = false;
                userName = Utility.GetLocalizedValue<string>("resLogin");
			}

			var tabItem = TabItemMapper[pageName];
            if(!string.IsNullOrEmpty(userName))
            {
                tabItem.Header = isSignedIn ? userName : Utility.GetLocalizedValue<string>("resLogin");
                // Both branches end with defaultUserPhoto: true gives it directly, and false gives
                // "" which the next line maps to it.
                userPhotoPath = isSignedIn ? defaultUserPhoto : "";
                userPhotoPath = userPhotoPath == "" ? defaultUserPhoto : userPhotoPath;
                UpdateUserName(userName, userPhotoPath);
            }

            // Assumes exactly one visible tab, which is replaced by the target.
            Tabs.RemoveAt(0);
            Tabs.Add(tabItem);
            SelectedTab = tabItem;
		}

        protected override void OnUILanguageChanged()
        {
            userPhotoPath = userPhotoPath == "" ? defaultUserPhoto : userPhotoPath;
            //In the case, signIn/signUp, the userName will be i18n consideration, get from localization string.
            if(!isSignedIn)
            {
                userName = Utility.GetLocalizedValue<string>("resLogin");
            }

            // When the info tab is showing, the page and its tab are rebuilt and the map entry is
            // replaced, so its texts load in the new language. RefreshUserName runs first to
            // supply the header text.
            if (SelectedTab.Key == "resInfoLowerCase")
            {
                RefreshUserName();
                Tabs.RemoveAt(0);
                InfoPages = new UserAndProductInfoPageViewModel(device);
                InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                InfoPages.RefreshUserName += RefreshUserName;
                InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
                TabItemMapper["resInfoLowerCase"] = InfoPagesTabItem;
                InfoPages.UpdatePage();
                InfoPagesTabItem.Header = userName.ToUpper();
                Tabs.Add(InfoPagesTabItem);
                SelectedTab = Tabs[0];
            }
            else
            {
                UpdateUserName(userName, userPhotoPath);
            }
        }

        /// <summary>
        /// Entries for pages that were not built during construction hold null until InitialPage
        /// fills them.
        /// </summary>
        private void InitializeTabPageViewModelMapper()
        {
            TabItemMapper = new Dictionary<string, TabItem>();
            TabItemMapper.Add("resLogin", SignInTabItem);
            TabItemMapper.Add("resSignUpButton", SignUpTabItem);
            TabItemMapper.Add("resInfoLowerCase", InfoPagesTabItem);
        }

        /// <summary>
        /// Returns true only when the stored state says signed in and the user fetch also succeeds.
        /// A failed fetch makes startup show the sign-in page.
        /// </summary>
        private async Task<bool> IsSignedInUser()
        {
            var signedIn = UserManager.Instance.RegistrationInfo.GetSignedInState();
            if (signedIn)
            {
                signedIn = await GetNameAndPhoto();
            }
            return signedIn;
        }

        /// <summary>
        /// The stored access token is set before the fetch. Any exception becomes false. On success
        /// the name is "First Last" and the photo path is "", meaning the default.
        /// </summary>
        private async Task<bool> GetNameAndPhoto()
        {
            TalrerioAccount.Instance.Token = UserManager.Instance.RegistrationInfo.GetAccessToken();
            try
            {
                var success = await TalrerioAccount.Instance.FetchUser();
                if (success)
                {
                    userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName; 
                    userPhotoPath = "";
                }
                return success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the header of the currently selected tab, whichever page it holds.
        /// </summary>
        private void RefreshUserName()
        {
            if (isSignedIn)
            {
                userName = TalrerioAccount.Instance.User.FirstName + " " + TalrerioAccount.Instance.User.LastName;
                userName = userName.ToUpper();
            }
            else
            {
                userName = Utility.GetLocalizedValue<string>("resLogin");

            }
            selectedTab.Header = userName;
            userPhotoPath = userPhotoPath == "" ? defaultUserPhoto : userPhotoPath;

            UpdateUserName?.Invoke(userName, userPhotoPath);
        }
    }
}
