/*
 * Holds the X3 account view models. The login page shows one first tab, sign-in or user info
 * depending on whether a user is signed in. It builds further tabs on demand under resource-key
 * names, and it keeps userName and userPhotoPath in step, pushing them out through UpdateUserName.
 * The info page pairs a user-info tab with a products tab and reports each tab read to analytics.
 * The remaining classes pass straight to shared bases with X3 defaults.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.GameVoice;
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;
using ZalnoBex.UI.Framework.ViewModels.Login;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows;
using Feature = ZalnoBex.UI.Framework.ViewModels.FeatureGroup.Feature;

namespace Talrerio.SBConnect2.X3.ViewModels.Login
{
	public class LoginPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.LoginPageViewModel
	{
		protected UserAndProductInfoPageViewModel InfoPages;

		protected SignInPageViewModel SignInPage;

		protected SignUpPageViewModel SignUpPage;

		public LoginPageViewModel(Device device)
			: base(device)
		{
			defaultUserPhoto = "ImageSBCLogin";
			userPhotoPath = defaultUserPhoto;
		}

		/// <summary>
		/// An empty path falls back to the default image key.
		/// </summary>
		public string GetUserPhotoPath()
		{
			if (!(userPhotoPath == ""))
			{
				return userPhotoPath;
			}
			return defaultUserPhoto;
		}

		protected override void InitialFirstPage()
		{
			// Signed-in state is read once here and then only changed by UpdateInfoPage.
			isSignedIn = IsSignedInUser();
			if (!isSignedIn)
			{
				SignInPage = new SignInPageViewModel(device);
				SignInPage.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
				SignInTabItem = new TabItem("resLoginTitle", SignInPage);
				base.Tabs.Add(SignInTabItem);
			}
			else
			{
				// Sends one login event, with value 1, each time the first page is built for a
				// signed-in user.
				GoogleAnalyticsTracker.Instance.SendEvent("User", "Login", device.DeviceName, 1L);
				InfoPages = new UserAndProductInfoPageViewModel(device);
				InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
				InfoPages.RefreshUserName += RefreshUserName;
				InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
				InfoPages.UpdatePage();
				InfoPagesTabItem.Header = userName;
				base.Tabs.Add(InfoPagesTabItem);
			}
			SelectedTab = base.Tabs[0];
			RefreshUserName();
		}

		/// <summary>
		/// Builds the tab for a key and stores it in TabItemMapper, replacing any earlier one. It
		/// does not add it to Tabs. Unknown keys do nothing.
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
			userPhotoPath = ((userPhotoPath == "") ? defaultUserPhoto : userPhotoPath);
			if (!isSignedIn)
			{
				userName = Utility.GetLocalizedValue<string>("resLogin");
			}
			if (SelectedTab != null)
			{
				// The info tab is rebuilt so its pages load in the new language. RemoveAt(0) takes
				// out the first tab, which here is the info tab.
				if (SelectedTab.Key == "resInfoLowerCase")
				{
					RefreshUserName();
					base.Tabs.RemoveAt(0);
					InfoPages = new UserAndProductInfoPageViewModel(device);
					InfoPages.LoginPageNavigatingEventHandler += OnLoginPageNavigatingEventHandler;
					InfoPages.RefreshUserName += RefreshUserName;
					InfoPagesTabItem = new TabItem("resInfoLowerCase", InfoPages);
					TabItemMapper["resInfoLowerCase"] = InfoPagesTabItem;
					InfoPages.UpdatePage();
					InfoPagesTabItem.Header = userName;
					base.Tabs.Add(InfoPagesTabItem);
					SelectedTab = base.Tabs[0];
				}
				else
				{
					UpdateUserName(userName, userPhotoPath);
				}
			}
		}

		protected override void RefreshUserName()
		{
			if (isSignedIn)
			{
				// For example, first name Ann and last name Lee give "Ann Lee".
				userName = Platform.Cloud.TalrerioAccount.Instance.User.FirstName + " " + Platform.Cloud.TalrerioAccount.Instance.User.LastName;
			}
			else
			{
				userName = Utility.GetLocalizedValue<string>("resLogin");
			}
			// Not signed in: the header shows the localized login title, while userName holds the
			// localized "login" text.
			selectedTab.Header = (isSignedIn ? userName : Utility.GetLocalizedValue<string>("resLoginTitle"));
			userPhotoPath = ((userPhotoPath == "") ? defaultUserPhoto : userPhotoPath);
			UpdateUserName?.Invoke(userName, userPhotoPath);
		}

		protected override void UpdateInfoPage()
		{
			// The sign-in key takes the name from SignInPage; any other key takes it from
			// SignUpPage.
			userName = ((SelectedTab.Key == "resLoginTitle") ? SignInPage.GetUserName() : SignUpPage.GetUserName());
			isSignedIn = true;
			InfoPages.UpdatePage();
		}

		protected override void InitializeTabPageViewModelMapper()
		{
			// All four keys are added up front. Values may still be null until InitialPage fills
			// them in.
			TabItemMapper = new Dictionary<string, TabItem>();
			TabItemMapper.Add("resSigInOptUpperCase", SignInOptionTabItem);
			TabItemMapper.Add("resLoginTitle", SignInTabItem);
			TabItemMapper.Add("resSignUpButton", SignUpTabItem);
			TabItemMapper.Add("resInfoLowerCase", InfoPagesTabItem);
		}
	}

	public class ProductRegisterDialogViewModel : BaseProductRegisterDialogViewModel
	{
		public ProductRegisterDialogViewModel(Platform.Cloud.IProduct product, List<Platform.Cloud.IProduct> productList)
			: base(product, productList)
		{
		}
	}

	public class ProductsPageViewModel : BaseProductsPageViewModel
	{
		public ProductsPageViewModel(Device device)
			: base(device)
		{
		}
	}

	public class SignInPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.SignInPageViewModel
	{
		public SignInPageViewModel(Device device)
			: base(device)
		{
			FacebookAppID = "YOUR_FACEBOOK_APP_ID";
		}
	}

	public class SignUpPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.SignUpPageViewModel
	{
		/// <summary>
		/// After sign-up, navigation goes to the sign-in page key.
		/// </summary>
		public override string SignInPageName => "resLoginTitle";

		public override string EmptyCountryInfo => Utility.GetLocalizedValue<string>("resEmptyUserCountry");

		public SignUpPageViewModel(Device device)
			: base(device)
		{
		}

		/// <summary>
		/// The chosen button is ignored; the box only informs.
		/// </summary>
		protected override void OpenEUGDPR()
		{
			Utility.ShowSpecialMessageBox(Utility.GetLocalizedValue<string>("resEUGDPRMsg1"), Utility.GetLocalizedValue<string>("resEUGDPRMsg2"), "Sound Blaster Command", MessageBoxButton.OKCancel);
		}

		protected override void LearnMore()
		{
			Utility.ShowSpecialMessageBox(Utility.GetLocalizedValue<string>("resLearnMoreMsg1"), "", "Sound Blaster Command", MessageBoxButton.OKCancel);
		}
	}

	public class UserAndProductInfoPageViewModel : ZalnoBex.UI.Framework.ViewModels.Login.UserAndProductInfoPageViewModel
	{
		/// <summary>
		/// Each read while a tab is set sends a screen view named "device\English tab key".
		/// </summary>
		public override TabItem SelectedTab
		{
			get
			{
				if (selectedTab != null)
				{
					GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + "\\" + Utility.GetEnglishString(selectedTab.Key, ""));
				}
				return selectedTab;
			}
			set
			{
				if (selectedTab != value)
				{
					selectedTab = value;
					// The products page is refreshed only when its tab becomes selected, before
					// listeners are notified.
					if (selectedTab == ProductTabItem)
					{
						ProductPage.UpdatePage();
					}
					RaisePropertyChanged(() => SelectedTab);
				}
			}
		}

		public UserAndProductInfoPageViewModel(Device device)
			: base(device)
		{
		}

		protected override void InitPages()
		{
			UserInfoPage = new UserInfoPageViewModel(device);
			UserInfoPage.LoginPageNavigatingEventHandler += base.Logout;
			UserInfoPage.RefreshUserName += base.UpdateUserName;
			UserInfoTabItem = new TabItem("resInfoLowerCase", UserInfoPage);
			base.Tabs.Add(UserInfoTabItem);
			// The user-info tab is selected before the products tab exists, so the product refresh
			// in the setter does not run at startup.
			SelectedTab = base.Tabs[0];
			ProductPage = new ProductsPageViewModel(device);
			ProductTabItem = new TabItem("resProductsLowerCase", ProductPage);
			base.Tabs.Add(ProductTabItem);
		}

		public override void UpdatePage()
		{
			// Refreshes only the user-info page. The product page waits for its tab to be
			// selected.
			UserInfoPage.UpdatePage();
		}
	}

	public class UserInfoPageViewModel : BaseUserInfoPageViewModel
	{
		public UserInfoPageViewModel(Device device)
			: base(device)
		{
			defaultPhotoPath = "ImageSBCLogin";
		}
	}
}
