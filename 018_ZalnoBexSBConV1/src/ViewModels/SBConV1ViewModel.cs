/*
 * Builds and maintains the navigation menu and pages for a set of gaming peripherals, keyed by
 * device name, and ties them to HID controls, macros managers and firmware update checks. The
 * constructor loads a shared resource dictionary once per process, then calls InitDeviceControls,
 * which fills the feature flags, product name and HID objects, and then Initialize, which turns
 * those flags into pages and menu items. Pages later report availability through events; the
 * handlers marshal onto the construction thread and insert or remove menu items in the order given
 * by menuItemList. Device plug and unplug events release or reacquire the HID controls, and
 * ReloadControlsAndPages tears down and rebuilds everything in the same order the constructor
 * uses. A separate static set of flags tracks whether any device has macros on and updates the
 * taskbar icon when that combined state changes.
 */
using Talrerio.Platform.HIDMgr;
using ZalnoBex.SBConV1.ViewModels.AvengerDashboard;
using ZalnoBex.SBConV1.ViewModels.Dashboard;
using ZalnoBex.SBConV1.ViewModels.KratosDashboard;
using ZalnoBex.SBConV1.ViewModels.Lighting;
using ZalnoBex.SBConV1.ViewModels.Sound;
using ZalnoBex.SBConV1.ViewModels.SubPage;
using ZalnoBex.SBConV1.ViewModels.Voice;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.ViewModels.Login;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.SBConV1.Library;
using Utility = ZalnoBex.MB.Utilities.Utility;
using Constants = ZalnoBex.MB.Utilities.Constants;

namespace ZalnoBex.SBConV1.ViewModels
{
    /// <summary>
    /// Owns the main and bottom menu lists inherited from ProductViewModel and the
    /// menuItemToPageDict map from menu item to page; every page created here is registered in that
    /// map so later handlers can reshow an item that was hidden.
    /// </summary>
    public class SBConV1ViewModel : ProductViewModel
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so the resource dictionary is merged into the application only once however many
        /// device view models are created; resourceLock guards it across threads.
        /// </summary>
        static bool resourceLoaded = false;
        static object resourceLock = new object();
        /// <summary>
        /// Returns the combined macro flag, which is true when at least one of the four per-device
        /// flags is on.
        /// </summary>
        public static bool GetMaroState()
        {
            return _bOverallMacroOn;
        }

        /// <summary>
        /// Stores the macro state for one device name, then recomputes the combined flag. Only
        /// "Appo", "AppoGer", "AppoNor" and "Cody" are tracked; any other name changes no flag but
        /// the combined value is still recomputed from the stored ones.
        /// </summary>
        public static void UpdateMaroState(String strDeviceName, bool bOn)
        {
            switch (strDeviceName)
            {
                case "Appo":
                    _bKeyboardMacroOn = bOn;
                    break;

                case "AppoGer":
                    _bKeyboardGerMacroOn = bOn;
                    break;

                case "AppoNor":
                    _bKeyboardNorMacroOn = bOn;
                    break;

                case "Cody":
                    _bMouseMacroOn = bOn;
                    break;

                default:
                    break;
            }

            // The combined state is the OR of all four, so with the keyboard on and the mouse off
            // it stays true until both are off.
            bool bNextOverallMacroOn = _bKeyboardMacroOn || _bKeyboardGerMacroOn ||
                                       _bKeyboardNorMacroOn || _bMouseMacroOn;

            // The icon is only updated on a change of the combined state, so repeated calls with
            // the same result do not touch the taskbar.
            if (_bOverallMacroOn != bNextOverallMacroOn)
            {
                _bOverallMacroOn = bNextOverallMacroOn;

                // Update icon on taskbar
                MalcolmUtil.UpdateAppIcon(_bOverallMacroOn);
            }
        }

        static bool _bMouseMacroOn = false;
        static bool _bKeyboardMacroOn = false;
        static bool _bKeyboardGerMacroOn = false;
        static bool _bKeyboardNorMacroOn = false;
        static bool _bOverallMacroOn = false;

