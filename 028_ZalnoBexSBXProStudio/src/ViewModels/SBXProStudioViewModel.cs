/*
 * Builds the main view model for one audio device: it merges the product's WPF resources once per
 * process, creates the dashboard, sound and voice pages with their menu items, and keeps a Setup
 * entry in the bottom menu in step with the device. menuItemToPageDict links each menu item to the
 * page shown when it is selected, and a top menu item is listed only if its page reports itself
 * available. Device events that change the active state or the selected endpoints re-run
 * UpdateSetupPage, which edits the bottom menu on the dispatcher thread.
 */
using log4net;
using GalaSoft.MvvmLight.Messaging;
using ZalnoBex.AE5.ViewModels;
using ZalnoBex.MB.ViewModels.Dashboard;
using ZalnoBex.AE5.ViewModels.Setup;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.ViewModels.Settings;
using ZalnoBex.MB.ViewModels.Sound;
using ZalnoBex.MB.ViewModels.Voice;
using ZalnoBex.SBXProStudio.ViewModels.Setup;
using ShowConfirmDialogArgs = ZalnoBex.UI.Framework.Utils.ShowConfirmDialogArgs;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ZalnoBex.SBXProStudio.ViewModels
{
    public class SBXProStudioViewModel : AE5ViewModel
    {
        // Get the logger of the current type.
        //
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Flag to indicate whether the resources have been loaded.
        //
        private static bool resourceLoaded = false;

        // Lock object to synchronize the loading.
        //
        private static Object resourceLock = new Object();

        /// <summary>
        /// Merges SBXProStudioResources.xaml into the application resources at most once, however
        /// many view models are created; the lock and the static flag together keep two threads
        /// from both adding the dictionary.
        /// </summary>
        private static void LoadResources()
        {
            lock (resourceLock)
            {
                if (!resourceLoaded)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    // The component path resolves to the XAML inside this assembly, and adding it
                    // to MergedDictionaries makes its keys available to every view in the
                    // application.
                    var resourceUri = new Uri("/ZalnoBex.SBXProStudio;component/Views/SBXProStudioResources.xaml", UriKind.RelativeOrAbsolute);
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = resourceUri });
                    resourceLoaded = true;
                    Logger.Debug("Resource has been loaded successfully");
                    return;
                }

                Logger.Debug("Resource has already been loaded, not loading again!");
            }
        }

        public SBXProStudioViewModel(Device device) : base(device)
        {
            LoadResources();
            ProductName = "Sound CoreX";
        }

        protected override void Initialize()
        {
            // Build up the list of menu items
            //
            if (device != null)
            {
                dashboardPage = new DashboardPageViewModel(device);
                ((DashboardPageViewModel)dashboardPage).ProductPageNavigatingEventHandler += OnDashboardPageNavigatingEventHandler;

                soundPage = new SoundPageViewModel(device);
                soundPage.ProductPageViewModelEventHandler += OnSoundPageViewModelEvent;

                voicePage = new VoicePageViewModel(device);
                voicePage.ProductPageViewModelEventHandler += OnVoicePageViewModelEvent;

                dashboardMenuItem = new ProductMenuItemViewModel("ImageDashboard", "resDashboardTitle");
                soundMenuItem = new ProductMenuItemViewModel("ImageSound", "resSound");
                voiceMenuItem = new ProductMenuItemViewModel("ImageVoice", "resVoice");
                settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");
                setupMenuItem = new ProductMenuItemViewModel("ImageSetup", "resSetup");

                // Pages are mapped even when unavailable, but only available ones get a menu item
                // below, so the map can hold entries that no menu item shows.
                menuItemToPageDict[dashboardMenuItem] = dashboardPage;
                menuItemToPageDict[soundMenuItem] = soundPage;
                menuItemToPageDict[voiceMenuItem] = voicePage;

                if (dashboardPage.IsPageAvailable) MenuItemViewModels.Add(dashboardMenuItem);
                if (soundPage.IsPageAvailable) MenuItemViewModels.Add(soundMenuItem);
                if (voicePage.IsPageAvailable) MenuItemViewModels.Add(voiceMenuItem);
            }

            // Setup is always inserted at index 0, so it stays first in the bottom menu whether it
            // is added now or by a later device event, e.g. [Settings] becomes [Setup, Settings].
            UpdateSetupPage();

            BottomMenuItemViewModels.Add(settingMenuItem);

            settingsPage = new SettingsPageViewModel(device);
            menuItemToPageDict[settingMenuItem] = settingsPage;

            // Selects the first available top page; if none is available, CurrentMenuItemViewModel
            // and CurrentPage are left unset here.
            if (MenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = MenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

            // An image in a folder named after the device, under the application path, takes
            // precedence over the default background from the "ImageBackground" resource string.
            var backgroundImagePath = Utility.GetAppDomainPath(Constants.BackgroundImagePathPrefix + "\\" +
                                                               device.DeviceName + "\\" + Constants.BackgroundImageFolderAndName);
            if (File.Exists(backgroundImagePath))
            {
                Background = new BitmapImage(new Uri(backgroundImagePath));
            }
            else
            {
                Background = new BitmapImage(new Uri(Utility.GetResourceString("ImageBackground", "")));
            }

            // Confirm-dialog requests sent through the messenger are shown by this view model.
            Messenger.Default.Register<ShowConfirmDialogArgs>(this, m => ShowMessageBox(m) );

            device.DeviceEventHandler += OnDeviceEvent;
        }

        
        /// <summary>
        /// Only active-state and endpoint-selection changes re-evaluate the Setup entry; all other
        /// device events are ignored.
        /// </summary>
        protected void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            if (DeviceEventType.DeviceActiveStateChanged == deviceEvent.EventType ||
                DeviceEventType.SelectedEndpointsChanged == deviceEvent.EventType)
            {
                UpdateSetupPage();
            }
        }

        /// <summary>
        /// Looks up both features on the calling thread, then changes the bottom menu through the
        /// dispatcher at DataBind priority; Invoke blocks the caller until that change has run.
        /// </summary>
        protected void UpdateSetupPage()
        {
            //如果一个ViewModel发生某个属性变化，其所关联的前台控件都会自动更新同步。这种自动同步的机制，是有
            // “线程约束”的。
            //
            //根据Microsoft的“约定”： “ObservableCollection”或“INotifyPropertyChanged”对集合或属性的变化
            // 都必须发生在“主线程”（即GUI线程）。
            // 
            //否则，变化会绕过GUI，使控件无法更新或引发异常。所以，只要你记得以后要“统一在GUI直接调用ViewModel”这个大原
            // 则就天下无忧。
            //
            //对于后台线程，WPF提供了两种机制来使ViewModel的数据从后台线程向主线程（GUI）转移：
            // 1). Dispatcher.Invoke
            // 2). Dispatcher.BeginInvoke
            //
            //如果你想从“后台线程”修改ViewModel的属性或集合让界面自动变化，就要用它们（在DataBinding前面加）
            //

            var speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            var calibFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.eRender);

            mainThreadDispatcher.Invoke(() =>
            {
                // Either feature is enough to show Setup; the Contains checks make repeated events
                // harmless, so an existing setup page is kept rather than rebuilt, and removal
                // happens only when the entry is present.
                if (speakerConfigFeature != null || calibFeature != null)
                {
                    if (!BottomMenuItemViewModels.Contains(setupMenuItem))
                    {
                        BottomMenuItemViewModels.Insert(0, setupMenuItem);

                        // Created inside the dispatcher call, so its own mainThreadDispatcher
                        // captures this dispatcher's thread.
                        setupPage = new SBXProStudio.ViewModels.Setup.SetupPageViewModel(device);
                        menuItemToPageDict[setupMenuItem] = setupPage;
                    }
                }
                else if (BottomMenuItemViewModels.Contains(setupMenuItem))
                {
                    // Clearing the page and the map entry along with the menu item leaves no stale
                    // link if Setup is added back later with a new page.
                    setupPage = null;
                    menuItemToPageDict.Remove(setupMenuItem);
                    BottomMenuItemViewModels.Remove(setupMenuItem);
                }

            }, System.Windows.Threading.DispatcherPriority.DataBind);
        }
    }
}
