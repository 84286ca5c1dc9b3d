/*
 * Combines an app-settings page and a device-settings page for one device into a tabbed container
 * and merges their update flags. The constructor builds both child view models, subscribes to
 * their update events, fills the tabs through AddTabs and then replays each child's current update
 * state, so tab dots and listeners start out correct. AddTabs rebuilds the tab list from each
 * child's IsPageAvailable. It runs again on the dispatcher captured at construction whenever a
 * product page event arrives, and that rerun can flip this page's own availability. HasUpdate and
 * the raised update event both OR the two children's flags.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.CMDViewModels.Settings;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;

namespace Talrerio.SBConnect2.AE9.ViewModels.AppDeviceSettings
{
    public class AppDeviceSettingsPageViewModel : ProductPageContainerViewModel
    {
        private CMDCloudUpdateSettingsPageViewModel appSettingsPageViewModel;
        private DeviceSettingsPageViewModel deviceSettingsViewModel;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Setter only: the value goes straight to the device page, whose factory reset calls
        /// Restore on it.
        /// </summary>
        public BaseEncoderPageViewModel EncoderPageViewModel
        {
            set { deviceSettingsViewModel.EncoderPageViewModel = value; }
        }

        public event UpdateAvailableDelegate UpdateAvailableHandler;
        /// <summary>
        /// A null child counts as having no update.
        /// </summary>
        public bool HasUpdate => (appSettingsPageViewModel?.HasUpdate ?? false) || (deviceSettingsViewModel?.HasDriverUpdate ?? false);

        /// <summary>
        /// Captured from the thread that constructs the page, so tab rebuilds triggered from other
        /// threads are marshalled back to it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        public AppDeviceSettingsPageViewModel(Device device) : base(device)
        {
            string product = Constants.SBCommandProductsName.Contains(device.DeviceName) ? "Sound Blaster Command" : "Sound Blaster AE-9PE Control";
            appSettingsPageViewModel = new CMDCloudUpdateSettingsPageViewModel(device, product);
            appSettingsPageViewModel.Initialize();
            deviceSettingsViewModel = new DeviceSettingsPageViewModel(device, device.DeviceName);
            appSettingsPageViewModel.UpdateAvailableHandler += SettingsPageViewModel_UpdateAvailableHandler;
            deviceSettingsViewModel.UpdateAvailableHandler += DeviceSettingsViewModel_UpdateAvailableHandler;
            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
            // Tabs are built before the two handler calls below, because those handlers find tabs
            // by content type in order to set their dots.
            IsPageAvailable = AddTabs() > 0;
            // Replays the children's current flags, since an update found before the subscriptions
            // above would otherwise show no dot and raise no event.
            SettingsPageViewModel_UpdateAvailableHandler(appSettingsPageViewModel.HasUpdate);
            DeviceSettingsViewModel_UpdateAvailableHandler(deviceSettingsViewModel.HasDriverUpdate);
        }
        
        /// <summary>
        /// Rebuilds the tabs from scratch and returns their count. For example, with both children
        /// available it returns 2 with the app tab selected, while a device named SBX2Offline can
        /// get at most the app tab.
        /// </summary>
        protected int AddTabs()
        {
            Tabs.Clear();
            if(appSettingsPageViewModel != null && appSettingsPageViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resAppSettingPageTitle", appSettingsPageViewModel));
            }
            if (device.DeviceName != "SBX2Offline" && deviceSettingsViewModel != null && deviceSettingsViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resDeviceSettings", deviceSettingsViewModel));
            }
            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }

            return Tabs.Count;
        }

        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                // A child's availability change can alter which tabs exist, so the whole list is
                // rebuilt and its emptiness compared with the previous state.
                bool isAvailable = AddTabs() > 0;
                if (IsPageAvailable != isAvailable)
                {
                    IsPageAvailable = isAvailable;
                    ProductPageViewModelEventType eventType = isAvailable ? ProductPageViewModelEventType.FEATURE_AVAILABLE : ProductPageViewModelEventType.FEATURE_UNAVAILABLE;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));    //If product changed, navigation bar need switch view too
                }
                // Raised even when availability is unchanged, because the rebuilt collection holds
                // new tab items.
                RaisePropertyChanged(()=>Tabs);
            }), DispatcherPriority.DataBind);
        }

        private void DeviceSettingsViewModel_UpdateAvailableHandler(bool updateAvailable)
        {
            // Without a device tab only the dot step is skipped; the update event is still raised.
            // Hidden rather than Collapsed keeps the dot's layout space.
            TabItem tabItem = Tabs.FirstOrDefault(t => t.Content is DeviceSettingsPageViewModel);
            if (tabItem != null)
                tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;

            // Passes on this child's value together with HasUpdate, so a pending app update is
            // not lost.
            UpdateAvailableHandler?.Invoke(updateAvailable || HasUpdate);
        }

        private void SettingsPageViewModel_UpdateAvailableHandler(bool updateAvailable)
        {
            TabItem tabItem = Tabs.FirstOrDefault(t => t.Content is CMDCloudUpdateSettingsPageViewModel);
            if (tabItem != null)
                tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;

            // Same rule: a false here can follow a true from the device tab.
            UpdateAvailableHandler?.Invoke(updateAvailable || HasUpdate);
        }
    }
}