        /// <summary>
        /// Merges the product resource dictionary into Application.Current.Resources the first time
        /// any instance asks for it; later calls only log.
        /// </summary>
        private static void LoadResources()
        {
            // Check and set happen under the same lock so two instances created on different
            // threads cannot both add the dictionary.
            lock (resourceLock)
            {
                if (!resourceLoaded)
                {
                    Logger.Debug("Resource is not loaded, trying to load");

                    Uri uriResource
                        = new Uri("/ZalnoBex.SBConV1;component/Views/SBConV1Resources.xaml",
                        UriKind.RelativeOrAbsolute);
                    // Adding the same dictionary twice would duplicate its entries in
                    // MergedDictionaries, which the static flag prevents.
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = uriResource });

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
        /// The order of this list defines the menu order. When an item becomes available again, the
        /// page event handlers insert it after the shown items that come before it here.
        /// </summary>
        protected List<string> menuItemList = new List<string> { "resDashboardTitle", "resSound", "resVoice", "resLighting", "resStrPerformance", "resStrMacros", "resSetup", "resSettings", "resLogin" };
        /// <summary>
        /// True only for the audio devices Kratos2 and Avenger; it gates the dashboard, sound and
        /// voice pages in Initialize and is reset to false when the device is removed.
        /// </summary>
        private bool bAudio = false;

        // Define common menu item view models
        protected ProductPageViewModel dashboardPage = null;
        /// <summary>
        /// Page fields stay null for features the device lacks; CleanupAllPages sets them all back
        /// to null.
        /// </summary>
        protected ProductPageViewModel soundPage = null;
        protected ProductPageViewModel voicePage = null;
        protected ProductPageViewModel lightingPage = null;
        protected ProductPageViewModel performancePage = null;
        protected ProductPageViewModel macrosPage = null;
        protected ProductPageViewModel settingsPage = null;
        protected ProductPageViewModel setupPage = null;
        protected ProductPageViewModel loginPage = null;

        // Define Common menu items
        protected ProductMenuItemViewModel dashboardMenuItem = null;
        /// <summary>
        /// Menu item fields are the keys of menuItemToPageDict; handlers compare against these
        /// exact instances, so they are replaced only together with their map entry.
        /// </summary>
        protected ProductMenuItemViewModel soundMenuItem = null;
        protected ProductMenuItemViewModel voiceMenuItem = null;
        protected ProductMenuItemViewModel lightingMenuItem = null;
        protected ProductMenuItemViewModel performanceMenuItem = null;
        protected ProductMenuItemViewModel macrosMenuItem = null;
        protected ProductMenuItemViewModel settingMenuItem = null;
        protected ProductMenuItemViewModel setupMenuItem = null;
        protected ProductMenuItemViewModel loginMenuItem = null;

        /// <summary>
        /// Captured on the thread that constructs the view model; the page event handlers run their
        /// menu changes through it so the bound collections are changed on that thread.
        /// </summary>
        protected readonly System.Windows.Threading.Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        // DataBind dispatcher priority was set for binding value synchronously

        FEATURE_PAGE_LIST featurePageList = null;
        /// <summary>
        /// Acquired in InitDeviceControls only while it is null and released in
        /// ReleaseDeviceControls; Initialize and the lighting, performance, macros and settings
        /// pages receive it.
        /// </summary>
        HIDControl hidCtrl = null;
        /// <summary>
        /// Only obtained when hidCtrl exists and the device is not Kratos2.
        /// </summary>
        MacrosMgr macrosMgr = null;

        /// <summary>
        /// The order matters: InitDeviceControls creates featurePageList and sets bAudio and
        /// hidCtrl, all of which Initialize reads, so calling Initialize first would dereference a
        /// null featurePageList.
        /// </summary>
        public SBConV1ViewModel(Device device)
            : base(device)
        {
            Util.SetShowDebugText(false);

            // Each instance hooks the application Exit event so its controls and pages are
            // released when the process ends.
            Application.Current.Exit += (sender, args) => OnAppShuttingDown(sender, args);

            LoadResources();

            // Init device controls
            InitDeviceControls();
            Initialize();

        }

        ~SBConV1ViewModel()
        {

        }

        //  Handle Exit event of all SBC as the current process is covrt process
        private void OnAppShuttingDown(object sender, EventArgs args)
        {
            // On exit, pages and device controls are released first, then the HID layer of the
            // shared DeviceManager is shut down.
            Util.PrintDebug("SBConv1 OnAppShuttingDown");
            Cleanup();
            DeviceManager deviceManager = DeviceManager.Instance;
            if (null != deviceManager)
            {
                deviceManager.UninitializeHIDDevice();
            }
        }

        /// <summary>
        /// Runs the base cleanup, then releases this instance's HID and macros controls, then
        /// cleans up and drops every page and menu item.
        /// </summary>
        public override void Cleanup()
        {
            // Cleanup all pages and Core
            base.Cleanup(); // release data model and devices

            Util.PrintDebug("SBConv1 Cleanup");

            ReleaseDeviceControls();


            CleanupAllPages();
        }

        /// <summary>
        /// Cleans up each menu item in both lists and empties them, then clears every page and menu
        /// item field; menuItemToPageDict is not cleared here, which ReloadControlsAndPages does
        /// itself.
        /// </summary>
        void CleanupAllPages()
        {
            // Cleanup all menus' pages
            if (MenuItemViewModels != null)
            {
                // Walking from the last index down keeps the remaining indexes valid after each
                // RemoveAt; with three items it handles index 2, then 1, then 0.
                for (int index = MenuItemViewModels.Count() - 1; index >= 0; index--)
                {
                    MenuItemViewModels[index].Cleanup();
                    MenuItemViewModels[index] = null;
                    MenuItemViewModels.RemoveAt(index);
                }
            }

            if (BottomMenuItemViewModels != null)
            {
                for (int index = BottomMenuItemViewModels.Count() - 1; index >= 0; index--)
                {
                    BottomMenuItemViewModels[index].Cleanup();
                    BottomMenuItemViewModels[index] = null;
                    BottomMenuItemViewModels.RemoveAt(index);
                }
            }

            // Set all views to null
            dashboardPage = null;
            soundPage = null;
            voicePage = null;
            lightingPage = null;
            performancePage = null;
            macrosPage = null;
            settingsPage = null;
            setupPage = null;
            loginPage = null;


            // Set all menu items to null
            dashboardMenuItem = null;
            soundMenuItem = null;
            voiceMenuItem = null;
            lightingMenuItem = null;
            performanceMenuItem = null;
            macrosMenuItem = null;
            settingMenuItem = null;
            setupMenuItem = null;
            loginMenuItem = null;
        }

        /// <summary>
        /// Only logs the event type; a WINDOW_CLOSE event gets an extra log line and no further
        /// action.
        /// </summary>
        public override void DeviceViewModelEventOccurred(ProductViewModelEvent viewModelEvent)
        {
            // Handle device view model level events
            Util.PrintDebug("Device view model event type" + viewModelEvent.EventType.ToString());
            if (viewModelEvent.EventType == ProductViewModelEventType.WINDOW_CLOSE)
            {
                Util.PrintDebug("ProductViewModelEventType.WINDOW_CLOSE");
            }
        }

        /// <summary>
        /// Turns featurePageList and bAudio into pages, menu items and map entries, selects the
        /// first main item, sets the background and subscribes to dialog and device events. Main
        /// items are appended in menuItemList order: dashboard, sound, voice, lighting,
        /// performance, macros.
        /// </summary>
        protected virtual void Initialize()
        {
            if (null != hidCtrl)
            {
                // The HID control can switch on lighting and macros even when the device-name
                // switch in InitDeviceControls left them off; it never switches them off.
                if (hidCtrl.IsFeatureAvailable(1, 32768))
                {
                    featurePageList.PageLighting = true;
                }

                if (hidCtrl.HasMacrosFeature())
                {
                    featurePageList.PageMacros = true;
                }
            }

            // bAudio is only set for Kratos2 and Avenger, so one of the two branches below creates
            // dashboardPage and soundPage before they are used.
            if (bAudio)
            {
                // Create different pages for different devices: Kratos 2 & AVENGER

                if (device.DeviceName == "Kratos2")
                {
                    // Only the Avenger dashboard below subscribes to
                    // ProductPageViewModelEventHandler, so for Kratos2 the dashboard item is never
                    // removed by OnDashboardViewModelEvent.
                    dashboardPage = new ViewModels.KratosDashboard.Kratos2DashboardPageViewModel(device);
                    (dashboardPage as DashboardPageViewModel).ProductPageNavigatingEventHandler += OnDashboardPageNavigatingEventHandler;
                    soundPage = new ViewModels.Sound.SBConV1DefaultSoundPageViewModel(device);
                }
                else if (device.DeviceName == "Avenger")
                {
                    dashboardPage = new ViewModels.AvengerDashboard.AvengerDashboardPageViewModel(device);
                    (dashboardPage as DashboardPageViewModel).ProductPageNavigatingEventHandler += OnDashboardPageNavigatingEventHandler;
                    dashboardPage.ProductPageViewModelEventHandler += OnDashboardViewModelEvent;
                    soundPage = new ViewModels.Sound.SoundPageViewModel(device);
                }
                voicePage = new ViewModels.Voice.VoicePageViewModel(device);

                soundPage.ProductPageViewModelEventHandler += OnSoundPageViewModelEvent;
                voicePage.ProductPageViewModelEventHandler += OnVoicePageViewModelEvent;

                dashboardMenuItem = new ProductMenuItemViewModel("ImageDashboard", "resDashboardTitle");
                soundMenuItem = new ProductMenuItemViewModel("ImageSound", "resSound");
                voiceMenuItem = new ProductMenuItemViewModel("ImageVoice", "resVoice");

                // All three pages are mapped even if not shown, so their availability handlers can
                // later insert the item and navigation by title can find it.
                menuItemToPageDict[dashboardMenuItem] = dashboardPage;
                menuItemToPageDict[soundMenuItem] = soundPage;
                menuItemToPageDict[voiceMenuItem] = voicePage;

                // An item is shown only if its page reports availability now; a hidden one comes
                // back through its page's AVAILABLE event.
                if (dashboardPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(dashboardMenuItem);
                }

                if (soundPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(soundMenuItem);
                }

                if (voicePage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(voiceMenuItem);
                }
            }

            // Unlike the audio pages, the lighting item is added without an IsPageAvailable check.
            if (featurePageList.PageLighting)
            {
                lightingPage = new ViewModels.Lighting.LightingPageViewModel(device, hidCtrl, this);
                lightingPage.ProductPageViewModelEventHandler += OnLightingPageNavigatingEvent;
                lightingMenuItem = new ProductMenuItemViewModel("ImageLighting", "resLighting");
                menuItemToPageDict[lightingMenuItem] = lightingPage;

                MenuItemViewModels.Add(lightingMenuItem);

                // The dashboard gets a reference to the lighting page so it can use lighting from
                // its own view; the cast matches the dashboard type created for the same device
                // name above.
                if (bAudio)
                {
                    if (device.DeviceName == "Kratos2")
                    {
                        (dashboardPage as ViewModels.KratosDashboard.Kratos2DashboardPageViewModel).SetLightingPageViewModel(lightingPage as LightingPageViewModel);
                    }
                    else if (device.DeviceName == "Avenger")
                    {
                        (dashboardPage as ViewModels.AvengerDashboard.AvengerDashboardPageViewModel).SetLightingPageViewModel(lightingPage as LightingPageViewModel);
                    }
                }
            }

            if (featurePageList.PagePerformance)
            {
                performancePage = new ViewModels.SubPage.PerformancePageViewModel(device, hidCtrl, this);
                performancePage.ProductPageViewModelEventHandler += OnPerformancePageNavigatingEvent;
                performanceMenuItem = new ProductMenuItemViewModel("ImagePerformance", "resStrPerformance");
                menuItemToPageDict[performanceMenuItem] = performancePage;

                MenuItemViewModels.Add(performanceMenuItem);
            }

            if (featurePageList.PageMacros)
            {
                macrosPage = new MacrosPageViewModel(device, hidCtrl, this);
                macrosPage.ProductPageViewModelEventHandler += OnMacrosPageNavigatingEvent;
                macrosMenuItem = new ProductMenuItemViewModel("ImageMacros", "resStrMacros");
                menuItemToPageDict[macrosMenuItem] = macrosPage;

                MenuItemViewModels.Add(macrosMenuItem);
            }

            // InitDeviceControls sets PageGeneral to true, so after it this block runs and the
            // settings and login items are created.
            if (featurePageList.PageGeneral || featurePageList.PageDevice || featurePageList.PageAccess)
            {
                settingsPage = new ViewModels.SubPage.SettingsPageViewModel(device, hidCtrl, featurePageList, this);
                // When a firmware update is pending, the settings item is created with a "1" badge
                // and a notification bubble image.
                if (null != hidCtrl && hidCtrl.NeedFWUpdate())
                {
                    settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings", "1", "ImageNotificationBubble");
                }
                else
                {
                    settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");
                }
                loginMenuItem = new ProductMenuItemViewModel("ImageLogin", "resLogin");

                // The login item is added to the bottom list before the settings item, so login
                // comes first in that list.
                UpdateLoginPage();

                menuItemToPageDict[settingMenuItem] = settingsPage;

                BottomMenuItemViewModels.Add(settingMenuItem);
            }

            // Selects the first main item and shows its page; with no main items, no page is
            // selected here.
            if (MenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = MenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

            // Set product background...
            string bgImagePath = Utility.GetAppDomainPath(Constants.BackgroundImagePathPrefix + @"\SBConV1\" + Constants.BackgroundImageFolderAndName);
            if (System.IO.File.Exists(bgImagePath))
            {
                Background = new BitmapImage(new Uri(bgImagePath));
            }
            else
            {
                Background = new BitmapImage(new Uri(Utility.GetResourceString("ImageBackground")));
            }

            // Register confirm dialog...
            Messenger.Default.Unregister<ShowConfirmDialogArgs>(this);
            Messenger.Default.Register<ShowConfirmDialogArgs>(this, new Action<ShowConfirmDialogArgs>((ShowConfirmDialogArgs m) =>
            {
                ShowMessageBox(m);
            }));
            device.DeviceEventHandler += OnDeviceEvent;
        }

        /// <summary>
        /// Adds the login item to the bottom menu and creates its page; a stored user name replaces
        /// the item title in upper case and the stored photo becomes its icon, while an empty name
        /// keeps the default title.
        /// </summary>
        private void UpdateLoginPage()
        {
            BottomMenuItemViewModels.Add(loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            (loginPage as LoginPageViewModel).UpdateUserName += UpdateUserName;
            string userName = (loginPage as LoginPageViewModel).GetUserName();
            string userPhotoPath = (loginPage as LoginPageViewModel).GetUserPhotoPath();
            if (!string.IsNullOrEmpty(userName))
            {
                loginMenuItem.Header = userName.ToUpper();
                loginMenuItem.IconPath = userPhotoPath;
            }
            menuItemToPageDict[loginMenuItem] = loginPage;
        }

        /// <summary>
        /// Called by the login page when the user changes; the name is used as given, without the
        /// upper-casing UpdateLoginPage and RefreshLoginItem apply.
        /// </summary>
        private void UpdateUserName(string sUserName, string photoPath)
        {
            loginMenuItem.Header = sUserName;
            loginMenuItem.IconPath = photoPath;
        }

        /// <summary>
        /// Replaces the login item and page with new instances at the same bottom-menu position and
        /// reselects it if it was selected. Does nothing when the login item is not in the bottom
        /// list.
        /// </summary>
        public override void RefreshLoginItem()
        {
            if (!BottomMenuItemViewModels.Contains(loginMenuItem))
            {
                return;
            }

            bool needUpdateCurrentItem = false;
            if (CurrentMenuItemViewModel != null && CurrentMenuItemViewModel.Key == loginMenuItem.Key)
            {
                // Avoid trigger CurrentPage change event
                CurrentMenuItemViewModel = null;
                needUpdateCurrentItem = true;
            }
            // The old index is kept so the new item goes back to the same place; with the bottom
            // list [login, settings] it is reinserted at 0.
            int index = BottomMenuItemViewModels.IndexOf(loginMenuItem);
            loginPage = null;
            menuItemToPageDict.Remove(loginMenuItem);
            BottomMenuItemViewModels.Remove(loginMenuItem);
            loginMenuItem = null;

            loginMenuItem = new ProductMenuItemViewModel("ImageLogin", "resLogin");
            BottomMenuItemViewModels.Insert(index, loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            (loginPage as LoginPageViewModel).UpdateUserName += UpdateUserName;
            string userName = (loginPage as LoginPageViewModel).GetUserName();
            string userPhotoPath = (loginPage as LoginPageViewModel).GetUserPhotoPath();
            // Unlike UpdateLoginPage, an empty user name here resets the title explicitly to the
            // localized login string.
            if (!string.IsNullOrEmpty(userName))
            {
                loginMenuItem.Header = userName.ToUpper();
                loginMenuItem.IconPath = userPhotoPath;
            }
            else
            {
                loginMenuItem.Header = Utility.GetResourceString("resLogin");
            }
            menuItemToPageDict[loginMenuItem] = loginPage;

            // re-bind CurrentMenuItemViewModel's CurrentPage changed event out of lock,
            if (needUpdateCurrentItem)
            {
                CurrentMenuItemViewModel = loginMenuItem;
            }
        }

        /// <summary>
        /// On removal the HID and macros controls are released and the audio flag is cleared; on
        /// readiness they are reacquired and, for audio devices, a fresh voice page is built. Other
        /// event types are ignored.
        /// </summary>
        private void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            if (DeviceEventType.USABILITY_CHANGED_REMOVED == deviceEvent.EventType)
            {
                // Device is unplugged while the app is running
                ReleaseDeviceControls();
                bAudio = false;
            }
            else if (DeviceEventType.USABILITY_CHANGED_READY == deviceEvent.EventType)
            {
                // InitDeviceControls recreates featurePageList and sets bAudio again for Kratos2
                // and Avenger, so the test below sees the device state after reconnection.
                InitDeviceControls();
                if (bAudio)
                {
                    // The old voice page is unsubscribed before it is dropped so its later events
                    // no longer change the menu.
                    if (null != voicePage)
                    {
                        (voicePage as VoicePageViewModel).ProductPageViewModelEventHandler -= OnVoicePageViewModelEvent;
                        voicePage = null;
                    }

                    voicePage = new ViewModels.Voice.VoicePageViewModel(device);

                    voicePage.ProductPageViewModelEventHandler += OnVoicePageViewModelEvent;
                    // Add voiceMenuItem according to ProductViewModelEvent
                    menuItemToPageDict[voiceMenuItem] = voicePage;
                }
            }
        }

        // Page navigation 
        protected void OnDashboardPageNavigatingEventHandler(string groupName, string pageName)
        {
            // Searching the map keys rather than the shown list also finds items that are
            // currently hidden.
            var menu = menuItemToPageDict.Keys.FirstOrDefault(p => p.TitleKey == groupName);
            if (null != menu)
            {
                CurrentMenuItemViewModel = menu;
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                if (CurrentPage is ProductPageContainerViewModel)
                {
                    ProductPageContainerViewModel productPageContainer = CurrentPage as ProductPageContainerViewModel;
                    TabItem tab = productPageContainer.Tabs.FirstOrDefault(t => t.Key == pageName);
                    if (null != tab)
                    {
                        productPageContainer.SelectedTab = tab;
                    }
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the captured dispatcher at DataBind priority. Any event other than
        /// AVAILABLE removes the dashboard item; this handler has no path that adds it back.
        /// </summary>
        protected void OnDashboardViewModelEvent(Object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (null == MenuItemViewModels)
                {
                    return;
                }
                if (viewModelEvent.EventType != ProductPageViewModelEventType.AVAILABLE
                    && MenuItemViewModels.Contains(dashboardMenuItem))
                {
                    MenuItemViewModels.Remove(dashboardMenuItem);
                }
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Shows or hides the sound item from the page's availability, then fixes the selection.
        /// The same pattern is used by the voice, lighting, performance and macros handlers.
        /// </summary>
        protected void OnSoundPageViewModelEvent(Object sender, ProductPageViewModelEvent viewModelEvent)
        {
            // Invoke blocks the calling thread until the change is done on the captured dispatcher
            // thread, so the bound list is only changed there.
            mainThreadDispatcher.Invoke(() =>
            {
                // MenuItemViewModels is null-checked because the event may arrive after the lists
                // are gone.
                if (null == MenuItemViewModels)
                {
                    return;
                }
                if (viewModelEvent.EventType == ProductPageViewModelEventType.AVAILABLE)
                {
                    if (!MenuItemViewModels.Contains(soundMenuItem))
                    {
                        // The item goes back in menuItemList order, e.g. "resSound" sits right
                        // after the dashboard, or first without it.
                        MenuItemViewModels.Insert(GetMenuInsertIndex(soundMenuItem.TitleKey), soundMenuItem);
                    }
                }
                else
                {
                    if (MenuItemViewModels.Contains(soundMenuItem))
                    {
                        MenuItemViewModels.Remove(soundMenuItem);
                    }
                }

                // A bottom item (settings, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    return;
                }
                // If the selected item was just removed, the first remaining item is selected; if
                // none remain, the selection is left as is.
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else//Force to refresh the content of current menu item viewmodel
                {
                    // Clearing both values first makes the next assignments register as changes.
                    // This branch then selects the first item, not the one that was current: with
                    // [Dashboard, Sound, Lighting] and Lighting selected, Dashboard becomes
                    // selected.
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;
                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Shows or hides the voice item from the page's availability and then fixes the selection
        /// in the same way as the sound handler.
        /// </summary>
        protected void OnVoicePageViewModelEvent(Object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (null == MenuItemViewModels)
                {
                    return;
                }
                if (viewModelEvent.EventType == ProductPageViewModelEventType.AVAILABLE)
                {
                    if (!MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        // Without a sound item, voice goes first. Otherwise it goes after the
                        // items shown that come before it in menuItemList.
                        if (!MenuItemViewModels.Contains(soundMenuItem))
                        {
                            // Index 0 puts voice ahead of every shown item: with [Dashboard,
                            // Lighting] shown and no sound item, the result is [Voice, Dashboard,
                            // Lighting].
                            MenuItemViewModels.Insert(0, voiceMenuItem);
                        }
                        else
                        {
                            MenuItemViewModels.Insert(GetMenuInsertIndex(voiceMenuItem.TitleKey), voiceMenuItem);
                        }
                    }
                }
                else
                {
                    if (MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        MenuItemViewModels.Remove(voiceMenuItem);
                    }
                }

                // A bottom item (settings, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    return;
                }
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else//Force to refresh the content of current menu item viewmodel
                {
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;
                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Shows or hides the lighting item from the page's availability, placing it by
        /// menuItemList order, then fixes the selection like the sound handler.
        /// </summary>
        private void OnLightingPageNavigatingEvent(Object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (null == MenuItemViewModels)
                {
                    return;
                }
                if (viewModelEvent.EventType == ProductPageViewModelEventType.AVAILABLE)
                {
                    if (!MenuItemViewModels.Contains(lightingMenuItem))
                    {
                        MenuItemViewModels.Insert(GetMenuInsertIndex(lightingMenuItem.TitleKey), lightingMenuItem);
                    }
                }
                else
                {
                    if (MenuItemViewModels.Contains(lightingMenuItem))
                    {
                        MenuItemViewModels.Remove(lightingMenuItem);
                    }
                }

                // A bottom item (settings, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    return;
                }
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else//Force to refresh the content of current menu item viewmodel
                {
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;
                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Shows or hides the performance item from the page's availability, placing it by
        /// menuItemList order, then fixes the selection like the sound handler.
        /// </summary>
        private void OnPerformancePageNavigatingEvent(Object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (null == MenuItemViewModels)
                {
                    return;
                }
                if (viewModelEvent.EventType == ProductPageViewModelEventType.AVAILABLE)
                {
                    if (!MenuItemViewModels.Contains(performanceMenuItem))
                    {
                        MenuItemViewModels.Insert(GetMenuInsertIndex(performanceMenuItem.TitleKey), performanceMenuItem);
                    }
                }
                else
                {
                    if (MenuItemViewModels.Contains(performanceMenuItem))
                    {
                        MenuItemViewModels.Remove(performanceMenuItem);
                    }
                }

                // A bottom item (settings, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    return;
                }
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else//Force to refresh the content of current menu item viewmodel
                {
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;
                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Shows or hides the macros item from the page's availability, placing it by menuItemList
        /// order, then fixes the selection like the sound handler.
        /// </summary>
        private void OnMacrosPageNavigatingEvent(Object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (null == MenuItemViewModels)
                {
                    return;
                }
                if (viewModelEvent.EventType == ProductPageViewModelEventType.AVAILABLE)
                {
                    if (!MenuItemViewModels.Contains(macrosMenuItem))
                    {
                        MenuItemViewModels.Insert(GetMenuInsertIndex(macrosMenuItem.TitleKey), macrosMenuItem);
                    }
                }
                else
                {
                    if (MenuItemViewModels.Contains(macrosMenuItem))
                    {
                        MenuItemViewModels.Remove(macrosMenuItem);
                    }
                }

                // A bottom item (settings, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    return;
                }
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else//Force to refresh the content of current menu item viewmodel
                {
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;
                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Returns how many shown main items come before titleKey in menuItemList, which is the
        /// index that keeps the list in that order. With [resDashboardTitle, resLighting,
        /// resStrMacros] shown, resSound (order 1) counts one earlier item and goes to index 1. A
        /// key missing from menuItemList has order -1, counts nothing and goes to index 0.
        /// </summary>
        private int GetMenuInsertIndex(string titleKey)
        {
            int order = menuItemList.IndexOf(titleKey);
            return MenuItemViewModels.Count(m => menuItemList.IndexOf(m.TitleKey) < order);
        }

        /// <summary>
        /// Shows an OK/Cancel box with an empty caption and hands the user's choice back to the
        /// sender through args.Execute.
        /// </summary>
        private void ShowMessageBox(ShowConfirmDialogArgs args)
        {
            MessageBoxResult result = Utility.ShowMessageBox(args.Message, "", MessageBoxButton.OKCancel);
            args.Execute(result);
        }

        /// <summary>
        /// Builds a fresh feature list with every flag off, then sets flags, product ID and display
        /// name from the device name and acquires the HID control, macros manager and firmware
        /// check. An unmatched name keeps product ID 0 and the default name, and leaves bAudio
        /// unchanged.
        /// </summary>
        public void InitDeviceControls()
        {
            featurePageList = new FEATURE_PAGE_LIST
            {
                PageProfile = false,
                PageEQ = false,
                PageTHXTruStudioPro = false,
                PageClarity = false,
                PageVoiceFx = false,
                PageLighting = false,
                PageScout = false,
                PageAccess = false,
                PageGeneral = false,
                PageDevice = false,
                PagePerformance = false,
                PageMacros = false,

            };

            // The vendor ID is the same for every device; only the product ID differs per device
            // name.
            UInt32 nVid = 0x041E;
            UInt32 nPid = 0;
            string strFullProductName = "Brightsound";

            // The general settings page is always enabled, which makes the settings block in
            // Initialize run.
            featurePageList.PageGeneral = true;

            if (null != device)
            {
                featurePageList.PageDevice = true; // Need device control...
            }

            switch (device.DeviceName)
            {
                // The three Appo variants and Cody get lighting, performance and macros; Kratos2
                // and Avenger get lighting and are marked as audio devices.
                case "Appo":
                    strFullProductName = "VANGUARD";
                    nPid = 0x3126;
                    featurePageList.PageLighting = true;
                    featurePageList.PagePerformance = true;
                    featurePageList.PageMacros = true;
                    break;
                case "AppoGer":
                    strFullProductName = "VANGUARD";
                    nPid = 0x3128;
                    featurePageList.PageLighting = true;
                    featurePageList.PagePerformance = true;
                    featurePageList.PageMacros = true;
                    break;
                case "AppoNor":
                    strFullProductName = "VANGUARD";
                    nPid = 0x3129;
                    featurePageList.PageLighting = true;
                    featurePageList.PagePerformance = true;
                    featurePageList.PageMacros = true;
                    break;
                case "Cody":
                    strFullProductName = "SIEGE";
                    nPid = 0x3127;
                    featurePageList.PageLighting = true;
                    featurePageList.PagePerformance = true;
                    featurePageList.PageMacros = true;
                    break;
                case "Kratos2":
                    strFullProductName = "KRATOS S5";
                    nPid = 0x30CA;
                    featurePageList.PageLighting = true;
                    bAudio = true;
                    break;
                case "Avenger":
                    strFullProductName = "KATANA";
                    nPid = 0x3247;
                    featurePageList.PageLighting = true;
                    bAudio = true;
                    break;
                default:
                    break;
            }

            ProductName = strFullProductName;
            // The name is registered once per device name; ReleaseDeviceControls removes it again.
            if (!ProductNameLogoMapping.ProductCodeFullNames.ContainsKey(device.DeviceName))
            {
                ProductNameLogoMapping.ProductCodeFullNames.Add(device.DeviceName, ProductName);
            }

            // A control already held is kept, so calling this twice without ReleaseDeviceControls
            // in between does not acquire a second one.
            if (null == hidCtrl)
            {
                hidCtrl = HIDDeviceManager.Instance.GetHIDControl(nVid, nPid, true);
                if (null != hidCtrl)
                {
                    // Special handling on Kratos 2, which does not get a macros manager
                    if (device.DeviceName != "Kratos2")
                    {
                        macrosMgr = HIDDeviceManager.Instance.GetMacrosMgr(nVid, nPid, hidCtrl.HIDCtrl, true);
                    }

                    bool bMustCheckUpdate = false;
                    // bMustCheckUpdate ends up equal to the result of NeedFWUpdate; it forces a
                    // firmware check even when the automatic check is not due.
                    if (hidCtrl.NeedFWUpdate())
                    {
                        // Need to update firmware - will do it in Settings setup page
                        bMustCheckUpdate = true;
                    }
                    else
                    {
                        bMustCheckUpdate = false;
                    }

                    String curFirmwareId = "";
                    // The firmware check only runs if a firmware ID is found for this vendor and
                    // product ID.
                    if (MalcolmUtil.GetFirmwareIDFromProductID(nVid, nPid, ref curFirmwareId))
                    {
                        TryAutoUpdateFirmware(curFirmwareId, bMustCheckUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// Skips everything while an update is running. Otherwise it records the firmware ID and,
        /// when forced or when an automatic check is due, reads the current version, name and
        /// serial number and passes the version to the update check; if the read fails, no check is
        /// made.
        /// </summary>
        private void TryAutoUpdateFirmware(string AFWID, bool bMustCheck)
        {
            if (!FWUpdateManager.UpdatingInProgress)
            {
                string AVersion = "0.0.0";
                string stringName = "";
                string stringSN = "";

                string curFirmwareId = AFWID;
                FWUpdateManager.SetFirmwareID(curFirmwareId);
                if (bMustCheck || FWUpdateManager.IsAutoCheckFirmwareUpdateNow())
                {
                    if (MalcolmUtil.GetFirmwareVersion(null, curFirmwareId, ref AVersion, ref stringName, ref stringSN))
                    {
                        FWUpdateManager.SetDeviceName(stringName);
                        FWUpdateManager.SetSerialNumer(stringSN);

                        FWUpdateManager.CheckFirmwareUpdate(AVersion, false);
                    }
                }
            }
        }

        /// <summary>
        /// Resets both profile manager pools for this device, returns the macros manager and HID
        /// control to HIDDeviceManager and drops the product name mapping. Setting the fields to
        /// null lets the next InitDeviceControls acquire new ones.
        /// </summary>
        public void ReleaseDeviceControls()
        {
            Talrerio.Platform.Profiles.FirmwareProfile.ProfileManagerPool.Instance.ResetProfileManager(device);
            Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileManagerPool.Instance.ResetProfileManager(device);

            // Cleanup device controls
            if (null != macrosMgr)
            {
                // The macros manager is removed before the HID control it was created from.
                HIDDeviceManager.Instance.RemoveMacrosMgr(macrosMgr);
                macrosMgr = null;
            }

            if (null != hidCtrl)
            {
                // Remove in control list
                HIDDeviceManager.Instance.RemoveHIDControl(hidCtrl);

                hidCtrl = null;
            }

            ProductNameLogoMapping.ProductCodeFullNames.Remove(device.DeviceName);
        }

        /// <summary>
        /// Rebuilds everything in the same order as construction, with a wait cursor shown
        /// meanwhile: controls and pages are released first, then InitDeviceControls supplies the
        /// flags and HID control that Initialize needs.
        /// </summary>
        public void ReloadControlsAndPages()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ReleaseDeviceControls();
            CleanupAllPages();
            // The old pages are released and their entries dropped, so navigation finds only
            // the rebuilt items.
            OnDestroy();
            menuItemToPageDict.Clear();
            InitDeviceControls();
            Initialize();
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Only the lighting flag is handled: it forwards the reload to the page mapped to the
        /// lighting item; any other flag, or no lighting item, does nothing.
        /// </summary>
        public void ReloadPage(FEATURE_PAGE_LIST pageID)
        {
            ProductMenuItemViewModel menuItem = null;
            if (pageID.PageLighting)
            {
                menuItem = lightingMenuItem;
            }
            if (null != menuItem)
            {
                ((this.menuItemToPageDict[menuItem]) as SBConV1ProductPageViewModel).ReloadPage(pageID);
            }
        }

        /// <summary>
        /// Same lookup as ReloadPage, but forwards an unload to the lighting page; other flags do
        /// nothing.
        /// </summary>
        public void UnloadPage(FEATURE_PAGE_LIST pageID)
        {
            ProductMenuItemViewModel menuItem = null;
            if (pageID.PageLighting)
            {
                menuItem = lightingMenuItem;
            }

            if (null != menuItem)
            {
                ((this.menuItemToPageDict[menuItem]) as SBConV1ProductPageViewModel).UnloadPage(pageID);
            }
        }
    }
}
