namespace ZalnoBex.MB.ViewModels
{
    using ShowConfirmDialogArgs = ZalnoBex.UI.Framework.Utils.ShowConfirmDialogArgs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Media.Imaging;

    using System.IO;
    using GalaSoft.MvvmLight.Messaging;
    using Talrerio.Platform.Devices.Models;
    using ZalnoBex.MB.ViewModels.Dashboard;
    using ZalnoBex.MB.ViewModels.Setup;
    using ZalnoBex.MB.ViewModels.Settings;
    using ZalnoBex.MB.ViewModels.Sound;
    using ZalnoBex.MB.ViewModels.Voice;
    using ZalnoBex.MB.Utilities;

    using ZalnoBex.UI.Framework.ViewModels;
    using ZalnoBex.UI.Framework.ViewModels.Login;
    using log4net;
    using Talrerio.Platform.Devices.Selections;
    using Talrerio.Platform.CoreAudio.Enumerations;

    /// <summary>
    /// Main view model for the device: top menu holds dashboard, sound and voice; bottom menu holds
    /// login, setup and settings. Each menu item maps to its page through menuItemToPageDict.
    /// </summary>
    public class MBViewModel : ProductViewModel
    {
        /// <summary>
        /// Gets or sets the home page model.
        /// </summary>
        protected ProductPageViewModel dashboardPage;

        /// <summary>
        /// Gets or sets the sound page view model.
        /// </summary>
        protected ProductPageViewModel soundPage;

        /// <summary>
        /// Gets or sets the voice page view model.
        /// </summary>
        protected ProductPageViewModel voicePage;

        /// <summary>
        /// Gets or sets the settings page view model.
        /// </summary>
        protected ProductPageViewModel settingsPage;

        /// <summary>
        /// Gets or sets the setup page view model.
        /// </summary>
        protected ProductPageViewModel setupPage;

        /// <summary>
        /// Gets or sets the login page view model.
        /// </summary>
        protected ProductPageViewModel loginPage;

        /// <summary>
        /// Gets or sets the home menu item view model.
        /// </summary>
        protected ProductMenuItemViewModel dashboardMenuItem;

        /// <summary>
        /// Gets or sets the sound menu item view model.
        /// </summary>
        protected ProductMenuItemViewModel soundMenuItem;

        /// <summary>
        /// Gets or sets the voice menu item view model.
        /// </summary>
        protected ProductMenuItemViewModel voiceMenuItem;

        /// <summary>
        /// Gets or sets the setting menu item view model.
        /// </summary>
        protected ProductMenuItemViewModel settingMenuItem;

        /// <summary>
        /// Gets or sets the setup menu item view model.
        /// </summary>
        protected ProductMenuItemViewModel setupMenuItem;

        /// <summary>
        /// Gets or sets the login menu item view model.
        /// </summary>
        protected ProductMenuItemViewModel loginMenuItem;

