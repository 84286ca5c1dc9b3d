/*
 * Hosts the voice settings tabs and the multiplex input picker for one device. InitPages builds
 * the microphone and more pages, and AddTabs turns the available ones into tabs; when either page
 * raises an event, the tabs are rebuilt on the captured dispatcher and a change in overall
 * availability is reported upward. InitializeMultiplexInput fills checkable items from the
 * device's input feature, each item's index being its list position; the feature's toggle event
 * re-checks items, and choosing an item writes its index back and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Threading;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using log4net;

namespace Talrerio.SBConnect2.AE9.ViewModels.Voice
{
    public class VoiceSettingsPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// Captured at construction, so the object must be built on the UI thread for BeginInvoke
        /// below to run work there.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public RelayCommand MultipleInputButtonCommand { get; set; }

        public MicrophonePageViewModel microphoneViewModel;

        public MorePageViewModel moreViewModel;

        /// <summary>
        /// Created on first read through the Lazy field; later reads return the same collection,
        /// which the methods here clear and refill rather than replace.
        /// </summary>
        public ObservableCollection<MultiplexInputItemViewModel> MultiplexInputViewModels
        {
            get
            {
                return lazyMultiplexInputViewModels.Value;
            }
        }

        /// <summary>
        /// Maps each input to the suffix of its resource key, e.g. MultiplexInput0 gives
        /// "resMultiplexInputMic"; two pairs of inputs share a suffix and so share a label.
        /// </summary>
        private readonly Dictionary<etMultiplexInputs, string> multiplexInputToResDict = new Dictionary<etMultiplexInputs, string>()
        {
            { etMultiplexInputs.MultiplexInput3, "LineIn" },
            { etMultiplexInputs.MultiplexInput0, "Mic" },
            { etMultiplexInputs.MultiplexInput1, "FrontAux"},
            { etMultiplexInputs.MultiplexInput2, "FrontMic"},
            { etMultiplexInputs.RealTimeLineIn, "LineIn" },
            { etMultiplexInputs.RealTimeMic, "Mic" },
        };

        private List<etMultiplexInputs> multiplexInputs = new List<etMultiplexInputs>();

        private AggregatedMultiplexInputFeature aggregatedMultiplexInputFeature = null;

        private Lazy<ObservableCollection<MultiplexInputItemViewModel>> lazyMultiplexInputViewModels = new Lazy<ObservableCollection<MultiplexInputItemViewModel>>();

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string MultiplexInputDisplayPrefix = "resMultiplexInput";

        /// <summary>
        /// While a tab is selected, every read of this getter sends an analytics view named by
        /// device and the tab key's English text.
        /// </summary>
        public override TabItem SelectedTab
        {
            get
            {
                if (selectedTab != null)
                {
                    GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + @"\" + Utility.GetEnglishString(selectedTab.Key, ""));
                } 
                return selectedTab;                
            }
            set
            {
                if (selectedTab != value)
                {
                    // Leaving the microphone tab stops any voice test running on it.
                    if (selectedTab?.Content as MicrophonePageViewModel != null)
                    {
                        ((MicrophonePageViewModel)selectedTab.Content).IsVoiceTesting = false;
                    }
                    selectedTab = value;
                    RaisePropertyChanged(() => this.SelectedTab);
                }
            }
        }

        public bool IsMultiplexInputAvailable
        {
            get
            {
                // False until a feature is found that reports at least one input.
                return aggregatedMultiplexInputFeature != null && multiplexInputs.Count > 0;
            }
        }

        public bool IsPopUpOpen { get; set; }

        public VoiceSettingsPageViewModel(Device device)
            : base(device)
        {
            InitPages();
            InitializeMultiplexInput();
            IsPopUpOpen = false;
            MultipleInputButtonCommand = new RelayCommand(MultipleInputButton);
        }

        public void InitPages()
        {
            // Detaches the previous pages' handlers and destroys the old microphone content first,
            // so a repeated call leaves no stale subscriptions.
            if (microphoneViewModel != null)
            {                
                microphoneViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
                microphoneViewModel.MicVM?.OnDestroy();
            }
            if (moreViewModel != null)
            {              
                moreViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
            }
            
            microphoneViewModel = new MicrophonePageViewModel(device);
            moreViewModel = new MorePageViewModel(device);
            // For the device name checked here, the microphone page is neither listened to nor
            // added as a tab.
            if (device.DeviceName != "AE9PE")
            {
                microphoneViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            }
            
            if (moreViewModel.IsPageAvailable)
            {
                moreViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            }

            IsPageAvailable = AddTabs() > 0;
        }

        /// <summary>
        /// Rebuilds Tabs from scratch and reselects the first tab on every call; returns 0, 1 or 2.
        /// </summary>
        protected int AddTabs()
        {
            Tabs.Clear();

            if (microphoneViewModel != null && device.DeviceName != "AE9PE")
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

        private void InitializeMultiplexInput()
        {
            // Clears and unsubscribes old items and detaches from the previous feature before
            // looking it up again, so repeated calls do not double handlers.
            CleanUpMultiplexInputViewModels();

            if (aggregatedMultiplexInputFeature != null)
            {
                aggregatedMultiplexInputFeature.FeatureToggledHandler -= OnMultiplexInputChanged;
            }
            aggregatedMultiplexInputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedMultiplexInputFeature(device);
            if (aggregatedMultiplexInputFeature != null)
            {
                aggregatedMultiplexInputFeature.FeatureToggledHandler += OnMultiplexInputChanged;
            }

            // With no feature the item list stays empty and multiplexInputs keeps its earlier
            // contents.
            if (aggregatedMultiplexInputFeature == null)
            {
                return;
            }

            multiplexInputs.Clear();
            multiplexInputs = aggregatedMultiplexInputFeature.EnumMultiplexInput();
            // The current value is compared with list positions: for an enumerated list
            // [MultiplexInput0, MultiplexInput2] and a current value of 1, the second item,
            // labelled from resMultiplexInputFrontMic, starts checked.
            int curValue = aggregatedMultiplexInputFeature.GetMultiplexInput();
            for (int i = 0; i < multiplexInputs.Count; i++)
            {
                MultiplexInputItemViewModel inputItemVM = new MultiplexInputItemViewModel();
                string name = Utility.GetLocalizedValue<string>($"{MultiplexInputDisplayPrefix}{multiplexInputToResDict[multiplexInputs[i]]}");
                inputItemVM.Init(i, name, i == curValue);
                inputItemVM.UpdateItemChangedHandler += OnInputItemSelectedChanged;
                MultiplexInputViewModels.Add(inputItemVM);
            }
        }

        /// <summary>
        /// Checks the item whose Index equals the feature's current value and unchecks the rest; a
        /// value matching no index leaves every item unchecked.
        /// </summary>
        private void OnMultiplexInputChanged(object parameters)
        {
            int curValue = aggregatedMultiplexInputFeature.GetMultiplexInput();
            foreach (var item in MultiplexInputViewModels)
            {
                if (item.Index == curValue)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The item's list position goes straight to the feature; then the popup is closed and the
        /// view notified.
        /// </summary>
        private void OnInputItemSelectedChanged(int index)
        {
            aggregatedMultiplexInputFeature.SetMultiplexInput(index);
            IsPopUpOpen = false;
            RaisePropertyChanged(() => IsPopUpOpen);
        }

        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            // Queued at DataBind priority on the dispatcher captured at construction, so the tab
            // rebuild runs on that thread whichever thread raised the event.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                bool isPageAvailableCurrently = AddTabs() > 0;
                // The resSetup event upward is raised only when availability flips, as
                // FEATURE_AVAILABLE or FEATURE_UNAVAILABLE by the new state.
                if (IsPageAvailable != isPageAvailableCurrently)
                {
                    IsPageAvailable = isPageAvailableCurrently;
                    ProductPageViewModelEventType pageEventType =
                        isPageAvailableCurrently ? ProductPageViewModelEventType.FEATURE_AVAILABLE : ProductPageViewModelEventType.FEATURE_UNAVAILABLE;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(pageEventType, "resSetup"));
                }
                RaisePropertyChanged(() => Tabs);
                // Once no tab is available the multiplex items are dropped too; multiplexInputs is
                // kept.
                if (!IsPageAvailable)
                {
                    CleanUpMultiplexInputViewModels();
                }
            }), DispatcherPriority.DataBind);
        }

        private void MultipleInputButton()
        {
            IsPopUpOpen = true;
            RaisePropertyChanged(() => IsPopUpOpen);
        }

        /// <summary>
        /// Relabels existing items in place, in the order of multiplexInputs; the item list is empty
        /// after a clean-up while multiplexInputs is kept.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            // Item i is relabelled from entry i of multiplexInputs, the same pairing
            // InitializeMultiplexInput creates.
            for (int i = 0; i < multiplexInputs.Count && i < MultiplexInputViewModels.Count; i++)
            {
                string name = Utility.GetLocalizedValue<string>($"{MultiplexInputDisplayPrefix}{multiplexInputToResDict[multiplexInputs[i]]}");
                MultiplexInputViewModels[i].Name = name;
            }
        }

        public void CleanUpMultiplexInputViewModels()
        {
            // Each item is unsubscribed before the clear so dropped items no longer call
            // OnInputItemSelectedChanged.
            foreach (MultiplexInputItemViewModel viewModel in MultiplexInputViewModels)
            {
                if (viewModel != null)
                {
                    viewModel.UpdateItemChangedHandler -= OnInputItemSelectedChanged;
                }
            }
            MultiplexInputViewModels.Clear();
        }
    }
}
