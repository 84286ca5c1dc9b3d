/*
 * Builds the offline product's main view model. The constructor merges the product's XAML resource
 * dictionary into the application once per process. Initialize then creates the dashboard and
 * settings menu items and pages, registers each page in menuItemToPageDict under its menu item,
 * and creates the bottom bar. It selects the first main menu item and its page, then picks a
 * background image. The settings page subscribes the base update-available handler to a new update
 * manager.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SXFiConnect.SX.ViewModels;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Talrerio.SXFiConnect.SXFiOffline.ViewModels
{
    public class SXFiOfflineViewModel : SXViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected ProductMenuItemViewModel dashboardMenuItem;
        protected DashboardPageViewModel dashboardPage;
        /// <summary>
        /// Static and guarded by resourceLock, so every instance shares one flag and the dictionary
        /// is merged only once.
        /// </summary>
        private static bool resourceLoaded = false;
        private static object resourceLock = new object();

        public SXFiOfflineViewModel(Device device) : base(device, "", null)
        {
            ProductName = "";
            LoadResources();
        }

        // Entry point of UI
        protected override void Initialize(string firmwareUpdateId)
        {
            dashboardMenuItem = new ProductMenuItemViewModel("ImageDashboard", "resDashboardTitle");
            settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");

            if (null != device)
            {
                dashboardPage = new DashboardPageViewModel(device);
                // The page is registered even when unavailable, so the dictionary can hold a page
                // that has no menu entry.
                menuItemToPageDict[dashboardMenuItem] = dashboardPage;
                if (dashboardPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(dashboardMenuItem);
                }
            }
            // Settings go into BottomMenuItemViewModels, not MenuItemViewModels. If the dashboard
            // is unavailable, the main list stays empty and no current page is chosen below.
            InitSettingsPage(null);

            BottomBar = new SXFiOfflineBottomBarViewModel(device);

            // Set current menu item to first in the Menu Collection
            if (MenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = MenuItemViewModels[0];
                // This lookup succeeds because every item added to MenuItemViewModels above was
                // registered in menuItemToPageDict first.
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

            // Get background image from resource
            string backgroundImagePath = Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), Constants.BackgroundImageFolderAndName);
            string backgroundImageResource = Utility.GetResourceString("resSkinBackgroundImage", "");

            // A non-empty resSkinBackgroundImage replaces the default relative path; either way
            // the path is joined to the product folder.
            if (!string.IsNullOrEmpty(backgroundImageResource))
            {
                backgroundImagePath = Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), backgroundImageResource);
            }

            if (File.Exists(backgroundImagePath))
            {
                Background = new BitmapImage(new Uri(backgroundImagePath));
            }
            else
            {
                // If the file is missing, the background falls back to the URI held in the
                // ImageBackground resource.
                Background = new BitmapImage(new Uri(Utility.GetResourceString("ImageBackground", "")));
            }
        }

        // Settings page related initialization
        protected override void InitSettingsPage(string firmwareUpdateId)
        {
            Logger.Debug("Initialize Settings Page Start");

            BottomMenuItemViewModels.Add(settingMenuItem);
            softwareUpdateManager = new UpdateManager();
            SettingsPageViewModel spvm = new SettingsPageViewModel(device);
            spvm.Initialize(softwareUpdateManager, "SXFI_CONTROL", "SXFi Control");
            settingsPage = spvm;
            menuItemToPageDict[settingMenuItem] = settingsPage;

            // The base handler sets the settings item's state, and the call below also runs it
            // once with false.
            softwareUpdateManager.UpdateAvailableHandler += new UpdateManagerUpdateAvailableDelegate(base.UpdateAvailableHandler);
            // Initial setting menu color state
            base.UpdateAvailableHandler(false);

            Logger.Debug("Initialize Settings Page End");
        }

        // Load SXFi Control Product Resource
        protected override void LoadResources()
        {
            lock (resourceLock)
            {
                // The flag is checked inside the lock, so two concurrent constructors cannot both
                // merge the dictionary.
                if (!resourceLoaded)
                {
                    Logger.Debug("Resource is not loaded, trying to load");

                    var uri = new Uri("/Talrerio.SXFiConnect.SXFiOffline;component/Views/SXFiOfflineResources.xaml",
                                        UriKind.RelativeOrAbsolute);
                    // The dictionary is merged into application-wide resources, so later instances
                    // and views can resolve its keys.
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = uri });

                    resourceLoaded = true;

                    Logger.Debug("Resource has been loaded successfully");
                }
                else
                {
                    Logger.Debug("Resource has already been loaded, not loading again!");
                }
            }
        }
    }
}
