/*
 * Builds the product window for one device: it creates menu items, pages and the bottom bar, maps
 * each menu item to its page in menuItemToPageDict, and selects the first top menu item. The
 * constructor merges a shared XAML resource dictionary at most once across all instances, then
 * runs Initialize, which adds the available SXFi, EQ and lighting pages to the top menu, queues
 * the setup check, and puts login and then settings in the bottom menu. Afterwards, endpoint add
 * and remove events re-check the setup item on the UI dispatcher, and RefreshLoginItem can rebuild
 * the login item in place. Software and firmware update managers drive a dot on the settings item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.ViewModels.Calibration;

using Talrerio.SXFiConnect.SX.ViewModels.Equalizer;
using Talrerio.SXFiConnect.SX.ViewModels.Setup;
using Talrerio.SXFiConnect.SX.ViewModels.Settings;
using Talrerio.SXFiConnect.SX.ViewModels.Sound;
using Talrerio.SXFiConnect.SX.ViewModels.Login;
using System.IO;
using ZalnoBex.UI.Framework.ViewModels.Mixer;
using Talrerio.SXFiConnect.SX.ViewModels.Lighting;
using ZalnoBex.UI.Framework.Localization;
using GalaSoft.MvvmLight.Messaging;

namespace Talrerio.SXFiConnect.SX.ViewModels
{
    public class SXViewModel : ProductViewModel
    {
        protected List<string> menuItemList = new List<string>() { "resDashboardTitle", "resSound", "resSetup", "resSettings", "resLogin"};
        /// <summary>
        /// Captured at construction, so it is the dispatcher of the thread that created this view
        /// model; setup menu changes are queued on it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        protected SuperXFiPageViewModel sxfiPage;

        /// <summary>
        /// These page fields stay null when there is no device; setupPage and loginPage are
        /// replaced or cleared later as the menus change.
        /// </summary>
        protected ProductPageViewModel eqPage;

        protected ProductPageViewModel lightingPage;

        protected ProductPageViewModel settingsPage;

        protected ProductPageViewModel setupPage;

        protected ProductPageViewModel loginPage;

        /// <summary>
        /// Created in Initialize and used as keys of menuItemToPageDict; loginMenuItem is swapped
        /// for a new instance by RefreshLoginItem.
        /// </summary>
        protected ProductMenuItemViewModel sxfiMenuItem;

        protected ProductMenuItemViewModel eqMenuItem;

        protected ProductMenuItemViewModel lightingMenuItem;

        protected ProductMenuItemViewModel settingMenuItem;

        protected ProductMenuItemViewModel setupMenuItem;

        protected ProductMenuItemViewModel loginMenuItem;

        /// <summary>
        /// Both are created in InitSettingsPage, and both feed UpdateAvailableHandler.
        /// </summary>
        protected UpdateManager softwareUpdateManager;
        protected UpdateManager firmwareUpdateManager;
        /// <summary>
        /// productLongName is stored before Initialize because InitSettingsPage passes it to the
        /// settings device page.
        /// </summary>
        public SXViewModel(Device device, String productLongName, string firmwareInstallerId) :base(device, null)
        {
            ProductName = device.DeviceName;
            this.productLongName = productLongName;
            LoadResources();
            Initialize(firmwareInstallerId);
        }

        /// <summary>
        /// The lock and static flag make the merge happen only once across all SXViewModel
        /// instances, so opening several devices does not add duplicate copies of the dictionary to
        /// Application.Current.Resources.
        /// </summary>
        protected virtual void LoadResources()
        {
            lock (resourceLock)
            {
                if (!resourceLoaded)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    Uri resourceUri = new Uri("/Talrerio.SXFiConnect.SX;component/Views/SXResources.xaml", UriKind.RelativeOrAbsolute);
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = resourceUri });
                    resourceLoaded = true;
                    Logger.Debug("Resource has been loaded successfully");
                }
                else
                {
                    Logger.Debug("Resource has already been loaded, not loading again!");
                }
            }
        }


        /// <summary>
        /// The order matters: the first available page among SXFi, EQ and lighting becomes current,
        /// so for a device whose SXFi page is unavailable but EQ is available, the EQ item is at
        /// index 0 and is selected. Setup is only queued here, so it joins the menu after this
        /// method returns.
        /// </summary>
        protected virtual void Initialize(String firmwareInstallerId) 
        {
            sxfiMenuItem = new ProductMenuItemViewModel("ImageSXFiIcon", "resSuperXFiTitle");
            eqMenuItem = new ProductMenuItemViewModel("ImageEqualizer", "resEQUpperCase");
            lightingMenuItem = new ProductMenuItemViewModel("ImageLighting", "resLighting");
            setupMenuItem = new ProductMenuItemViewModel("ImageSetup", "resSetup");
            settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");
            loginMenuItem = new ProductMenuItemViewModel("ImageLogin", "resLogin");

            // Without a device, only the setup, login and settings pages are built and no bottom
            // bar is set.
            if (this.device != null)
            {
                sxfiPage = new SuperXFiPageViewModel(this.device);
                eqPage = new EqPageViewModel(this.device);
                lightingPage = new LightingColorPageViewModel(this.device);

                var bar = new SXBottomBarViewModel(this.device);
                // The bar gets the same SXFi page instance as the menu, and the assignment also
                // marks SXFi available on the bar.
                bar.SXFiPageViewModel = sxfiPage;
                this.BottomBar = bar;

                // Pages are mapped even when their item is not in the menu, so
                // OnDashboardPageNavigatingEventHandler, which searches the dictionary keys, can
                // still reach them.
                menuItemToPageDict[sxfiMenuItem] = sxfiPage;
                menuItemToPageDict[eqMenuItem] = eqPage;
                menuItemToPageDict[lightingMenuItem] = lightingPage;

                if (sxfiPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(sxfiMenuItem);
                }

                if (eqPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(eqMenuItem);
                }

                if (lightingPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(lightingMenuItem);
                }
            }          
            UpdateSetupPage();

            // Bottom menu: login, then settings.
            UpdateLoginPage();
            InitSettingsPage(firmwareInstallerId);

            // Only the top menu counts here; setup is added later by the dispatcher, so if SXFi,
            // EQ and lighting are all unavailable, no item is current yet.
            if (MenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = MenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

            // The default background is a fixed name in the product folder; a non-empty
            // resSkinBackgroundImage resource replaces the file name within that same folder.
            String resBackgroundImage = Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), Constants.BackgroundImageFolderAndName);

            string resUserDefineBackground = Utility.GetResourceString("resSkinBackgroundImage", "");
            if (!string.IsNullOrEmpty(resUserDefineBackground))
            {
                resBackgroundImage = Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), resUserDefineBackground);
            }

            // If the chosen file does not exist, the URI from the ImageBackground resource is used
            // instead.
            if (File.Exists(resBackgroundImage))
            {
                Background = new BitmapImage(new Uri(resBackgroundImage));
            }
            else
            {
                Background = new BitmapImage(new Uri(Utility.GetResourceString("ImageBackground", "")));
            }

            // Any ShowConfirmDialogArgs sent through the default messenger opens an OK/Cancel box,
            // with this instance registered as the recipient.
            Messenger.Default.Register<ShowConfirmDialogArgs>(this,
                (m) =>
                {
                    ShowMessageBox(m);
                });

            device.DeviceEventHandler += OnDeviceEvent;
        }

        #region Settings Page
        /// <summary>
        /// Settings is added after login, so it sits below login in the bottom menu. The software
        /// manager goes to the outer settings page and the firmware manager to its device sub-page,
        /// and the direct UpdateAvailableHandler call sets the dot from the managers' state right
        /// away.
        /// </summary>
        protected virtual void InitSettingsPage(String firmwareInstallerId)
        {
            Logger.Debug("Initialize Settings Page Start");
            BottomMenuItemViewModels.Add(settingMenuItem);

            softwareUpdateManager = new UpdateManager();
            firmwareUpdateManager = new UpdateManager();

            SettingsPageViewModel settingsPageViewModel = new SettingsPageViewModel(this.device);
            settingsPageViewModel.Initialize(this.softwareUpdateManager, "SXFI_CONTROL", "SXFi Control");

            SettingsDevicePageViewModel settingsDevicePageViewModel = new SettingsDevicePageViewModel(this.device, firmwareInstallerId, this.productLongName);
            settingsDevicePageViewModel.Initialize(firmwareUpdateManager);
            settingsPageViewModel.AddPage("resDeviceTitle", settingsDevicePageViewModel);
            settingsPage = settingsPageViewModel;

            menuItemToPageDict[settingMenuItem] = settingsPage;

            softwareUpdateManager.UpdateAvailableHandler += UpdateAvailableHandler;
            firmwareUpdateManager.UpdateAvailableHandler += UpdateAvailableHandler;
            UpdateAvailableHandler(false);

            Logger.Debug("Initialize Settings Page End");
        }

        /// <summary>
        /// The dot is computed from both managers rather than from the event's value, so a false
        /// from one manager cannot clear a dot the other one set.
        /// </summary>
        protected void UpdateAvailableHandler(bool updateAvailable)
        {
            settingMenuItem.ShowDot = softwareUpdateManager.WasUpdateAvailable() || firmwareUpdateManager?.WasUpdateAvailable() == true;
        }
        #endregion

        #region User logic
        /// <summary>
        /// Replaces the login item and page with new instances in the same bottom-menu slot, and
        /// does nothing if login is not in that menu. If login was the current item, the match is
        /// made by Key; it is deselected first and the new item is selected afterwards, so the
        /// selection follows the replacement.
        /// </summary>
        public override void RefreshLoginItem()
        {
            if(!BottomMenuItemViewModels.Contains(loginMenuItem))
            {
                return;
            }

            bool needUpdateCurrMenuItem = false;
            // Nothing to restore when no menu item is currently selected.
            if (CurrentMenuItemViewModel != null && CurrentMenuItemViewModel.Key == loginMenuItem.Key)
            {
                CurrentMenuItemViewModel = null;
                needUpdateCurrMenuItem = true;
            }

            // The index is read before removal so the new item goes back in the same slot; for
            // example, index 0 keeps login above settings.
            int index = BottomMenuItemViewModels.IndexOf(loginMenuItem);
            loginPage = null;
            menuItemToPageDict.Remove(loginMenuItem);
            BottomMenuItemViewModels.Remove(loginMenuItem);
            loginMenuItem = null;

            loginMenuItem = new ProductMenuItemViewModel("ImageLogin", "resLogin");
            BottomMenuItemViewModels.Insert(index, loginMenuItem);

            loginPage = new LoginPageViewModel(this.device);
            ((LoginPageViewModel)loginPage).UpdateUserName += UpdateUserName;
            menuItemToPageDict[loginMenuItem] = loginPage;
            if (needUpdateCurrMenuItem)
            {
                CurrentMenuItemViewModel = loginMenuItem;
            }
        }

        /// <summary>
        /// Writes through the loginMenuItem field, so the name and photo land on whichever login
        /// item is in the menu when the callback fires.
        /// </summary>
        private void UpdateUserName(String sUserName, string photoPath)
        {
            loginMenuItem.Header = sUserName;
            loginMenuItem.IconPath = photoPath;
        }
        #endregion

        /// <summary>
        /// Features are read on the calling thread, and the menu change is queued to the UI
        /// dispatcher at DataBind priority. The setup item is shown when the device has a speaker
        /// config feature or a render calibration feature; a new SetupPageViewModel is built only
        /// when the item is added, and it is dropped when neither feature remains.
        /// </summary>
        protected virtual void UpdateSetupPage()
        {
            AggregatedSpeakerConfigFeature speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            AggregatedFeature calibFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.eRender);

            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (speakerConfigFeature != null || calibFeature != null)
                {                        
                    // The Contains check keeps repeated endpoint events from adding the item twice
                    // or rebuilding its page.
                    if (!MenuItemViewModels.Contains(setupMenuItem))
                    {
                        MenuItemViewModels.Add(setupMenuItem);
                        setupPage = new SetupPageViewModel(device);
                        menuItemToPageDict[setupMenuItem] = setupPage;
                    }
                }
                else if (MenuItemViewModels.Contains(setupMenuItem))
                {
                    setupPage = null;
                    menuItemToPageDict.Remove(setupMenuItem);
                    MenuItemViewModels.Remove(setupMenuItem);
                }
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Only endpoint add and remove events matter here; other event types are ignored.
        /// </summary>
        protected virtual void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            if (DeviceEventType.DeviceEndpointAdded == deviceEvent.EventType ||
                DeviceEventType.DeviceEndpointRemoved == deviceEvent.EventType)
            {
                UpdateSetupPage();
            }
        }

        /// <summary>
        /// Looks for an item whose TitleKey equals groupName among all mapped items, selects it and
        /// its page, and for tabbed pages selects the tab whose Key equals pageName. With an
        /// unknown group nothing changes; with an unknown tab the page opens on its current tab.
        /// </summary>
        protected virtual void OnDashboardPageNavigatingEventHandler(String groupName, String pageName)
        {
            ProductMenuItemViewModel find = menuItemToPageDict.Keys.FirstOrDefault(p => p.TitleKey == groupName);

            if (find != null)
            {
                this.CurrentMenuItemViewModel = find;
                this.CurrentPage = menuItemToPageDict[this.CurrentMenuItemViewModel];

                if (CurrentPage is ProductPageContainerViewModel)
                {
                    var tabViewModel = (ProductPageContainerViewModel)CurrentPage;
                    TabItem findTab = tabViewModel.Tabs.FirstOrDefault(t => (t.Key == pageName));
                    if (findTab != null)
                    {
                        tabViewModel.SelectedTab = findTab;
                    }
                }
            }
        }

        /// <summary>
        /// The user's OK or Cancel choice is passed back to the sender through args.Execute.
        /// </summary>
        protected virtual void ShowMessageBox(ShowConfirmDialogArgs args)
        {
            MessageBoxResult result = Utility.ShowMessageBox(args.Message, null, MessageBoxButton.OKCancel);
            args.Execute(result);
        }

        /// <summary>
        /// Adds the login item made in Initialize to the bottom menu, with its page.
        /// </summary>
        protected virtual void UpdateLoginPage()
        {
            BottomMenuItemViewModels.Add(loginMenuItem);
            loginPage = new LoginPageViewModel(this.device);
            ((LoginPageViewModel)loginPage).UpdateUserName += UpdateUserName;
            menuItemToPageDict[loginMenuItem] = loginPage;
        }

        #region logger
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region resources
        /// <summary>
        /// Static, so every instance shares it; it is read and written only under resourceLock.
        /// </summary>
        private static bool resourceLoaded = false;
        private static Object resourceLock = new Object();
        #endregion
    }
}
