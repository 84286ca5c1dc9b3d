/*
 * Voice settings container that builds up to two tabs, microphone then more, from child page view
 * models and keeps its own availability in line with theirs. InitPages creates fresh children,
 * subscribes only those that are available, and lets AddTabs rebuild the tab list. Any later child
 * event rebuilds the tabs again on the dispatcher captured at construction. A Visible or Invisible
 * event is reported only when availability flips.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System;
using System.Reflection;
using System.Windows.Threading;

namespace Talrerio.SBConnect2.X3.ViewModels.Voice
{
    public class VoiceSettingsPageViewModel : ProductPageContainerViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The dispatcher is captured on the constructing thread, and child events are marshalled
        /// back to it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public override TabItem SelectedTab
        {
            get
            {
                if (selectedTab != null)
                {
                    // Every read with a tab selected sends an analytics view named from the device
                    // name, a backslash and the tab key's English text.
                    GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + "\\" + Utility.GetEnglishString(selectedTab.Key));
                }

                return selectedTab;
            }
                
            set
            {
                if (selectedTab != value)
                {
                    // Leaving the microphone tab stops any running voice test.
                    if (selectedTab?.Content is MicrophonePageViewModel microphonePageViewModel)
                    {
                        microphonePageViewModel.IsVoiceTesting = false;
                    }

                    selectedTab = value;
                    RaisePropertyChanged(() => SelectedTab);
                }
            }
        }

        public MicrophonePageViewModel microphoneViewModel;
        public MorePageViewModel moreViewModel;

        public VoiceSettingsPageViewModel(Device device) : base(device)
        {
            InitPages();
        }

        public void InitPages()
        {
            if (microphoneViewModel != null)
            {
                // The previous children are unsubscribed, and the old microphone's MicVM is
                // destroyed, before replacements are created.
                microphoneViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;

                microphoneViewModel.MicVM?.OnDestroy();
            }

            if (moreViewModel != null)
            {
                moreViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
            }

            microphoneViewModel = new MicrophonePageViewModel(device);
            moreViewModel = new MorePageViewModel(device);

            if (microphoneViewModel.IsPageAvailable)
            {
                // Unavailable children are not subscribed, so only pages available at creation can
                // trigger a later rebuild.
                microphoneViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            }

            if (moreViewModel.IsPageAvailable)
            {
                moreViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            }

            IsPageAvailable = AddTabs() > 0;
        }

        protected int AddTabs()
        {
            // Each rebuild creates new TabItem objects, so selecting Tabs[0] always passes the
            // setter's inequality check. If the microphone tab was selected, its voice test is
            // therefore stopped.
            Tabs.Clear();

            if (microphoneViewModel != null && microphoneViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resMicVolumeTitle", microphoneViewModel));
            }

            if (moreViewModel != null && moreViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resOtherInput", moreViewModel));
            }

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }

            return Tabs.Count;
        }

        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            // The callback runs at DataBind priority on the captured dispatcher, so the tab
            // collection is changed only on that thread.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                bool isAvailable = AddTabs() > 0;

                // The container's event uses the resSetup key and is sent only on a change. For
                // example, the tab count going from 1 to 0 sends Invisible once.
                if (IsPageAvailable != isAvailable)
                {
                    IsPageAvailable = isAvailable;
                    ProductPageViewModelEventType eventType = isAvailable ? ProductPageViewModelEventType.Visible : ProductPageViewModelEventType.Invisible;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }

                // Tabs is raised on every event, even when availability did not change, because
                // the list was rebuilt.
                RaisePropertyChanged(() => Tabs);
            }), DispatcherPriority.DataBind, null);
        }
    }
}
