/*
 * Combines an app update settings page and a G6 device settings page into one tabbed container for
 * a device, and passes their update-available signals on as tab red dots and a single event. The
 * constructor builds both child view models, subscribes to their update events, fills the tabs
 * through AddTabs, then pushes each child's current update state once so the dots are correct from
 * the start. AddTabs rebuilds the tab list from scratch on every call. The event-driven rebuild is
 * queued onto the dispatcher captured when the object was created.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Settings;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Talrerio.SBConnect2.G6.ViewModels.AppDeviceSettings
{
    public class G6AppDeviceSettingsPageViewModel : ProductPageContainerViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private CMDCloudUpdateSettingsPageViewModel appSettingsPageViewModel = null;
        private G6DeviceSettingsPageViewModel deviceSettingsViewModel = null;

        /// <summary>
        /// Raised with the flag of whichever child just reported, not the combined state; HasUpdate
        /// gives the combined state.
        /// </summary>
        public event UpdateAvailableDelegate UpdateAvailableHandler;

        public bool HasUpdate
        {
            get
            {
                // A missing child counts as no update, and the single `|` evaluates all three
                // flags before combining them.
                bool appUpdate = appSettingsPageViewModel?.HasUpdate ?? false;
                bool fwUpdate = deviceSettingsViewModel?.HasFirmwareUpdate ?? false;
                bool driverUpdate = deviceSettingsViewModel?.HasDriverUpdate ?? false;

                return appUpdate | fwUpdate | driverUpdate;
            }
        }

        /// <summary>
        /// Captured from the constructing thread, so queued tab rebuilds run on that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public G6AppDeviceSettingsPageViewModel(Device device) :
            base(device)
        {
            this.appSettingsPageViewModel = new CMDCloudUpdateSettingsPageViewModel(device, "Sound Blaster Command");
            appSettingsPageViewModel.Initialize();
            appSettingsPageViewModel.UpdateAvailableHandler += SettingsPageViewModel_UpdateAvailableHandler;

            this.deviceSettingsViewModel = new G6DeviceSettingsPageViewModel(device, device.DeviceName);
            deviceSettingsViewModel.UpdateAvailableHandler += DeviceSettingsViewModel_UpdateAvailableHandler;

            if (Tabs.Count > 0)
            {
                this.SelectedTab = this.Tabs[0];
            }

            // The page counts as available only when at least one tab was added.
            IsPageAvailable = AddTabs() > 0;

            //update available red dot
            SettingsPageViewModel_UpdateAvailableHandler(this.appSettingsPageViewModel.HasUpdate);
            // Runs after AddTabs so the tabs exist to take the dot; the device tab shows it if
            // either a firmware or a driver update is pending.
            DeviceSettingsViewModel_UpdateAvailableHandler(this.deviceSettingsViewModel.HasFirmwareUpdate || this.deviceSettingsViewModel.HasDriverUpdate);
        }

        protected int AddTabs()
        {
            // Cleared first so repeated calls rebuild the list instead of appending duplicate
            // tabs.
            Tabs.Clear();

            if (this.appSettingsPageViewModel != null && this.appSettingsPageViewModel.IsPageAvailable == true)
            {
                Tabs.Add(new TabItem("resAppSettingPageTitle", this.appSettingsPageViewModel));
            }

            // The device settings tab is left out for a device named "SBX2Offline", even when its
            // page is available.
            if (this.device.DeviceName != "SBX2Offline" && this.deviceSettingsViewModel != null && this.deviceSettingsViewModel.IsPageAvailable == true)
            {
                Tabs.Add(new TabItem("resDeviceSettings", this.deviceSettingsViewModel));
            }

            // The first tab is selected, which is the app tab whenever it was added.
            if (Tabs.Count > 0)
            {
                this.SelectedTab = this.Tabs[0];
            }

            return Tabs.Count;
        }

        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            // BeginInvoke returns at once and runs the rebuild later at DataBind priority, so the
            // event may arrive on any thread.
            this.mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                bool isPageAvailable = (AddTabs() > 0);

                // The availability event fires only on a change; for example, going from one tab
                // to none raises FEATURE_UNAVAILABLE once.
                if (this.IsPageAvailable != isPageAvailable)
                {
                    this.IsPageAvailable = isPageAvailable;

                    var eventType = isPageAvailable ? ProductPageViewModelEventType.FEATURE_AVAILABLE : ProductPageViewModelEventType.FEATURE_UNAVAILABLE;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }

                // Tabs is raised even without an availability change, because the rebuilt list may
                // hold different tabs.
                RaisePropertyChanged(() => this.Tabs);
            }), DispatcherPriority.DataBind);
        }

        private void DeviceSettingsViewModel_UpdateAvailableHandler(bool updateAvailable)
        {
            // The tab is found by the type of its content; when it was not added (for example,
            // "SBX2Offline"), only the event is raised.
            var tabItem = (from t in Tabs where t.Content is G6DeviceSettingsPageViewModel select t).FirstOrDefault();
            if (tabItem != null)
            {
                tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;
            }

            UpdateAvailableHandler?.Invoke(updateAvailable);
        }

        private void SettingsPageViewModel_UpdateAvailableHandler(bool updateAvailable)
        {
            // The same lookup and dot update as the device handler, keyed on the app update page
            // type.
            var tabItem = (from t in Tabs where t.Content is CMDCloudUpdateSettingsPageViewModel select t).FirstOrDefault();
            if (tabItem != null)
            {
                tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;
            }

            UpdateAvailableHandler?.Invoke(updateAvailable);
        }
    }
}
