/*
 * Lets the user pick the device's DAC filter from a list of cards. The filters the aggregated
 * feature enumerates are narrowed to those with an id in the dictionary, and a card is built from
 * app resources for each kept filter. supportedDACFilters and DACFilterViewModels grow together,
 * so card i is filter i. Device changes set SelectedDACFilterIndex through RefreshDACFilter. User
 * changes go through its setter, which writes the filter to the device and sends an analytics
 * event. When the selected endpoints change, setup is redone on the captured dispatcher, and the
 * page becomes unavailable when no feature or no supported filter remains.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;

using log4net;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace ZalnoBex.AE5.ViewModels.Sound
{
    public class DACFilterViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Property

        public ObservableCollection<DACFilterItemViewModel> DACFilterViewModels { get; set; } = new ObservableCollection<DACFilterItemViewModel>();

        /// <summary>
        /// -1 means no card is selected; this holds until RefreshDACFilter reads the device.
        /// </summary>
        private int selectedDACFilterIndex = -1;
        private AggregatedDACFilterFeature aggregatedDACFilterFeature;
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Runs parallel to DACFilterViewModels: entry i is the filter behind card i.
        /// </summary>
        private List<DACFilter> supportedDACFilters = new List<DACFilter>();

        /// <summary>
        /// Keys are DACFilter values cast to uint. The id is appended to the image and name
        /// resource prefixes and also used as the analytics label. For example, DACFilter_SlowRolloff gives
        /// "DACFilterImageSlowRolloff" and "resDACFilterSlowRolloff". A filter with no entry here
        /// is skipped.
        /// </summary>
        private readonly Dictionary<uint, string> DACFilterToIDDict = new Dictionary<uint, string>
        {
            {(uint)DACFilter.DACFilter_FastRolloff, "FastRolloff"},
            {(uint)DACFilter.DACFilter_SlowRolloff, "SlowRolloff"},
            {(uint)DACFilter.DACFilter_MinimumPhase, "MinimumPhase"}
            
        };

        private const string DACFilterBgColorResourcePrefix = "DACFilterBgColor";
        private const string DACFilterImageResourcePrefix = "DACFilterImage";
        private const string DACFilterNamePrefix = "resDACFilter";
        #endregion

        /// <summary>
        /// IsPageAvailable is set here only when the feature is found; otherwise it keeps the base
        /// class value.
        /// </summary>
        public DACFilterViewModel(Device device) : base(device)
        {
            if (device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0)
            {
                if (InitializeFeatures())
                {
                    IsPageAvailable = InitializeSetupDACFilter();
                }
            }
        }

        private bool InitializeFeatures()
        {
            try
            {
                // Detaching from the old feature before replacing it keeps a stale feature from
                // calling back. It also keeps repeated initialization from adding a second handler
                // to the same feature.
                if (aggregatedDACFilterFeature != null)
                {
                    aggregatedDACFilterFeature.FeatureToggledHandler -= OnDACFilterFeatureChange;
                }

                aggregatedDACFilterFeature = DeviceEndpointSelectionService.Instance.GetAggregatedDACFilterFeature(device);

                if (aggregatedDACFilterFeature != null)
                {
                    aggregatedDACFilterFeature.FeatureToggledHandler += OnDACFilterFeatureChange;
                }
            }
            catch (Exception e)
            {
                Logger.Warn(string.Format("Exception occurred when trying to InitializeFeatures, exception is {0}", e));
            }
            // True means a feature is present and OnDACFilterFeatureChange is attached to it.
            return (aggregatedDACFilterFeature != null);
        }

        private bool InitializeSetupDACFilter()
        {
            // Both lists are cleared together so a rerun after an endpoint change starts empty and
            // keeps them parallel.
            DACFilterViewModels.Clear();
            supportedDACFilters.Clear();

            var features = aggregatedDACFilterFeature.EnumDACFilter();

            for (int i = 0; i < features.Count; ++i)
            {
                try
                {
                    // A filter with no id throws here, and the catch skips it. supportedDACFilters
                    // is updated only after the card is built, so a failure in the id lookup or in
                    // resource loading leaves the filter out of both lists.
                    string id = DACFilterToIDDict[(uint)features[i]];

                    // Every card uses the same color resource name, so all cards share one
                    // background color. viewModelId keeps its default, so ConfigId is empty.
                    EnrichViewModels(DACFilterViewModels, DACFilterBgColorResourcePrefix, DACFilterImageResourcePrefix + id, DACFilterNamePrefix + id);

                    supportedDACFilters.Add(features[i]);

                }
                catch
                {
                    Logger.Warn(string.Format("SpeakerConfig not supported by app {0}", features[i]));
                }
            }

            var pageAvailable = (supportedDACFilters.Count > 0);

            RaisePropertyChanged(() => DACFilterViewModels);

            // The device selection is read only when at least one card exists.
            if (pageAvailable)
            {
                RefreshDACFilter();
            }
            return pageAvailable;
        }

        private void RefreshDACFilter()
        {
            // The device's filter value is looked up in supportedDACFilters, so the index is the
            // filter's position in the list, or -1 when the filter is not listed.
            selectedDACFilterIndex = supportedDACFilters.IndexOf((DACFilter)aggregatedDACFilterFeature.GetDACFilter());

            // Raises the change without going through the setter, so the value just read is not
            // written back to the device.
            RaisePropertyChanged(() => SelectedDACFilterIndex);
        }

        /// <summary>
        /// Callback for DAC filter feature state change.
        /// </summary>
        private void OnDACFilterFeatureChange(object parameters)
        {
            // The parameters are only logged; the current filter is read fresh from the device.
            Logger.Debug(string.Format("OnDACFilterFeatureChange {0}", parameters));
            RefreshDACFilter();
        }

        #region DAC Filter

        public int SelectedDACFilterIndex
        {
            get
            {
                return selectedDACFilterIndex;
            }
            set
            {
                // Negative values are ignored, so a -1 from the view, such as after the list is
                // cleared, never reaches the device.
                if (value >= 0 && value != selectedDACFilterIndex)
                {
                    selectedDACFilterIndex = value;
                    DACFilterChanged();
                }
            }
        }

        /// <summary>
        /// Checks the upper bound that the setter does not check. With two supported filters, index
        /// 2 is rejected.
        /// </summary>
        private bool ValidateDACFilterChange(int selectedIndex)
        {
            if (supportedDACFilters == null || supportedDACFilters.Count == 0)
            {
                return false;
            }

            if (selectedIndex < 0 || selectedIndex >= supportedDACFilters.Count)
            {
                return false;
            }

            return true;
        }

        private void DACFilterChanged()
        {
            if (!ValidateDACFilterChange(selectedDACFilterIndex))
            {
                return;
            }

            // The filter at the index is sent, the same mapping RefreshDACFilter reads back.
            aggregatedDACFilterFeature.SetDACFilter((uint)supportedDACFilters[selectedDACFilterIndex]);

            var selectedFilter = supportedDACFilters[selectedDACFilterIndex];

            // The label cannot be missing: a filter enters supportedDACFilters only after its
            // dictionary lookup succeeded. Choosing MinimumPhase sends "MinimumPhase".
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", DACFilterToIDDict[(uint)selectedFilter], 0);
        }

        #endregion

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Runs on the captured dispatcher because it changes the bound collection; Invoke
            // blocks until setup is redone.
            mainThreadDispatcher.Invoke(() =>
            {
                if (InitializeFeatures())
                {
                    IsPageAvailable = InitializeSetupDACFilter();
                }
                else
                {
                    // With no feature, both lists are emptied together and the page is hidden.
                    DACFilterViewModels.Clear();
                    supportedDACFilters.Clear();
                    IsPageAvailable = false;
                }

            }, DispatcherPriority.DataBind);
        }

        private void EnrichViewModels(ObservableCollection<DACFilterItemViewModel> viewModelList, string colorResourceName, string imageResourceName, string displayNameResourceName, string viewModelId = "")
        {
            // Unboxing to Color throws when the resource is not found; InitializeSetupDACFilter
            // catches that and skips the filter.
            var cardBgColor = (Color)Application.Current.TryFindResource(colorResourceName);
            var imageSource = (DrawingImage)new FindResource().Convert(imageResourceName, null, null, null);

            var name = Utility.GetResourceString(displayNameResourceName);

            var vm = new DACFilterItemViewModel(cardBgColor, imageSource, name);
            vm.ConfigId = viewModelId;

            viewModelList.Add(vm);
        }
    }

    /// <summary>
    /// Same shape as SpeakerConfigItemViewModel: only CardBgColor notifies, and EnrichViewModels
    /// leaves ConfigId empty.
    /// </summary>
    public class DACFilterItemViewModel : ViewModelBase
    {
        private Color cardBgColor;
        public Color CardBgColor
        {
            get { return cardBgColor; }
            set
            {
                cardBgColor = value;
                RaisePropertyChanged(() => CardBgColor);
            }
        }

        public ImageSource ImageSource { get; set; }

        public string Name { get; set; }

        public string ConfigId { get; set; }

        public DACFilterItemViewModel(Color cardBgColor, ImageSource imageSource, string name)
        {
            CardBgColor = cardBgColor;
            ImageSource = imageSource;
            Name = name;
        }
    }
}
