using System.Windows.Controls;

namespace ZalnoBex.SBConV1.Library
{
    /// <summary>
    /// Base of the tab pages: every hook is an empty virtual, so a page overrides only what it needs.
    /// </summary>
    public class MalcolmPage : Page
    {
        public virtual void UnloadPage()
        {
        }

        /* Update only one feature (AGroupID, AID) to front-end UI */
        public virtual void UpdateFeature(MalcolmGroupID AGroupID, MalcolmControlID AID, bool AUpdateNow)
        {
        }

        public virtual void AdjustWrapPanel()
        {
        }
    }

    /// <summary>A tab page showing one of the shared settings view models.</summary>
    public class GeneralVMPage : MalcolmPage
    {
        public enum ViewModelPageID
        {
            GeneralSettingsPage
        }

        public GeneralVMPage(Talrerio.Platform.Devices.Models.Device device, ViewModelPageID pageID)
        {
            // The view model is shown through the data template the host registers for it.
            Content = new ZalnoBex.MB.ViewModels.Settings.GeneralSettingsPageViewModel(device);
        }
    }
}
