/*
 * Builds a two-tab login area for one device: a user-info tab and a products tab. InitPages
 * creates both pages and tabs and wires the user page's logout and name-refresh events to this
 * class. Selecting the products tab refreshes its page, and each read of SelectedTab reports a
 * page view to analytics.
 */
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Login;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using System;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    /// <summary>
    /// Login page view model included an User view model 
    /// </summary>
    public class UserAndProductInfoPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.UserAndProductInfoPageViewModel
    {
        /// <summary>
        /// Current tab item
        /// </summary>
        public override TabItem SelectedTab 
        { 
            get 
            {
                // Every read with a tab set sends a view, not just a change; the name is the
                // device name, a backslash, then the tab key's English string.
                if (selectedTab != null)
                    GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + @"\" + Utility.GetEnglishString(selectedTab.Key, String.Empty));
                return selectedTab; 
            }
            set
            {
                // Reassigning the tab that is already selected skips the product refresh and the
                // change notification.
                if (selectedTab != value)
                {
                    selectedTab = value;
                    // The products page reloads each time its tab becomes the selected one.
                    if (selectedTab == ProductTabItem)
                        ProductPage.UpdatePage();

                    RaisePropertyChanged(() => SelectedTab);
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UserAndProductInfoPageViewModel(Device device) : base(device)
        {
        }

        /// <summary>
        /// Create two pages
        /// </summary>
        protected override void InitPages()
        {
            UserInfoPage = new UserInfoPageViewModel(device);
            // Logout and user-name refreshes raised by the user page are handled here.
            UserInfoPage.LoginPageNavigatingEventHandler += Logout;
            UserInfoPage.RefreshUserName += UpdateUserName;

            UserInfoTabItem = new TabItem("resInfoLowerCase", UserInfoPage);

            Tabs.Add(UserInfoTabItem);
            // Selection happens before ProductTabItem is assigned in this method.
            SelectedTab = Tabs[0];

            ProductPage = new ProductsPageViewModel(device);
            ProductTabItem = new TabItem("resProductsLowerCase", ProductPage);
            
            Tabs.Add(ProductTabItem);
        }

        /// <summary>
        /// Update login page
        /// </summary>
        public override void UpdatePage()
        {
            // Only the user-info page is refreshed here; the products page refreshes when its tab
            // is selected.
            UserInfoPage.UpdatePage();
        }
    }
}
