/*
 * Builds the reduced product view used when a device needs an update. It has a dashboard entry
 * backed by DashboardPageViewModel and a bottom settings entry backed by a settings page with its
 * own update manager. The constructor first merges the update view's resource dictionary into the
 * application, once per process. Initialize then registers both pages in menuItemToPageDict,
 * selects the first top menu item and picks a background image. The settings entry shows a dot
 * whenever the update manager reports that an update was available.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ZalnoBex.UI.Framework.ViewModels.Update
{
    public class UpdateProductViewModel : ProductViewModel
    {
        protected ProductMenuItemViewModel dashboardMenuItem;
        protected ProductMenuItemViewModel settingsMenuItem;

        protected DashboardPageViewModel dashboardPage;

        private UpdateManager softwareUpdateManager;
        private ProductPageViewModel settingsPage;

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static flag under a static lock, so the dictionary is merged only once across all
        /// instances, even if they are built on different threads.
        /// </summary>
        private static bool resourceLoaded = false;

        private static object resourceLock = new object();

        public UpdateProductViewModel(Device device, IUpdater updater, Version requiredAppVersion, Version requiredFirmwareVersion) : base(device)
        {
            LoadResources();
            Initialize(updater, requiredAppVersion, requiredFirmwareVersion);
        }

        protected virtual void Initialize(IUpdater updater, Version requiredAppVersion, Version requiredFirmwareVersion)
        {
            dashboardMenuItem = new ProductMenuItemViewModel("ImageDashboard", "resDashboardTitle");
            settingsMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");

            if (device != null)
            {
                // Create and initialize the dashboard view model
                dashboardPage = new DashboardPageViewModel(device, updater, requiredAppVersion, requiredFirmwareVersion);
                // The page is mapped even when it is hidden, but the menu item appears only when
                // IsPageAvailable is true.
                menuItemToPageDict[dashboardMenuItem] = dashboardPage;
                if (dashboardPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(dashboardMenuItem);
                }
            }

            InitSettingsPage(null);

            // If the dashboard was not added, no menu item is selected; the settings entry is in
            // the bottom menu, so it doesn't count here.
            if (MenuItemViewModels.Count > 0)
            {
                this.CurrentMenuItemViewModel = MenuItemViewModels[0];
                this.CurrentPage = menuItemToPageDict[this.CurrentMenuItemViewModel];
            }

            // Background order: a skin image named by resSkinBackgroundImage replaces the default
            // path under the product folder. If that file is missing, the ImageBackground resource
            // URI is used, and if that is empty too, Background stays null.
            string outputtedResolvedFilePath = Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), Constants.BackgroundImageFolderAndName);
            string skinImage = Utility.GetResourceString("resSkinBackgroundImage");
            if (!String.IsNullOrEmpty(skinImage))
            {
                outputtedResolvedFilePath = Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), skinImage);
            }
            if (File.Exists(outputtedResolvedFilePath))
            {
                Background = new BitmapImage(new Uri(outputtedResolvedFilePath));
            }
            else
            {
                string imageStr = Utility.GetResourceString("ImageBackground");
                if (!String.IsNullOrEmpty(imageStr))
                {
                    Background = new BitmapImage(new Uri(imageStr));
                }
            }
        }

        protected virtual void InitSettingsPage(string firmwareUpdateId)
        {
            Logger.Debug("Initialize Settings Page Start");
            // Settings goes in the bottom menu, separate from the top items that Initialize
            // selects from.
            this.BottomMenuItemViewModels.Add(settingsMenuItem);

            // Instantiate software updater
            softwareUpdateManager = new UpdateManager();
            var settingsPageViewModel = new SettingsPageViewModel(device);
            settingsPageViewModel.Initialize(softwareUpdateManager, "SXFI_CONTROL", "SXFi Control");
            settingsPage = settingsPageViewModel;

            menuItemToPageDict[settingsMenuItem] = settingsPage;
            // Calling the handler once right after subscribing sets the dot immediately instead of
            // waiting for the first event.
            softwareUpdateManager.UpdateAvailableHandler += UpdateAvailableHandler;
            UpdateAvailableHandler(false);
            Logger.Debug("Initialize Settings Page End");
        }

        protected virtual void LoadResources()
        {
            lock (resourceLock)
            {
                if (!resourceLoaded)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    // Pack URI into this framework assembly, merged application-wide so that
                    // update views can resolve its styles.
                    var themeDict = new ResourceDictionary { Source = new Uri("/ZalnoBex.UI.Framework;component/Views/AppUpdate/UpdateViewResources.xaml", UriKind.RelativeOrAbsolute) };
                    Application.Current.Resources.MergedDictionaries.Add(themeDict);
                    resourceLoaded = true;
                    Logger.Debug("Resource has been loaded successfully");
                }
                else
                {
                    Logger.Debug("Resource has already been loaded, not loading again!");
                }
            }
        }

        protected void UpdateAvailableHandler(bool updateAvailable)
        {
            // The dot comes from WasUpdateAvailable and not from the argument, so the first call
            // with false can still show an earlier result.
            settingsMenuItem.ShowDot = softwareUpdateManager.WasUpdateAvailable();
        }
    }
}
