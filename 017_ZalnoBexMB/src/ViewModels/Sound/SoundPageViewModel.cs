/*
 * Builds the sound page's tabs from five sub-page view models for one device and rebuilds them
 * whenever any sub-page raises an event. Tabs follow a fixed order (Reality 3D, EQ, acoustic
 * engine, scout, environment) and appear only for sub-pages that report themselves available. The
 * first tab becomes selected, and the page is available only if at least one tab exists. It also
 * shows the active profile's localized name, taken from the pooled profile manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.ViewModels.Calibration;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using System.Windows.Threading;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class SoundPageViewModel : ProductPageContainerViewModel
    {
        protected ProductPageViewModel scoutPage;
        protected string scoutResourceId;
        protected AcousticEnginePageViewModel acousticPage;
        protected Equalizer.EqPageViewModel eqPage;
        protected Reality3DPageViewModel reality3dPage;
        protected EnvironmentPageViewModel environmentPage;
        protected TabItem selectedTab;
        protected Lazy<ObservableCollection<TabItem>> tabs = new Lazy<ObservableCollection<TabItem>>();
        /// <summary>
        /// Captured at construction, so sub-page events are handled on the thread that created this
        /// view model.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        
        protected ProfileManager profileManager;
        protected String currentProfile;
        
        public String CurrentProfile
        {
            get { return currentProfile; }
            set
            {
                currentProfile = value;
                RaisePropertyChanged(() => CurrentProfile);
            }
        }

        public SoundPageViewModel(Talrerio.Platform.Devices.Models.Device device)
            : base(device)
        {
            this.device = device;
            // Both setup steps are virtual, so a subclass can replace either one.
            this.InitializePages();
            this.InitProfileManager(device);
        }

        /// <summary>
        /// If the pool returns no manager, no handler is attached and the resource lookup receives
        /// a null id, with an empty string as its second argument.
        /// </summary>
        protected virtual void InitProfileManager(Device device)
        {
            this.profileManager = Talrerio.Platform.Profiles.ProfileManagerPool.Instance.GetProfileManager(device);
            if (this.profileManager != null)
            {
                this.profileManager.ActiveProfileChangedHandler += this.ActiveProfileChangedHandler;
            }
            this.CurrentProfile = Utility.GetResourceString(this.profileManager?.GetActiveProfileId(), "");
        }

        public virtual void InitializePages()
        {
            // The audio position feature decides the scout variant: with it, a Scout2 page and its
            // title are used; without it, the scout mode page is used.
            AggregatedFeature scoutFeature =
                DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AudioPositionFeatureId");
            
            if (scoutFeature != null)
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
            eqPage = new Equalizer.EqPageViewModel(device);
            reality3dPage = new Reality3DPageViewModel(device);
            environmentPage = new EnvironmentPageViewModel(device);

            // All five sub-pages report to one handler, which rebuilds the whole tab list whatever
            // the event type.
            scoutPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            acousticPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            eqPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            reality3dPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            environmentPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;

            // Clearing first means a repeated call starts from an empty list instead of appending
            // duplicate tabs.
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

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
            
            // Availability is set here without raising the parent event, unlike in the event
            // handler.
            IsPageAvailable = Tabs.Count > 0;
        }
        /// <summary>
        /// Repeats the tab construction on the existing sub-page objects, so the tabs follow their
        /// current IsPageAvailable values. For example, if only EQ becomes unavailable, the rebuilt
        /// list skips it and selection returns to the first tab. The parent is told only when
        /// overall availability flips, using the "resSound" resource.
        /// </summary>
        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.Invoke(new Action(() =>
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

                if (Tabs.Count > 0)
                {
                    SelectedTab = Tabs[0];
                }

                bool isPageAvaiable = Tabs.Count > 0;
                if (IsPageAvailable != isPageAvaiable)
                {
                    IsPageAvailable = isPageAvaiable;
                    ProductPageViewModelEventType type = isPageAvaiable ? 
                        ProductPageViewModelEventType.PAGE_AVAILABLE : 
                        ProductPageViewModelEventType.PAGE_NOT_AVAILABLE;
                    ProductPageViewModelEventOccurred(
                        this,
                        new ProductPageViewModelEvent(type, "resSound"));
                }

                // Raised after every rebuild, even when the tab set ended up the same.
                RaisePropertyChanged(() => Tabs);
            }), DispatcherPriority.DataBind);

        }

        /// <summary>
        /// Refreshes the displayed name by asking the profile manager for the active profile id.
        /// </summary>
        protected void ActiveProfileChangedHandler(String Id)
        {
            this.CurrentProfile = Utility.GetResourceString(this.profileManager?.GetActiveProfileId(), "");
        }
    }
}
