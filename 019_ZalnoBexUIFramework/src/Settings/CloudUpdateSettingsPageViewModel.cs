/*
 * Holds a tabbed container of update settings pages that tracks whether software or firmware
 * updates are available. Initialize builds the general page unless one was already assigned,
 * subscribes to its update event, adds it as a tab and then initializes it. Device pages added
 * through the device overload of AddPage are subscribed the same way. Each update notification
 * sets the red-dot visibility on the matching tab and is then re-raised through
 * UpdateAvailableHandler for outer listeners.
 */
using System.Linq;
using System.Windows;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System.Reflection;
using CTSwUpd;

namespace ZalnoBex.UI.Framework.Settings
{
    public class CloudUpdateSettingsPageViewModel : ProductPageContainerViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event UpdateAvailableDelegate UpdateAvailableHandler;

        public CloudUpdateGeneralSettingsPageViewModel GeneralSettingsPageViewModel { get; set; }

        public string SoftwareName { get; }

        /// <summary>
        /// False while the general page has not been created yet, for example before Initialize
        /// runs.
        /// </summary>
        public bool HasUpdate => GeneralSettingsPageViewModel?.HasUpdate ?? false;

        public CloudUpdateSettingsPageViewModel(Device device, string softwareName) : base(device)
        {
            SoftwareName = softwareName;
        }

        public virtual void Initialize()
        {
            InitGeneralSettingsPage();
            // The handler is attached before the page's own Initialize so that an update result
            // raised during that call is not lost.
            GeneralSettingsPageViewModel.UpdateAvailableHandler += OnSoftwareUpdateChecked;
            AddPage("resGeneralSettingTitle", GeneralSettingsPageViewModel);
            GeneralSettingsPageViewModel.Initialize();

            // Selects whatever tab is first in Tabs. That is the general page only if no page was
            // added before Initialize.
            SelectedTab = Tabs[0];
        }

        private void OnSoftwareUpdateChecked(bool updateAvailable)
        {
            // The dot goes on the tab found by the virtual GetTabItem. If no tab matches, only the
            // event is forwarded.
            var tabItem = GetTabItem();
            if (tabItem != null) tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;

            UpdateAvailableHandler?.Invoke(updateAvailable);
        }

        /// <summary>
        /// Looks up the tab whose content is a device settings page, so the dot is set on the
        /// device tab; the event is always forwarded.
        /// </summary>
        private void OnFirmwareUpdateChecked(bool updateAvailable)
        {
            var tabItem = Tabs.FirstOrDefault(t => t.Content is CloudUpdateDeviceSettingsPageViewModel);
            if (tabItem != null) tabItem.DotVisibility = updateAvailable ? Visibility.Visible : Visibility.Hidden;

            UpdateAvailableHandler?.Invoke(updateAvailable);
        }


        /// <summary>
        /// A page is added as a plain tab with no update subscription.
        /// </summary>
        public void AddPage(string resourcekey, ProductPageViewModel productPageViewModel)
        {
            Tabs.Add(new TabItem(resourcekey, productPageViewModel));
        }

        /// <summary>
        /// Overload resolution picks this version only when the argument's static type is the
        /// device page class. The same object passed as ProductPageViewModel would reach the other
        /// overload, and its firmware results would never mark a tab.
        /// </summary>
        public void AddPage(string resourcekey, CloudUpdateDeviceSettingsPageViewModel deviceSettingsPageViewModel)
        {
            Tabs.Add(new TabItem(resourcekey, deviceSettingsPageViewModel));
            deviceSettingsPageViewModel.UpdateAvailableHandler += OnFirmwareUpdateChecked;
        }



        protected virtual void InitGeneralSettingsPage()
        {
            // Creates the page only when none is assigned, so a subclass or caller can supply its
            // own page before Initialize.
            if (GeneralSettingsPageViewModel == null)
                GeneralSettingsPageViewModel = new CloudUpdateGeneralSettingsPageViewModel(device, SoftwareName);
        }


        /// <summary>
        /// Subclasses can override this to put the software update dot on a different tab.
        /// </summary>
        protected virtual TabItem GetTabItem()
        {
            return Tabs.FirstOrDefault(t => t.Content is CloudUpdateGeneralSettingsPageViewModel);
        }
    }
}
