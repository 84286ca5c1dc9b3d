/*
 * Hosts the voice tabs for a device. It builds a clarity page and a morph page, and adds a tab for
 * each one that reports itself available. It then selects the first tab and keeps the localized
 * name of the active profile current. When a child page reports an availability change, the tabs
 * are rebuilt on the dispatcher thread. If the container's own availability flips, that is
 * forwarded upward as a "resVoice" event.
 */
using System.Windows.Threading;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.MB.Utilities;

using Talrerio.Platform.Profiles;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.MB.ViewModels.Voice
{
    public class VoicePageViewModel : ProductPageContainerViewModel
    {
        protected VoiceClarityPageViewModel clarityPage;
        protected VoiceMorphPageViewModel morphPage;
        protected ProfileManager profileManager;
        private string currentProfile;

        public override TabItem SelectedTab
        {
            get
            {
                // An analytics view is sent on every read of the getter, including reads made by
                // bindings. It is built from the device name and the localized tab title.
                if (selectedTab != null)
                {
                    GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + "\\" + Utility.GetResourceString(selectedTab.Key));
                }
                return selectedTab;
            }
            set
            {
                if (selectedTab != value)
                {
                    // This is a work around for the async pattern:
                    // When user switches to voice morph tab, we call start test in morph page async.
                    // When user switches to another tab, we call stop test.
                    // But sometimes the stop test occurs before start test, therefore the test is always on.
                    // To fix this, we stop test before switching tabs.

                    if (selectedTab?.Content is VoiceMorphPageViewModel)
                    {
                        ((VoiceMorphPageViewModel)selectedTab.Content).IsVoiceTesting = false;
                    }

                    selectedTab = value;
                    RaisePropertyChanged(() => SelectedTab);
                }
            }
        }

        public string CurrentProfile
        {
            get
            {
                return currentProfile;
            }

            set
            {
                currentProfile = value;
                RaisePropertyChanged(() => CurrentProfile);
            }
        }

        /// <summary>
        /// Captured on the thread that builds this container. It is used to rebuild tabs when child
        /// events arrive.
        /// </summary>
        protected new readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public VoicePageViewModel(Device device) : base(device)
        {
            // Pages are built before the profile manager is set up. Both use this device.
            this.device = device;

            InitializePages();
            InitProfileManager(device);
        }

        protected virtual void InitProfileManager(Device device)
        {
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
            if (profileManager != null)
            {
                // Updates CurrentProfile when the active profile changes. If there is no manager,
                // the name is read once and never updated.
                profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
            }

            CurrentProfile = Utility.GetResourceString(profileManager?.GetActiveProfileId());
        }

        public virtual void InitializePages()
        {
            // Tabs are cleared first, so calling this again does not add duplicate tabs.
            Tabs.Clear();

            clarityPage = new VoiceClarityPageViewModel(device);
            morphPage = new VoiceMorphPageViewModel(device);

            clarityPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            morphPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;

            // Clarity is added before morph, so when both are available, clarity is selected. If
            // only morph is available, it becomes the single, selected tab.
            if (clarityPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resClarityUpperCase", clarityPage));
            }

            if (morphPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resVoiceMorphUpperCase", morphPage));
            }

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }

            IsPageAvailable = Tabs.Count > 0;
        }

        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                ProductPageViewModelEventType eventType = args.EventType;
                // The tab list is rebuilt from the children's current availability. Selection
                // resets to the first tab, and leaving the morph tab this way also stops its voice
                // test.
                Tabs.Clear();

                if (clarityPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resClarityUpperCase", clarityPage));
                }

                if (morphPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resVoiceMorphUpperCase", morphPage));
                }

                if (Tabs.Count > 0)
                {
                    SelectedTab = Tabs[0];
                }

                var available = Tabs.Count > 0;

                // Only a change in this container's own availability is passed on, so a child
                // flipping while the other stays available sends nothing upward.
                if (IsPageAvailable != available)
                {
                    IsPageAvailable = available;
                    ProductPageViewModelEventType eventTypeForVoice = available ? ProductPageViewModelEventType.Available : ProductPageViewModelEventType.UnAvailable;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventTypeForVoice, "resVoice"));
                }

                RaisePropertyChanged(() => Tabs);
            }, DispatcherPriority.DataBind);
        }

        protected void ActiveProfileChangedHandler(string Id)
        {
            // Reads the active profile id again from the manager instead of using the Id argument.
            CurrentProfile = Utility.GetResourceString(profileManager?.GetActiveProfileId());
        }
    }
}
