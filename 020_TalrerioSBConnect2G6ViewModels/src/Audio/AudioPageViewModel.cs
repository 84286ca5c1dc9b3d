/*
 * Builds a device's tabbed audio page. UpdatePages rebuilds the tab list from scratch, creating a
 * speaker/headphone configuration page and a digital page, and adds each one only if it reports
 * itself available. The first added tab becomes selected, and the container counts as available
 * only when at least one tab was added. The previous digital page's DigitalVM is destroyed before
 * that page is replaced.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SBConnect2.AE9.ViewModels.Audio;

namespace Talrerio.SBConnect2.G6.ViewModels.Audio
{
    public class AudioPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Page 1: Speaker/Headphone Audio page
        /// </summary>
        public SpeakerConfigViewModel SpeakerConfigPage = null;
        private TabItem SpeakerConfigTabItem;

        /// <summary>
        /// Page 2: Digital Page
        /// </summary>
        private DigitalPageViewModel DigitalPage = null;
        private TabItem DigitalTabItem;

        public AudioPageViewModel(Device device): base(device)
        {
            UpdatePages();
        }

        public void UpdatePages()
        {
            // Clearing first lets UpdatePages be called again without duplicating tabs.
            Tabs.Clear();

            SpeakerConfigPage = new SpeakerConfigViewModel(device);
            if (SpeakerConfigPage.IsPageAvailable)
            {
                SpeakerConfigTabItem = new TabItem("resSpkHpTitle", SpeakerConfigPage);
                Tabs.Add(SpeakerConfigTabItem);
            }

            if (DigitalPage != null) DigitalPage.DigitalVM?.OnDestroy();
            DigitalPage = new DigitalPageViewModel(device);
            if (DigitalPage.IsPageAvailable)
            {
                DigitalTabItem = new TabItem("resDigitalTitle", DigitalPage);
                Tabs.Add(DigitalTabItem);
            }

            if (Tabs.Count > 0)
                SelectedTab = Tabs[0];
            IsPageAvailable = Tabs.Count > 0;
        }
    }
}
