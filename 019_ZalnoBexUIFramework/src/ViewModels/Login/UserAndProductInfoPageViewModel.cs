/*
 * Hosts a user-info tab and a products tab for a device and refreshes both pages together. It
 * passes the user page's logout navigation and name-refresh requests on to this view model's own
 * subscribers.
 */
using ZalnoBex.UI.Framework.Localization;
using Talrerio.Platform.Devices.Models;

namespace ZalnoBex.UI.Framework.ViewModels.Login
{
	public class UserAndProductInfoPageViewModel : ProductPageContainerViewModel
	{
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;
        public RefreshUserNameEventHandler RefreshUserName;
        protected UserInfoPageViewModel UserInfoPage;
        protected TabItem UserInfoTabItem;

        protected ProductsPageViewModel ProductPage;
        protected TabItem ProductTabItem;

        public UserAndProductInfoPageViewModel (Device device) : base(device)
        {
            // InitPages is virtual and runs from this constructor. An override therefore executes
            // before the derived constructor body and cannot rely on fields that body sets.
            InitPages();
        }

        /// <summary>
        /// Builds the two tabs; product variants build their own page types here.
        /// </summary>
        protected virtual void InitPages()
        {
            UserInfoPage = new UserInfoPageViewModel(device);
            UserInfoPage.LoginPageNavigatingEventHandler += new ProductPageNavigatingDelegate(Logout);
            UserInfoPage.RefreshUserName += new RefreshUserNameEventHandler(UpdateUserName);

            UserInfoTabItem = new TabItem("resInfoLowerCase", UserInfoPage);
            Tabs.Add(UserInfoTabItem);
            // Tabs[0] is selected before the products tab is added, so when Tabs starts empty the
            // user-info tab opens first.
            SelectedTab = Tabs[0];

            ProductPage = new ProductsPageViewModel(device);
            ProductTabItem = new TabItem("resProductsLowerCase", ProductPage);
            Tabs.Add(ProductTabItem);
        }

        public virtual void UpdatePage()
        {
            UserInfoPage.UpdatePage();
            ProductPage.UpdatePage();
        }

        protected void Logout(string pageName)
        {
            // Does nothing when there are no subscribers.
            LoginPageNavigatingEventHandler?.Invoke(pageName);
        }

        protected void UpdateUserName()
        {
            RefreshUserName.Invoke();
        }
    }
}
