using System.Windows;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Cloud;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Devices.Models;
using Talrerio.SXFiConnect.ViewModels.Login;

namespace Talrerio.SXFiConnect.SX.ViewModels.Login
{
	/// <summary>
	/// Container with two tabs: user info first, which is also the selected tab, then products. The
	/// user-info page's navigation and name-refresh events are forwarded to this container's own
	/// handlers.
	/// </summary>
	public class UserAndProductInfoPageViewModel : ProductPageContainerViewModel
	{
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;
        public RefreshUserNameEventHandler RefreshUserName;
        UserInfoPageViewModel UserInfoPage;
        TabItem UserInfoTabItem;

        ProductsPageViewModel ProductPage;
        TabItem ProductTabItem;

        public UserAndProductInfoPageViewModel (Device device) : base(device)
        {
            UserInfoPage = new UserInfoPageViewModel(device);
            UserInfoPage.LoginPageNavigatingEventHandler += new ProductPageNavigatingDelegate(Logout);
            UserInfoPage.RefreshUserName += new RefreshUserNameEventHandler(UpdateUserName);

            UserInfoTabItem = new TabItem("resInfoLowerCase", UserInfoPage);
            Tabs.Add(UserInfoTabItem);
            // The user-info tab is selected as soon as it is added, so it is the default tab
            // before the products tab exists.
            SelectedTab = Tabs[0];

            ProductPage = new ProductsPageViewModel(device);
            ProductTabItem = new TabItem("resProductsLowerCase", ProductPage);
            Tabs.Add(ProductTabItem);
        }

        public void UpdatePage()
        {
            UserInfoPage.UpdatePage();
            ProductPage.UpdatePage();
        }

        void Logout(string pageName)
        {
            LoginPageNavigatingEventHandler?.Invoke(pageName);
        }

        /// <summary>
        /// RefreshUserName must be subscribed before the user-info page raises it, or Invoke throws
        /// NullReferenceException.
        /// </summary>
        void UpdateUserName()
        {
            RefreshUserName.Invoke();
        }
    }
}
