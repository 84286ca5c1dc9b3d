/*
 * Setup page holding up to two tabs: speaker configuration, built only when the device has a
 * speaker config feature, and the mixer. AddTabs rebuilds the tab list from whichever child pages
 * report themselves available and selects the first tab. When either child raises a page event,
 * the rebuild is queued on the dispatcher, and a change in overall availability is passed up as a
 * PageAvailable or PageUnavailable event keyed resSetup.
 */
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Mixer;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.SXFiConnect.SX.ViewModels;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System;
using System.Windows.Threading;

namespace Talrerio.SXFiConnect.SX.ViewModels.Setup
{
    public class SetupPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Captured at construction, so it is the dispatcher of the thread that created the page;
        /// child events are handled on it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        CMDSpeakerConfigViewModel speakerConfigViewModel;
        ZalnoBex.UI.Framework.ViewModels.Mixer.MixerPageViewModel_MVVM mixerPageViewModel_MVVM;

        public SetupPageViewModel(Device device) : base(device)
        {
            if (DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device) != null)
            {
                speakerConfigViewModel = new CMDSpeakerConfigViewModel(device);
                speakerConfigViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            }

            mixerPageViewModel_MVVM = new MixerPageViewModel_MVVM(device);
            if (mixerPageViewModel_MVVM != null)
            {
                mixerPageViewModel_MVVM.Update();
                mixerPageViewModel_MVVM.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            }

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }

            // Availability is the tab count after the first rebuild, so zero tabs means the page
            // is unavailable.
            IsPageAvailable = AddTabs() > 0;
        }

        /// <summary>
        /// Clears and refills Tabs, so it can run repeatedly. Speaker config comes before the
        /// mixer; with both available, tab 0 is speaker config and becomes selected. Returns the
        /// number of tabs.
        /// </summary>
        protected int AddTabs()
        {
            Tabs.Clear();

            if (speakerConfigViewModel != null && speakerConfigViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resSpeakerConfigHeadphone", speakerConfigViewModel));
            }

            if (mixerPageViewModel_MVVM.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resMixerTitle", mixerPageViewModel_MVVM));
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
                Boolean newAvailable = (AddTabs() > 0);

                // The parent is notified only when availability flips, while Tabs is raised every
                // time because the list was rebuilt.
                if (IsPageAvailable != newAvailable)
                {
                    IsPageAvailable = newAvailable;
                    ProductPageViewModelEventType eventType = newAvailable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageUnavailable;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }

                RaisePropertyChanged(() => Tabs);
            }), DispatcherPriority.DataBind);
        }
    }

}
