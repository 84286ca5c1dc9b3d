/*
 * Builds the AE-5 card's window by creating one page per menu item, mapping each item to its page
 * in menuItemToPageDict and showing top items only when their page reports itself available. The
 * setup item sits in the bottom menu only while a speaker-config or calibration feature exists.
 * UpdateSetupPage re-checks this at start and on each calibration add or remove event from the
 * device. The first available top item becomes the opening page. The background comes from a
 * per-device image file when one exists, else from a resource.
 */
namespace ZalnoBex.AE5.ViewModels
{
    using ShowConfirmDialogArgs = ZalnoBex.UI.Framework.Utils.ShowConfirmDialogArgs;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Messaging;
    using Talrerio.Platform.CoreAudio.Enumerations;
    using Talrerio.Platform.Devices.Models;
    using Talrerio.Platform.Devices.Selections;
    using ZalnoBex.AE5.ViewModels.Lighting;
    using ZalnoBex.AE5.ViewModels.Setup;
    using ZalnoBex.AE5.ViewModels.Sound;
    using ZalnoBex.MB.Utilities;
    using ZalnoBex.MB.ViewModels;
    using ZalnoBex.MB.ViewModels.Dashboard;
    using ZalnoBex.MB.ViewModels.Settings;
    using ZalnoBex.MB.ViewModels.Voice;
    using ZalnoBex.UI.Framework.ViewModels;

    /// <summary>
    /// Main view model for the AE-5 card: top menu holds dashboard, sound (with DAC filter) and
    /// voice and lighting; bottom menu holds setup (speakers, calibration, mixer) and settings.
    /// </summary>
    public class AE5ViewModel : MBViewModel
    {
        /// <summary>
        /// Pages and items this class adds to the base's set; the lighting page subscribes to no
        /// page events here.
        /// </summary>
        protected ProductPageViewModel lightingPage;
        protected ProductMenuItemViewModel lightingMenuItem;

        public AE5ViewModel(Device device)
            : base(device)
        {
        }

        protected override void Initialize()
        {
            dashboardMenuItem = new ProductMenuItemViewModel("ImageDashboard", "resDashboardTitle");
            soundMenuItem = new ProductMenuItemViewModel("ImageSound", "resSound");
            voiceMenuItem = new ProductMenuItemViewModel("ImageVoice", "resVoice");
            lightingMenuItem = new ProductMenuItemViewModel("ImageLighting", "resLighting");
            settingMenuItem = new ProductMenuItemViewModel("ImageSettings", "resSettings");
            setupMenuItem = new ProductMenuItemViewModel("ImageSetup", "resSetup");

            // Pages need the device; an unavailable page is still mapped in menuItemToPageDict but
            // its item is not added to the top menu.
            if (device != null)
            {
                dashboardPage = new DashboardPageViewModel(device);
                ((DashboardPageViewModel)dashboardPage).ProductPageNavigatingEventHandler += OnDashboardPageNavigatingEventHandler;

                soundPage = new SoundPageViewModel(device);
                soundPage.ProductPageViewModelEventHandler += OnSoundPageViewModelEvent;
                voicePage = new VoicePageViewModel(device);
                voicePage.ProductPageViewModelEventHandler += OnVoicePageViewModelEvent;
                lightingPage = new LightingPageViewModel(device);

                menuItemToPageDict[dashboardMenuItem] = dashboardPage;
                menuItemToPageDict[soundMenuItem] = soundPage;
                menuItemToPageDict[voiceMenuItem] = voicePage;
                menuItemToPageDict[lightingMenuItem] = lightingPage;

                if (dashboardPage.IsPageAvailable) MenuItemViewModels.Add(dashboardMenuItem);
                if (soundPage.IsPageAvailable) MenuItemViewModels.Add(soundMenuItem);
                if (voicePage.IsPageAvailable) MenuItemViewModels.Add(voiceMenuItem);
                if (lightingPage.IsPageAvailable) MenuItemViewModels.Add(lightingMenuItem);
            }

            // Setup is inserted at index 0, so it comes before settings even though settings is
            // added afterwards.
            UpdateSetupPage();

            BottomMenuItemViewModels.Add(settingMenuItem);
            settingsPage = new SettingsPageViewModel(device);
            menuItemToPageDict[settingMenuItem] = settingsPage;

            // With no available top page, CurrentMenuItemViewModel and CurrentPage are left as
            // they were.
            if (MenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = MenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }

            string appDataPath = Utility.GetAppDomainPath(Constants.BackgroundImagePathPrefix + "\\" + device.DeviceName + "\\" + Constants.BackgroundImageFolderAndName);
            // The file under the device's name in the app domain path wins; otherwise the
            // "ImageBackground" resource string is used as the image URI.
            this.Background = new BitmapImage(new Uri(File.Exists(appDataPath) ? appDataPath : Utility.GetResourceString("ImageBackground", "")));

            // Confirm-dialog requests sent through the default messenger by any sender are shown
            // by this view model.
            Messenger.Default.Register<ShowConfirmDialogArgs>(this, m => ShowMessageBox(m));

            // Subscribed last, so calibration events only arrive once both menus are built.
            device.DeviceEventHandler += this.OnDeviceEvent;
        }

        private void UpdateSetupPage()
        {
            // Features are queried on the calling thread; only the menu changes run through
            // mainThreadDispatcher.Invoke, which waits for them.
            var speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            var calibFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.eRender);

            mainThreadDispatcher.Invoke(() =>
            {
                if (speakerConfigFeature != null || calibFeature != null)
                {
                    // The Contains check keeps repeated calls from adding the item twice or
                    // replacing an existing SetupPageViewModel.
                    if (!BottomMenuItemViewModels.Contains(setupMenuItem))
                    {
                        BottomMenuItemViewModels.Insert(0, setupMenuItem);
                        setupPage = new SetupPageViewModel(device);
                        menuItemToPageDict[setupMenuItem] = setupPage;
                    }
                }
                else if (BottomMenuItemViewModels.Contains(setupMenuItem))
                {
                    // Page, mapping and item are removed together, so the dictionary never keeps a
                    // setup page whose item is gone.
                    setupPage = null;
                    menuItemToPageDict.Remove(setupMenuItem);
                    BottomMenuItemViewModels.Remove(setupMenuItem);
                }
            }, DispatcherPriority.DataBind);
        }

        private void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            // Only calibration add and remove events re-check setup; speaker-config changes do not
            // reach UpdateSetupPage from here.
            if (DeviceEventType.CalibrationFeatureAdded == deviceEvent.EventType ||
                DeviceEventType.CalibrationFeatureRemoved == deviceEvent.EventType)
            {
                UpdateSetupPage();
            }
        }
    }
}
