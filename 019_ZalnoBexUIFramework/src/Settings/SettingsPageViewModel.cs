using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.Settings
{
    /// <summary>
    /// Tabbed settings container: the general tab checks the app's updates through the given
    /// update manager; products add their own tabs after it.
    /// </summary>
    public class SettingsPageViewModel : ProductPageContainerViewModel
    {
        public GeneralSettingsPageViewModel GeneralSettingsPageViewModel { get; private set; }

        public SettingsPageViewModel(Device device) : base(device)
        {
        }

        public void Initialize(UpdateManager softwareUpdateManager, string softwareId, string softwareName)
        {
            GeneralSettingsPageViewModel = new GeneralSettingsPageViewModel(device);
            GeneralSettingsPageViewModel.Initialize(softwareUpdateManager, false, softwareId, softwareName);
            AddPage("resGeneralSettingTitle", GeneralSettingsPageViewModel);
            SelectedTab = Tabs[0];
        }

        public void AddPage(string resourceKey, ProductPageViewModel page)
        {
            Tabs.Add(new TabItem(resourceKey, page));
        }
    }
}
