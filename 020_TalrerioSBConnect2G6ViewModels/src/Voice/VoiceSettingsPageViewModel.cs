/*
 * Builds the G6 voice settings container with up to two tabs, a microphone page and an "other
 * input" page, and rebuilds them when a child page raises an event. The G6 microphone page
 * overrides the base so that it is not a record-mux product, and it formats its disabled-test
 * message with the microphone endpoint name. InitPages tears down any previous children before
 * creating new ones and subscribes only to pages that are available. Child events are posted to
 * the dispatcher captured at construction, where the tabs and the availability flag are
 * recomputed.
 */
using System;
using System.Windows.Threading;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Voice;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SBConnect2.AE9.ViewModels.Voice;
using log4net;

namespace Talrerio.SBConnect2.G6.ViewModels.Voice
{
    public class G6MicrophonePageViewModel : MicrophonePageViewModel
    {
        public override bool IsRecordMuxProduct => false;

        public override string VoiceMorphTestDisabledInfo =>
            string.Format(Utility.GetLocalizedValue<string>("resVoiceMorphTestDisabledInfo"), MicVM.EndpointName);

        public G6MicrophonePageViewModel(Device device) : base(device)
        {

        }
    }

    public class VoiceSettingsPageViewModel : ProductPageContainerViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public G6MicrophonePageViewModel microphoneViewModel;
        public MorePageViewModel moreViewModel;
        /// <summary>
        /// Captured on the constructing thread, so event handling from other threads is posted back
        /// to that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        public VoiceSettingsPageViewModel(Device device) : base(device)
        {
            InitPages();
        }

        /// <summary>
        /// Old handlers are removed and the old microphone's MicVM is destroyed before new pages
        /// replace them, so stale pages stop triggering rebuilds.
        /// </summary>
        public void InitPages()
        {
            if (microphoneViewModel != null)
            {
                microphoneViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
                microphoneViewModel.MicVM?.OnDestroy();
            }
            if (moreViewModel != null)
                moreViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
            microphoneViewModel = new G6MicrophonePageViewModel(device);
            moreViewModel = new MorePageViewModel(device);
            if (microphoneViewModel.IsPageAvailable)
                microphoneViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            if (moreViewModel.IsPageAvailable)
                moreViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            // The container counts as available when at least one tab was added.
            IsPageAvailable = AddTabs() > 0;
        }

        protected int AddTabs()
        {
            Tabs.Clear();
            if (microphoneViewModel != null && microphoneViewModel.IsPageAvailable)
                Tabs.Add(new TabItem("resMicVolumeTitle", microphoneViewModel));
            if (moreViewModel != null && moreViewModel.IsPageAvailable)
                Tabs.Add(new TabItem("resOtherInput", moreViewModel));
            // With no tabs, SelectedTab is left as it was.
            if (Tabs.Count > 0) SelectedTab = Tabs[0];
            return Tabs.Count;
        }

        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                // The tabs are rebuilt on every child event, whatever its type.
                bool pageAvailable = AddTabs() > 0;
                // FEATURE_AVAILABLE or FEATURE_UNAVAILABLE is raised only when availability flips, not on every event.
                if (IsPageAvailable != pageAvailable)
                {
                    IsPageAvailable = pageAvailable;
                    var eventType = pageAvailable ? ProductPageViewModelEventType.FEATURE_AVAILABLE : ProductPageViewModelEventType.FEATURE_UNAVAILABLE;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }
                RaisePropertyChanged(() => Tabs);
            }), DispatcherPriority.DataBind);
        }

        public override TabItem SelectedTab
        {
            get
            {
                if (this.selectedTab != null)
                {
                    // Each read with a tab selected sends an analytics view named from the device
                    // name, a backslash and the tab key's English string.
                    GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + @"\" + Utility.GetEnglishString(this.selectedTab.Key, ""));
                }
                return this.selectedTab;
            }
            set
            {
                if (this.selectedTab!=value)
                {
                    // Leaving the microphone tab turns off its voice test before the new tab is
                    // stored.
                    if (this.selectedTab?.Content is G6MicrophonePageViewModel) ((G6MicrophonePageViewModel)selectedTab.Content).IsVoiceTesting = false;
                    selectedTab = value;
                    RaisePropertyChanged(() => SelectedTab);
                }
            }
        }
    }
}
