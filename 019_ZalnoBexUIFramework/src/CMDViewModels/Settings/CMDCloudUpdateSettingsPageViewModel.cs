/*
 * Specializes the cloud update settings page so its general settings page is an
 * AppSettingsPageViewModel built from the device and software name, and finds its tab by content
 * type.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Settings;
using System.Linq;
namespace ZalnoBex.UI.Framework.CMDViewModels.Settings
{
    public class CMDCloudUpdateSettingsPageViewModel : CloudUpdateSettingsPageViewModel
    {
        public CMDCloudUpdateSettingsPageViewModel(Device device, string softwareName) : base(device, softwareName)
        {

        }

        protected  override void InitGeneralSettingsPage()
        {
			// Keeps any view model already assigned rather than replacing it.
			if (GeneralSettingsPageViewModel == null)
			{
				GeneralSettingsPageViewModel = new AppSettingsPageViewModel(device, SoftwareName);
			}
		}

        protected override TabItem GetTabItem()
        {
            // Null when no tab holds an AppSettingsPageViewModel.
            return Tabs.FirstOrDefault(t => t.Content is AppSettingsPageViewModel);
        }
    }
}
