/*
 * Builds the Audio page as a tab container over three sub-pages for one device: speaker config,
 * digital and headset. UpdatePages recreates all three in that order and ends in
 * UpdateHeadsetPage, which rebuilds the tab list and sets IsPageAvailable. Each page replacement
 * first detaches the old page's event handler, so a discarded page can no longer trigger rebuilds.
 * Any sub-page event rebuilds the tabs on the dispatcher captured at construction. An Added or
 * Removed event is passed upward only when overall availability flips.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using System;
using System.Windows.Threading;

namespace Talrerio.SBConnect2.X3.ViewModels.Audio
{
    public class AudioPageViewModel : ProductPageContainerViewModel
    {
        #region fields and properties

        private SpeakerConfigViewModel SpeakerConfigPage;
        private TabItem SpeakerConfigTabItem;
        private DigitalPageViewModel DigitalPage;
        private TabItem DigitalTabItem;
        private BaseHeadsetPageViewModel HeadsetPage;
        private TabItem HeadsetTabItem;
        /// <summary>
        /// Dispatcher.CurrentDispatcher belongs to the constructing thread, so sub-page events are
        /// marshalled to whichever thread created this view model.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        #endregion

        public AudioPageViewModel(Device device) : base(device)
        {
            UpdatePages();
        }

        /// <summary>
        /// The speaker page is replaced here and then the other two, so all three fields are
        /// non-null before AddTabs reads them inside UpdateHeadsetPage.
        /// </summary>
        public void UpdatePages()
        {
            if (SpeakerConfigPage != null)
            {
                SpeakerConfigPage.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
            }

            SpeakerConfigPage = new Audio.SpeakerConfigViewModel(device);
            SpeakerConfigPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;


            UpdateDigitalPage();
            UpdateHeadsetPage();
        }

        /// <summary>
        /// Destroys the old page's DigitalVM and swaps in a new page, but does not rebuild Tabs
        /// itself. A later UpdateHeadsetPage or sub-page event does that.
        /// </summary>
        public void UpdateDigitalPage()
        {
            if (DigitalPage != null)
            {
                if (DigitalPage.DigitalVM != null)
                    DigitalPage.DigitalVM.OnDestroy();

                DigitalPage.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
            }

            DigitalPage = new Audio.DigitalPageViewModel(device);
            DigitalPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
        }

        public void UpdateHeadsetPage()
        {
            if (HeadsetPage != null)
            {
                if (HeadsetPage.DigitalVM != null)
                    HeadsetPage.DigitalVM.OnDestroy();

                HeadsetPage.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
            }

            HeadsetPage = new BaseHeadsetPageViewModel(device);
            HeadsetPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;

            // Availability is assigned directly here, without the Added/Removed notification that
            // the event handler raises.
            IsPageAvailable = AddTabs() > 0;
        }

        /// <summary>
        /// Clears and re-adds tabs in a fixed order, always resetting the selection to the first
        /// tab. Returns the count, so 0 means no sub-page is available.
        /// </summary>
        private int AddTabs()
        {
            Tabs.Clear();
           
            if (SpeakerConfigPage.IsPageAvailable)
            {
                SpeakerConfigTabItem = new TabItem(@"resSpkHpTitle", SpeakerConfigPage);
                Tabs.Add(SpeakerConfigTabItem);
            }

            if (DigitalPage.IsPageAvailable)
            {
                DigitalTabItem = new TabItem(@"resDigitalTitle", DigitalPage);
                Tabs.Add(DigitalTabItem);
            }

            if (HeadsetPage.IsPageAvailable)
            {
                HeadsetTabItem = new TabItem(@"resHeadset", HeadsetPage);
                Tabs.Add(HeadsetTabItem);
            }

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }

            return Tabs.Count;
        }

        private void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                // Every sub-page event rebuilds the whole list, e.g. the digital page turning
                // unavailable leaves only the speaker and headset tabs.
                var pageAvailable = (AddTabs() > 0);
                if (IsPageAvailable != pageAvailable)
                {
                    IsPageAvailable = pageAvailable;
                    // Availability going from false to true reports Added, and from true to false
                    // reports Removed, both under the resPlaybackTitle key.
                    ProductPageViewModelEventType type = pageAvailable ? ProductPageViewModelEventType.Added :
                                                                      ProductPageViewModelEventType.Removed;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(type, "resPlaybackTitle"));
                }

                // Raised on every event, even when availability did not change, because the tab
                // set itself may have changed.
                RaisePropertyChanged(() => Tabs);
            }), DispatcherPriority.DataBind);
        }

    }
}
