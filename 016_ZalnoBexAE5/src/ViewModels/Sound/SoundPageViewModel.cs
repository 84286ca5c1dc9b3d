/*
 * Builds the Sound section as a tab container over six child pages and shows the name of the
 * device's active profile. Every child page is always created. Whether the audio position feature
 * exists decides which scout page is used and what its tab title is. Tabs are built in
 * InitializePages and rebuilt from scratch on each child page event, on the dispatcher captured at
 * construction, in a fixed order: Reality3D, EQ, acoustic engine, scout, environment, DAC filter.
 * The profile name is fetched as a resource string keyed by the active profile id, at start and on
 * each active profile change.
 */
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.ViewModels.Equalizer;
using ZalnoBex.MB.ViewModels.Sound;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace ZalnoBex.AE5.ViewModels.Sound
{
    public class SoundPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Typed as the base page so either scout variant fits; scoutResourceId keeps the matching
        /// title for rebuilds.
        /// </summary>
        protected ProductPageViewModel scoutPage;
        protected string scoutResourceId;
        protected AcousticEnginePageViewModel acousticPage;
        protected EqPageViewModel eqPage;
        protected Reality3DPageViewModel reality3dPage;
        protected EnvironmentPageViewModel environmentPage;
        protected DACFilterViewModel filterPage;
        protected TabItem selectedTab;
        protected ProfileManager profileManager;
        protected string currentProfile;

        public string CurrentProfile
        {
            get { return currentProfile; }
            set
            {
                currentProfile = value;
                RaisePropertyChanged(() => CurrentProfile);
            }
        }
        protected Lazy<ObservableCollection<TabItem>> tabs = new Lazy<ObservableCollection<TabItem>>();
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public SoundPageViewModel(Device device) : base(device)
        {
            this.device = device;
            InitializePages();
            InitProfileManager(device);
        }

        protected virtual void InitProfileManager(Device device)
        {
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);

            //No Map ProfileId, but just use a resource Prefix to get Name.
            if (profileManager != null)
            {
                profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
            }
            // The active profile id itself is the resource key: an id "X" shows the string stored
            // under "X". Without a profile manager, null is passed as the key and no change
            // handler is attached.
            CurrentProfile = Utility.GetResourceString(profileManager?.GetActiveProfileId());
        }

        public virtual void InitializePages()
        {
            // With the audio position feature, the Scout2 page and "resScout2Title" are used;
            // otherwise the scout mode page and "resScoutModeUpperCase".
            if (DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AudioPositionFeatureId",
                    Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender) != null)
            {
                scoutPage = new Scout2PageViewModel(device);
                scoutResourceId = "resScout2Title";
            }
            else
            {
                scoutPage = new ScoutModePageViewModel(device);
                scoutResourceId = "resScoutModeUpperCase";
            }
            acousticPage = new AcousticEnginePageViewModel(device);
            eqPage = new EqPageViewModel(device);
            reality3dPage = new Reality3DPageViewModel(device);
            environmentPage = new EnvironmentPageViewModel(device);
            filterPage = new DACFilterViewModel(device);

            // All six children are subscribed, so an availability change in any of them rebuilds
            // the tab list.
            scoutPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            acousticPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            eqPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            reality3dPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            environmentPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            filterPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;


            // Cleared first so a repeat call of this public virtual method does not duplicate
            // tabs.
            Tabs.Clear();
            if (reality3dPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resReality3DTitle", reality3dPage));
            }
            if (eqPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resEQUpperCase", eqPage));
            }
            if (acousticPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resAcEngineUpperCase", acousticPage));
            }
            if (scoutPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem(scoutResourceId, scoutPage));
            }
            if (environmentPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("EAXEnvironmentFeatureTitle", environmentPage));
            }
            if (filterPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("DACFilterTitle", filterPage));
            }
            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
            // Set directly at construction without raising a page event; later changes go through
            // the rebuild, which reports transitions upward.
            IsPageAvailable = Tabs.Count > 0;
        }

        /// <summary>
        /// Re-adds tabs in the same order as InitializePages, so order stays fixed whichever child
        /// fired. The selection is reset to the first tab on every event.
        /// </summary>
        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                Tabs.Clear();
                if (reality3dPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resReality3DTitle", reality3dPage));
                }
                if (eqPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resEQUpperCase", eqPage));
                }
                if (acousticPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resAcEngineUpperCase", acousticPage));
                }
                if (scoutPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem(scoutResourceId, scoutPage));
                }
                if (environmentPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("EAXEnvironmentFeatureTitle", environmentPage));
                }
                if (filterPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("DACFilterTitle", filterPage));
                }
                if (Tabs.Count > 0)
                {
                    SelectedTab = Tabs[0];
                }
                var pageAvailable = Tabs.Count > 0;
                // The parent hears only transitions between some tabs and none, reported under
                // "resSound".
                if (IsPageAvailable != pageAvailable)
                {
                    IsPageAvailable = pageAvailable;
                    var eventType = pageAvailable
                        ? ProductPageViewModelEventType.PageAvailable
                        : ProductPageViewModelEventType.PageUnavailable;

                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSound"));
                }

                RaisePropertyChanged(() => Tabs);
            }, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// The argument is not read; the active id is fetched again from the profile manager and
        /// looked up as a resource key.
        /// </summary>
        protected void ActiveProfileChangedHandler(string Id)
        {
            CurrentProfile = Utility.GetResourceString(profileManager?.GetActiveProfileId());
        }
    }

}
