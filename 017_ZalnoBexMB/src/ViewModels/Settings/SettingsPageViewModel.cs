/*
 * Builds the settings container for one device, with a general tab first and a recovery tab
 * second, both created for that device. The general tab is selected during construction.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Localization;

namespace ZalnoBex.MB.ViewModels.Settings
{
    public class SettingsPageViewModel : ProductPageContainerViewModel
    {
        private GeneralSettingsPageViewModel generalPage;
        private RecoveryPageViewModel recoveryPage;
        private AccessSettingsPageViewModel accessPage;

        public SettingsPageViewModel(Device device)
            : base(device)
        {
            generalPage = new GeneralSettingsPageViewModel(device);           
            // The first argument is a resource key for the tab title.
            Tabs.Add(new TabItem("resGeneralSettingTitle", generalPage));
            // Tabs[0] is the general tab because it was added first.
            SelectedTab = Tabs[0];

            recoveryPage = new RecoveryPageViewModel(device);            
            Tabs.Add(new TabItem("resRecoveryTitle", recoveryPage));            
        }
    }
}