        /// <summary>
        /// Init resource
        /// </summary>
        private static void LoadResources()
        {
            // Application.Current.Resources is shared by every instance, so the lock and flag make
            // sure the dictionary is merged only once per process, even when several view models
            // are created at the same time.
            lock (resourceLock)
            {
                if (resourceLoaded == false)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    Uri uri = new Uri("/ZalnoBex.MB;component/Views/MBResources.xaml", UriKind.RelativeOrAbsolute);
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

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static bool resourceLoaded = false;
        private static object resourceLock = new object();

        /// <summary>
        /// Menu item list for all
        /// </summary>
        protected List<string> menuItemList = new List<string> { "resDashboardTitle", "resSound", "resVoice", "resSetup", "resSettings", "resLogin" };

        /// <summary>
        /// Captured when the object is built, so the constructor must run on the UI thread. Later
        /// handlers marshal their menu changes back through this dispatcher.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;


        /// <summary>
        /// Initializes a new instance of the MBViewModel class.
        /// </summary>
        public MBViewModel(Device device)
            : base(device)
        {
            // Runs before Initialize so that the keys Initialize uses for menu images and the
            // background can resolve from the merged dictionary.
            LoadResources();
            this.Initialize();
        }

        public override void DeviceViewModelEventOccurred(ProductViewModelEvent viewModelEvent)
        {
            Logger.Debug(string.Format("Device view model event type is {0}", viewModelEvent.EventType));
        }

        /// <summary>
        /// Initialize page view model.
        /// </summary>
        protected virtual void Initialize()
        {
            dashboardMenuItem = new ProductMenuItemViewModel("ImageDashboard", "resDashboardTitle");
            soundMenuItem = new ProductMenuItemViewModel("ImageSound", "resSound");
            voiceMenuItem = new ProductMenuItemViewModel("ImageVoice", "resVoice");
            settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");
            setupMenuItem = new ProductMenuItemViewModel("ImageSetup", "resSetup");
            loginMenuItem = new ProductMenuItemViewModel("ImageLogin", "resLogin");

            if (device != null)
            {
                // top menu items
                dashboardPage = new DashboardPageViewModel(device);
                ((DashboardPageViewModel)dashboardPage).ProductPageNavigatingEventHandler += OnDashboardPageNavigatingEventHandler;

                soundPage = new SoundPageViewModel(device);
                voicePage = new VoicePageViewModel(device);

                (soundPage).ProductPageViewModelEventHandler += OnSoundPageViewModelEvent;
                (voicePage).ProductPageViewModelEventHandler += OnVoicePageViewModelEvent;
                // adding those pages
                menuItemToPageDict[dashboardMenuItem] = dashboardPage;
                menuItemToPageDict[soundMenuItem] = soundPage;
                menuItemToPageDict[voiceMenuItem] = voicePage;

                // Items are added in the same order as menuItemList; later inserts place sound
                // after dashboard and voice after sound.
                if (dashboardPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(dashboardMenuItem);
                }
                if ((soundPage).IsPageAvailable)
                {
                    MenuItemViewModels.Add(soundMenuItem);
                }

                if ((voicePage).IsPageAvailable)
                {
                    MenuItemViewModels.Add(voiceMenuItem);
                }
            }

            // bottom menu items
            UpdateLoginPage();
            // Runs after UpdateLoginPage and before settings is added. On the UI thread the Invoke
            // inside is synchronous, so the bottom order is login, setup (when present), then
            // settings.
            UpdateSetupPage();

            BottomMenuItemViewModels.Add(settingMenuItem);

            settingsPage = new SettingsPageViewModel(device);
            
            // adding those pages
            menuItemToPageDict[settingMenuItem] = settingsPage;

            // The first visible top item is selected. If no top page is available, the current
            // item is left unchanged.
            if (MenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = MenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

            // The path is built as prefix\DeviceName\folderAndName. A per-device image, when
            // present, replaces the default background.
            string appDataPath = Utility.GetAppDomainPath(Constants.BackgroundImagePathPrefix + "\\" + device.DeviceName + "\\" + Constants.BackgroundImageFolderAndName);
            if (File.Exists(appDataPath))
            {
                this.Background = new BitmapImage(new Uri(appDataPath));
            }
            else
            {
                this.Background = new BitmapImage(new Uri(Utility.GetResourceString("ImageBackground", "")));
            }

            // Any ShowConfirmDialogArgs sent on the default messenger is shown here. The user's
            // choice goes back through args.Execute.
            Messenger.Default.Register<ShowConfirmDialogArgs>(this, (ShowConfirmDialogArgs m) => this.ShowMessageBox(m));

            device.DeviceEventHandler += this.OnDeviceEvent;
        }

        public override void RefreshLoginItem()
        {
            if (!BottomMenuItemViewModels.Contains(loginMenuItem)) //Profile feature unavailable
            {
                return;
            }
            bool bIsCurrentMenuLoginItem = false;
            // If login was selected, the selection is cleared before the item is removed and then
            // moved to the new item at the end.
            if (CurrentMenuItemViewModel != null && CurrentMenuItemViewModel.Key == loginMenuItem.Key)
            {
                CurrentMenuItemViewModel = null;
                bIsCurrentMenuLoginItem = true;
            }

            // The index is read before removal so the new item returns to the same slot.
            int loginItemIndex = BottomMenuItemViewModels.IndexOf(loginMenuItem);
            loginPage = null;
            // remove login
            menuItemToPageDict.Remove(loginMenuItem);
            BottomMenuItemViewModels.Remove(loginMenuItem);
            loginMenuItem = null;
            // A new item and a new page replace the old ones. The old page's UpdateUserName
            // subscription stays with the dropped page.
            loginMenuItem = new ProductMenuItemViewModel("ImageLogin", "resLogin");
            
            BottomMenuItemViewModels.Insert(loginItemIndex, loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            ((LoginPageViewModel)loginPage).UpdateUserName += new UpdateUserNameEventHandler(UpdateUserName);

            string sUserName = ((LoginPageViewModel)loginPage).GetUserName();
            string iPath = ((LoginPageViewModel)loginPage).GetUserPhotoPath();

            if (!string.IsNullOrEmpty(sUserName))
            {
                // The name is upper-cased here, but UpdateUserName sets it exactly as received.
                loginMenuItem.Header = sUserName.ToUpper();
                loginMenuItem.IconPath = iPath;
            }
            else
            {
                // An empty or null name resets the header to the localized login text. The icon is
                // left as it is.
                loginMenuItem.Header = Utility.GetResourceString("resLogin", "");
            }                                                                                                                                               

            menuItemToPageDict[loginMenuItem] = loginPage;
            if (bIsCurrentMenuLoginItem)
            {
                CurrentMenuItemViewModel = loginMenuItem;
            }
        }

        private void UpdateUserName(string sUserName, string photoPath)
        {
            loginMenuItem.Header = sUserName;
            loginMenuItem.IconPath = photoPath;
        }

        private void UpdateSetupPage()
        {
            // Feature lookups run on the calling thread. Only the collection changes are
            // marshalled, and Invoke blocks until they finish.
            AggregatedSpeakerConfigFeature aggSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            AggregatedFeature aggCalibrationFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.DataFlow_Render);
            
            // For setup pare update in time, need use main thread dispatch
            mainThreadDispatcher.Invoke(() =>
            {
                // Setup is shown when either the speaker config or the calibration feature exists.
                // A new SetupPageViewModel is built each time the item is added back.
                if (aggSpeakerConfigFeature != null || aggCalibrationFeature != null)
                {
                    //Add setup item in tile
                    if (!BottomMenuItemViewModels.Contains(setupMenuItem))
                    {
                        BottomMenuItemViewModels.Add(setupMenuItem);
                        setupPage = new SetupPageViewModel(device);
                        menuItemToPageDict[setupMenuItem] = setupPage;
                    }
                }
                else
                {
                    //Remove setup item in tile
                    if (BottomMenuItemViewModels.Contains(setupMenuItem))
                    {
                        setupPage = null;
                        menuItemToPageDict.Remove(setupMenuItem);
                        BottomMenuItemViewModels.Remove(setupMenuItem);
                    }
                }
            }, DispatcherPriority.DataBind);
        }

        private void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            // Only calibration add and remove events re-check the setup page.
            if (((DeviceEventType.CalibrationFeatureAdded == deviceEvent.EventType) ||
                  (DeviceEventType.CalibrationFeatureRemoved == deviceEvent.EventType)))
            {
                UpdateSetupPage();
            }
        }

        protected void OnDashboardPageNavigatingEventHandler(string groupName, string pageName)
        {
            // groupName is matched against TitleKey, such as "resSound". The dictionary keeps the
            // sound and voice entries even while they are hidden from the menu, so a hidden item
            // can still be selected here.
            ProductMenuItemViewModel menuItemViewModel = menuItemToPageDict.Keys.FirstOrDefault(p => p.TitleKey == groupName);

            if (menuItemViewModel != null)
            {
                CurrentMenuItemViewModel = menuItemViewModel;
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];

                // Only container pages have tabs. An unknown pageName leaves the current tab
                // selected.
                if (this.CurrentPage is ProductPageContainerViewModel)
                {
                    ProductPageContainerViewModel container = (ProductPageContainerViewModel)this.CurrentPage;
                    var tabItem = container.Tabs.FirstOrDefault(t => t.Key == pageName);

                    if (tabItem != null)
                    {
                        container.SelectedTab = tabItem;
                    }
                }
            }
        }

        /// <summary>
        /// the function to handle sound page
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="viewModelEvent">the event args</param>
        protected void OnSoundPageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (MenuItemViewModels == null) return;
                if (viewModelEvent.EventType == ProductPageViewModelEventType.Available)
                {
                    if (!MenuItemViewModels.Contains(soundMenuItem))
                        MenuItemViewModels.Insert(MenuItemViewModels.Contains(dashboardMenuItem) ? 1 : 0, soundMenuItem);
                }
                else
                {
                    if (MenuItemViewModels.Contains(soundMenuItem))
                    {
                        MenuItemViewModels.Remove(soundMenuItem);
                    }
                }

                // A bottom item (settings, setup, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel)) return;
                // retrieve the page in case the page has been removed, not be displayed.
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    // If the current item was removed, the first remaining item is selected
                    // instead. If no items remain, the selection is left as it is.
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else
                {
                    // Clearing first turns the next assignment into a real change, so bindings
                    // refresh even when item 0 was already current. As a result, any availability
                    // change sends a user on the top menu back to the first item.
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;

                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }

            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// the function to handle voice page
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="viewModelEvent">the event args</param>
        protected void OnVoicePageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                if (MenuItemViewModels == null) return;
                if (viewModelEvent.EventType == ProductPageViewModelEventType.Available)
                {
                    if (!MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        // Without sound, voice goes to the front of the list. With sound, it goes
                        // directly after sound.
                        if (!MenuItemViewModels.Contains(soundMenuItem))
                            MenuItemViewModels.Insert(0, voiceMenuItem);
                        else
                            MenuItemViewModels.Insert(MenuItemViewModels.IndexOf(soundMenuItem) + 1, voiceMenuItem);
                    }
                }
                else
                {
                    if (MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        MenuItemViewModels.Remove(voiceMenuItem);
                    }
                }

                // A bottom item (settings, setup, login) was not touched and stays selected.
                if (BottomMenuItemViewModels.Contains(CurrentMenuItemViewModel)) return;
                // retrieve the page in case the page has been removed, not be displayed.
                if (!MenuItemViewModels.Contains(CurrentMenuItemViewModel))
                {
                    if (MenuItemViewModels.Count > 0)
                    {
                        CurrentMenuItemViewModel = MenuItemViewModels[0];
                        CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                    }
                }
                else
                {
                    CurrentMenuItemViewModel = null;
                    CurrentPage = null;

                    CurrentMenuItemViewModel = MenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }

            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Popup confirm dialog
        /// </summary>
        /// <param name="args"></param>
        protected void ShowMessageBox(ShowConfirmDialogArgs args)
        {
            // OK/Cancel prompt with an empty caption.
            MessageBoxResult result = Utility.ShowMessageBox(args.Message, "", MessageBoxButton.OKCancel);
            args.Execute(result);
        }

        /// <summary>
        /// Used once during construction. The login item is always added, with no check on the
        /// profile feature. The header keeps its default text when no name is stored.
        /// </summary>
        private void UpdateLoginPage()
        {
            BottomMenuItemViewModels.Add(loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            ((LoginPageViewModel)loginPage).UpdateUserName += new UpdateUserNameEventHandler(UpdateUserName);

            string sUserName = ((LoginPageViewModel)loginPage).GetUserName();
            string iPath = ((LoginPageViewModel)loginPage).GetUserPhotoPath();

            if (!string.IsNullOrEmpty(sUserName))
            {
                loginMenuItem.Header = sUserName.ToUpper();
                loginMenuItem.IconPath = iPath;
            }

            menuItemToPageDict[loginMenuItem] = loginPage;
        }
    }
}
