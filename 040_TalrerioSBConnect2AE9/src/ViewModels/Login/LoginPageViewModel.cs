/*
 * Builds the login area as tabs keyed by resource names: a sign-in tab when no user is signed in,
 * otherwise a user-and-product info tab. InitialFirstPage picks that first tab, InitialPage
 * creates sign-in, sign-up or info pages on request and records them in TabItemMapper, and every
 * child page reports navigation to OnLoginPageNavigatingEventHandler. The inherited isSignedIn,
 * userName, userPhotoPath and selectedTab are shared by all methods; RefreshUserName derives the
 * name and tab header from them and passes name and photo to UpdateUserName.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Login;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;
using System.Windows;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    public class LoginPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.LoginPageViewModel
    {
        #region Var
        protected UserAndProductInfoPageViewModel InfoPages;
        protected SignInPageViewModel SignInPage;
        protected SignUpPageViewModel SignUpPage;
        #endregion
        public LoginPageViewModel(Device device)
            : base(device)
        {
            // The photo path starts at the default, so every later fallback for an emptied path
            // returns this same value.
            defaultUserPhoto = "ImageSBCLogin";
            userPhotoPath = defaultUserPhoto;
        }

        #region function
        public string GetUserPhotoPath()
        {
            return userPhotoPath == "" ? defaultUserPhoto : userPhotoPath;
        }

        protected override void InitialFirstPage()
        {
            isSignedIn = IsSignedInUser();
            if (!isSignedIn)//Sign In page.
            {
                SignInPage = new SignInPageViewModel(device);
                SignInPage.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                SignInTabItem = new TabItem("resLoginTitle", SignInPage);
                Tabs.Add(SignInTabItem);
            }
            else//Information page
            {
                GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", device.DeviceName, 1);
                InfoPages = new UserAndProductInfoPageViewModel(device);
                InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                InfoPages.RefreshUserName += RefreshUserName;
                InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
                // UpdatePage runs before the header is set, and the header takes the current
                // userName, which RefreshUserName below recomputes.
                InfoPages.UpdatePage();
                InfoPagesTabItem.Header = userName;
                Tabs.Add(InfoPagesTabItem);
            }
            SelectedTab = Tabs[0];

            // Must follow the SelectedTab assignment, because RefreshUserName writes to the header
            // of selectedTab.
            RefreshUserName();
        }

        /// <summary>
        /// Creates a fresh page view model for the key, subscribes it to navigation and replaces
        /// its TabItemMapper entry; nothing is added to Tabs and unknown keys do nothing. Unlike
        /// InitialFirstPage, the info case does not call UpdatePage.
        /// </summary>
        protected override void InitialPage(string pageName)
        {
            switch (pageName)
            {
                case "resLoginTitle":
                    SignInPage = new SignInPageViewModel(device);
                    SignInPage.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                    SignInTabItem = new TabItem("resLoginTitle", SignInPage);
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

        protected override void OnUILanguageChanged()
        {
            userPhotoPath = userPhotoPath == "" ? defaultUserPhoto : userPhotoPath;
            if (!isSignedIn)
            {
                userName = Utility.GetLocalizedValue<string>("resLogin");
            }

            // With the info tab selected, that tab is rebuilt with a new view model; with any
            // other tab, only the name and photo are pushed through UpdateUserName.
            if (SelectedTab != null)
            {
                if (SelectedTab.Key == "resInfoLowerCase")
                {
                    // Runs before the old tab is removed, so userName is current when the rebuilt
                    // tab's header is set.
                    RefreshUserName();

                    // Removes index 0, the slot InitialFirstPage fills, then adds the rebuilt tab
                    // and selects Tabs[0] again.
                    Tabs.RemoveAt(0);
                    InfoPages = new UserAndProductInfoPageViewModel(device);
                    InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
                    InfoPages.RefreshUserName += RefreshUserName;
                    InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
                    TabItemMapper["resInfoLowerCase"] = InfoPagesTabItem;
                    InfoPages.UpdatePage();
                    InfoPagesTabItem.Header = userName;
                    Tabs.Add(InfoPagesTabItem);
                    SelectedTab = Tabs[0];
                }
                else
                {
                    UpdateUserName(userName, userPhotoPath);
                }
            }

        }

        /// <summary>
        /// Signed in, the name is first and last name joined by a space, e.g. "A" and "B" give "A
        /// B". Signed out, the name is the localized resLogin text while the header uses
        /// resLoginTitle.
        /// </summary>
        protected override void RefreshUserName()
        {
            if (isSignedIn)
            {
                userName = TalrerioAccount.Instance.User.FirstName
                   + " " + TalrerioAccount.Instance.User.LastName;
            }
            else
            {
                userName = Utility.GetLocalizedValue<string>("resLogin");
            }
            selectedTab.Header = isSignedIn ? userName : Utility.GetLocalizedValue<string>("resLoginTitle");
            userPhotoPath = userPhotoPath == "" ? defaultUserPhoto : userPhotoPath;
            UpdateUserName?.Invoke(userName, userPhotoPath);
        }

        /// <summary>
        /// Takes the name from the sign-in page when that tab is selected and from the sign-up page
        /// for any other tab, then marks the user signed in; the chosen page and InfoPages must
        /// already exist.
        /// </summary>
        protected override void UpdateInfoPage()
        {
            userName = SelectedTab.Key == "resLoginTitle" ? SignInPage.GetUserName() : SignUpPage.GetUserName();
            isSignedIn = true;
            InfoPages.UpdatePage();
        }

        /// <summary>
        /// Starts a fresh dictionary with four keys mapped to the current tab item fields, which
        /// may still be null; InitialPage later overwrites entries through the indexer.
        /// </summary>
        protected override void InitializeTabPageViewModelMapper()
        {
            TabItemMapper = new Dictionary<string, TabItem>();
            TabItemMapper.Add("resSigInOptUpperCase", SignInOptionTabItem);
            TabItemMapper.Add("resLoginTitle", SignInTabItem);
            TabItemMapper.Add("resSignUpButton", SignUpTabItem);
            TabItemMapper.Add("resInfoLowerCase", InfoPagesTabItem);
        }
        #endregion
    }
}
