/*
 * Container for the sound feature. It shows a SuperXFi tab and an EQ tab, each only while its page
 * reports itself available, and tracks the active profile's display name. EqPage and
 * SXFiPageViewModel must be assigned before InitializePages is called. Events from those pages
 * rebuild the tabs on the dispatcher thread and tell the parent when this page's availability
 * changes. Profile changes reported by the profile manager refresh CurrentProfile.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset.Eq;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views;
using Talrerio.SuperXFi.CloudSDK;
using Talrerio.SXFiConnect.SX.ViewModels.Dashboard;
using Talrerio.SXFiConnect.SX.ViewModels.Equalizer;
using Talrerio.SXFiConnect.SX.Views.Sound;
using log4net;
using Newtonsoft.Json;

namespace Talrerio.SXFiConnect.SX.ViewModels.Sound
{
    /// <summary>
    /// Pairs a type label with head-profile cluster details; nothing in this file reads or builds
    /// it.
    /// </summary>
    public class HeadProfileData
    {
        public string Type { get; set; }

        public HeadProfileClusterInfoDetails Profile { get; set; }
    }

    /// <summary>
    ///     An implementation of ProductPageViewModel to display a page for Sound product feature.
    /// </summary>
    public class SoundPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Receives navigation requests forwarded from the SuperXFi page.
        /// </summary>
        public ProductPageNavigatingDelegate ProductPageNavigatingEventHandler;
        protected TabItem selectedTab;
        protected ProfileManager profileManager;

        protected string currentProfile;
        /// <summary>
        /// A null or empty value falls back to the active profile's raw Name when a manager exists.
        /// The change notification is raised in every case.
        /// </summary>
        public string CurrentProfile
        {
            get => currentProfile;
            set
            {
                currentProfile = value;
                // If current profile is empty, then look for other active profile.
                if (string.IsNullOrEmpty(currentProfile))
                {
                    var activeProfile = profileManager?.GetActiveProfile();
                    if (activeProfile != null)
                    {
                        currentProfile = activeProfile.Name;
                    }
                }
                RaisePropertyChanged(() => CurrentProfile);
            }
        }

        public EqPageViewModel EqPage { get; set; }

        public SuperXFiPageViewModel SXFiPageViewModel { get; set; }

        protected Lazy<ObservableCollection<TabItem>> tabs = new Lazy<ObservableCollection<TabItem>>();

        /// <summary>
        /// Captures the dispatcher of the constructing thread so later tab rebuilds can be
        /// marshalled back to it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public SoundPageViewModel(Device device) : base(device)
        {
            this.device = device;
            InitProfileManager(device);
        }


        protected virtual void InitProfileManager(Device device)
        {
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
            profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
            //Initial current profile
            CurrentProfile = (profileManager == null ? null : Utility.GetLocalizedValue<string>(profileManager.GetActiveProfileId()));
        }



        /// <summary>
        /// Each call adds another set of subscriptions to both pages. Tabs are added in fixed
        /// order, SuperXFi then EQ, and the first one present is selected. Example: SuperXFi
        /// unavailable and EQ available gives one EQ tab, selected, with IsPageAvailable true.
        /// </summary>
        public virtual void InitializePages()
        {
            SXFiPageViewModel.ProductPageNavigatingEventHandler += (gname, pname) =>
            {
                ProductPageNavigatingEventHandler?.Invoke(gname, pname);
            };
            SXFiPageViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            EqPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            Tabs.Clear();

            if (SXFiPageViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resSuperXFiTitle", SXFiPageViewModel));
            }

            if (EqPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resEQUpperCase", EqPage));
            }

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
            // Set here without raising a page event, unlike the rebuild in
            // OnProductPageViewModelEventArrived.
            this.IsPageAvailable = Tabs.Count > 0;
        }

        protected virtual void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            // The rebuild is queued at DataBind priority, so events raised on any thread change
            // Tabs only on the captured dispatcher.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Tabs.Clear();

                if (SXFiPageViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resSuperXFiTitle", SXFiPageViewModel));
                }

                if (EqPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resEQUpperCase", EqPage));
                }

                // When no tab remains, SelectedTab keeps its previous value.
                if (Tabs.Count > 0)
                {
                    SelectedTab = Tabs[0];
                }
                var isAvailable = Tabs.Count > 0;
                // The parent is told only on a transition. Example: both pages become unavailable,
                // Tabs empties, IsPageAvailable turns false and PageUnavailable is sent with
                // "resSound".
                if (this.IsPageAvailable != isAvailable)
                {
                    this.IsPageAvailable = isAvailable;
                    var eventType = isAvailable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageUnavailable;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSound"));
                }
                RaisePropertyChanged(() => Tabs);
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// The Id argument is ignored; the active id is read again from the manager.
        /// </summary>
        protected void ActiveProfileChangedHandler(string Id)
        {
            //When Profile Changed, update currentProfile
            CurrentProfile = (profileManager == null ? null : Utility.GetLocalizedValue<string>(profileManager.GetActiveProfileId()));
        }

    }
}
