/*
 * Combines an app cloud-update settings page and, when requested, a device settings page into one
 * tabbed container, and tracks whether either has a pending update. The constructor builds the
 * child view models, subscribes to their update events, builds the tabs, then replays each child's
 * current update state so tab dots and the outward UpdateAvailableHandler event start in sync.
 * Each child update event sets the dot on its own tab and re-raises the combined HasUpdate.
 * Product page events are handled on the dispatcher captured at construction, where tabs are
 * rebuilt and availability changes are announced.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Settings;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using log4net;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;

namespace Talrerio.SBConnect2.X3.ViewModels.AppDeviceSettings
{
    public class AppDeviceSettingsPageViewModel : ProductPageContainerViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DeviceSettingsPageViewModel deviceSettingsViewModel;

        private CMDCloudUpdateSettingsPageViewModel appSettingsPageViewModel;

        public event UpdateAvailableDelegate UpdateAvailableHandler;

        public BaseEncoderPageViewModel EncoderPageViewModel
        {
            set
            {
                // Ignored when the page was built with isShowDeviceSettings false, since
                // deviceSettingsViewModel is then never created.
                if (deviceSettingsViewModel != null)
                {
                    deviceSettingsViewModel.EncoderPageViewModel = value;
                }
            }
        }

        /// <summary>
        /// True when any of the three flags is set; a missing device page counts as no update.
        /// </summary>
        public bool HasUpdate => appSettingsPageViewModel?.HasUpdate == true
                                 || (deviceSettingsViewModel?.HasFirmwareUpdate ?? false)
                                 || (deviceSettingsViewModel?.HasDriverUpdate ?? false);

        /// <summary>
        /// Holds the dispatcher of the thread that constructs this object, so later BeginInvoke
        /// calls run on that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public AppDeviceSettingsPageViewModel(Device device, string productLongName = null,
            bool isShowDeviceSettings = true)
            : base(device)
        {
            appSettingsPageViewModel = new CMDCloudUpdateSettingsPageViewModel(device, "Sound Blaster Command");
            appSettingsPageViewModel.Initialize();
            appSettingsPageViewModel.UpdateAvailableHandler += SettingsPageViewModel_UpdateAvailableHandler;

            if (isShowDeviceSettings)
            {
                deviceSettingsViewModel = new DeviceSettingsPageViewModel(device, productLongName);
                deviceSettingsViewModel.UpdateAvailableHandler += DeviceSettingsViewModel_UpdateAvailableHandler;
            }
            IsPageAvailable = AddTabs() > 0;

            // These replays must follow AddTabs, because the handlers find tabs in Tabs; called
            // earlier they would find none and set no dot.
            SettingsPageViewModel_UpdateAvailableHandler(appSettingsPageViewModel.HasUpdate);
            if (isShowDeviceSettings)
            {
                DeviceSettingsViewModel_UpdateAvailableHandler(deviceSettingsViewModel.HasFirmwareUpdate || deviceSettingsViewModel.HasDriverUpdate);
            }
        }

        private void DeviceSettingsViewModel_UpdateAvailableHandler(bool updateAvailable)
        {
            // No tab exists when the device page reported itself unavailable; then only the
            // combined event is raised.
            TabItem tabItem = Tabs.FirstOrDefault(t => t.Content is DeviceSettingsPageViewModel);
            if (tabItem != null)
            {
                tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;
            }

            // Forwards the combined state, as an app update may still be pending.
            UpdateAvailableHandler?.Invoke(HasUpdate);
        }

        private void SettingsPageViewModel_UpdateAvailableHandler(bool updateAvailable)
        {
            TabItem tabItem = Tabs.FirstOrDefault(t => t.Content is CMDCloudUpdateSettingsPageViewModel);
            if (tabItem != null)
            {
                tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;
            }

            UpdateAvailableHandler?.Invoke(HasUpdate);
        }

        /// <summary>
        /// Rebuilds from scratch in a fixed order, app settings first and device settings second,
        /// and always reselects the first tab. New TabItem objects are created and no dot is set
        /// here, so dots depend on later update events. A return of 0 means the container has
        /// nothing to show.
        /// </summary>
        protected int AddTabs()
        {
            Tabs.Clear();

            if (appSettingsPageViewModel != null && appSettingsPageViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resAppSettingPageTitle", appSettingsPageViewModel));
            }

            if (deviceSettingsViewModel != null && deviceSettingsViewModel.IsPageAvailable)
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
            // Runs at DataBind priority on the captured dispatcher, since the event may arrive on
            // another thread and Tabs is bound to the view.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                // Tabs are rebuilt from the child pages' current availability, and the new tab
                // count decides the result.
                bool newPageAvailable = (AddTabs() > 0);
                // Only a change in availability is announced, e.g. going from one tab to zero
                // raises PageUnavailable, while two tabs to one raises nothing.
                if (IsPageAvailable != newPageAvailable)
                {
                    IsPageAvailable = newPageAvailable;
                    ProductPageViewModelEventType eventType = newPageAvailable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageUnavailable;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }
                // Raised on every rebuild, since the tab set can change even when overall
                // availability does not.
                RaisePropertyChanged(() => Tabs);

            }), DispatcherPriority.DataBind);
        }
    }
}
