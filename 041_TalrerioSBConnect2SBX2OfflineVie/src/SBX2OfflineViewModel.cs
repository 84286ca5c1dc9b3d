/*
 * Builds the offline product view for one device. The constructor clears the product name and
 * merges a XAML resource dictionary into the application once per process. Initialize then creates
 * the menu items, maps the my-devices item to its page, sets up the login and settings pages and
 * selects the first listed menu item.
 */
using System.Reflection;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System.Windows;
using Talrerio.SBConnect2.AE9.ViewModels;
using System;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices;
using ZalnoBex.UI.Framework.Views;

namespace Talrerio.SBConnect2.SBX2Offline.ViewModels
{
    public class SBX2OfflineViewModel : AE9ViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected MyDevicesPageViewModel myDevicesPage;

        protected ProductMenuItemViewModel myDevicesMenuItem;

        /// <summary>
        /// Static, so the dictionary is merged once for all instances, not once per view model.
        /// </summary>
        private static bool resourceLoaded = false;
        private static object resourceLock = new object();

        public override bool IsSBXTitleShow
        {
            get { return false; }
        }

        private static void LoadResources()
        {
            // Holding the lock across the check and the set stops two constructors on different
            // threads from both merging the dictionary.
            lock (resourceLock)
            {
                if (resourceLoaded == false)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    Uri resourceLocator = new Uri("/Talrerio.SBConnect2.SBX2Offline;component/Views/SBX2OfflineResources.xaml", UriKind.RelativeOrAbsolute);
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = resourceLocator });
                    // Set only after Add returns, so if loading throws, a later constructor tries
                    // again.
                    resourceLoaded = true;
                    Logger.Debug("Resource has been loaded successfully");
                }
                else
                {
                    Logger.Debug("Resource has already been loaded, not loading again!");
                }
            }
        }

        public SBX2OfflineViewModel(Device device) : base(device)
        {
            ProductName = "";
            LoadResources();
        }

        protected override void Initialize()
        {
            myDevicesMenuItem = new ProductMenuItemViewModel("ImageMyDevices", "resMyDevices");
            settingMenuItem = new ProductMenuItemViewModel("ImageSBCSettings", "resSettings");
            loginMenuItem = new ProductMenuItemViewModel("ImageSBCLogin", "resLogin");

            // With a null device, no my-devices page or bottom bar is created, and only the login
            // and settings setup runs.
            if (device != null)
            {
                myDevicesPage = new MyDevicesPageViewModel(device);
                menuItemToPageDict[myDevicesMenuItem] = myDevicesPage;
                // The mapping is stored even when the page is unavailable, but the item appears in
                // the menu only when IsPageAvailable is true.
                if (myDevicesPage.IsPageAvailable)
                {
                    SBXMenuItemViewModels.Add(myDevicesMenuItem);
                }
                BottomBar = new SBX2OfflineBottomBarViewModel(device);
            }


            UpdateLoginPage();
            CreateSettingsPage();

            // If no menu item was added, the current item and page are left as they were.
            if (SBXMenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = SBXMenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

        }

        /// <summary>
        /// The empty body runs no base mutual-exclusion setup, because the base method is not
        /// called.
        /// </summary>
        protected override void InitMutualExclusiveVM()
        {
        }
    }
    public class SBX2OfflineBottomBarViewModel : BottomBarViewModel
    {
        public SBX2OfflineBottomBarViewModel(Device device) : base(device)
        {
        }

        protected override void Init()
        {
        }
    }
}
