/*
 * Builds the audio page's tab list for a device: a speaker/headphone configuration tab and a
 * digital-filter tab. Each tab is added only when its view model reports the page available.
 * UpdatePages rebuilds both view models and all tabs from scratch and then selects the first tab.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;

namespace Talrerio.SBConnect2.AE9.ViewModels.Audio
{
    public class AudioPageViewModel : ProductPageContainerViewModel
    {
        #region Public Fields
        public SpeakerConfigViewModel SpeakerConfigPage;
        #endregion

        #region Private declarations
        private TabItem SpeakerConfigTabItem;
        private DigitalPageViewModel DigitalPage = null;
        private TabItem DigitalTabItem;
        #endregion

        #region Constructors
        public AudioPageViewModel(Device device)
            : base(device)
        {
            UpdatePages();
        }
        #endregion

        #region Main Public Methods
        public void UpdatePages()
        {
            // Rebuilding from empty keeps a second call from adding duplicate tabs.
            Tabs.Clear();
            // Speaker Config
            SpeakerConfigPage = new SpeakerConfigViewModel(base.device);
            if (SpeakerConfigPage.IsPageAvailable)
            {
                SpeakerConfigTabItem = new TabItem("resSpkHpTitle", SpeakerConfigPage);
                Tabs.Add(SpeakerConfigTabItem);
            }

            //Digital Filter
            if (DigitalPage != null)
                DigitalPage.DigitalVM?.OnDestroy();
            // The old page's DigitalVM has just been torn down, so only the fresh instance stays
            // live.
            DigitalPage = new DigitalPageViewModel(base.device);
            if (DigitalPage.IsPageAvailable)
            {
                DigitalTabItem = new TabItem("resDigitalTitle", DigitalPage);
                Tabs.Add(DigitalTabItem);
            }

            // Needs at least one page to have been added. The speaker config tab, when present, is
            // the one selected.
            SelectedTab = Tabs[0];
        }
        #endregion
    }
}
