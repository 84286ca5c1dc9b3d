/*
 * A DAC filter selection page backed by an aggregated enumerable device feature. Setup enumerates
 * the raw filter ids the device offers and maps each through DACFilterToIDDict to a resource
 * suffix. It skips unknown ids and the non-oversampling filter, and fills three lists whose
 * indexes line up: supportedDACFilters, FiltersName and FilterItems. SelectedDACFilterIndex
 * indexes all three. Setting it writes the matching raw id to the device and sends an analytics
 * event, while feature toggles from the device re-read the index. Endpoint selection changes
 * rebuild everything on the captured dispatcher and raise a visibility event when availability
 * flips.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    public class BaseFiltersPageViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        protected AggregatedEnumerableFeature aggregatedDACFilterFeature;
        /// <summary>
        /// -1 means nothing is selected, which includes the case where the device's current filter
        /// is not in supportedDACFilters.
        /// </summary>
        protected int selectedDACFilterIndex = -1;
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        private const string DACFilterNamePrefix = "resDACFilter";
        private const string DACFilterImagePrefix = "ImageDACFilter";
        private const string AE7DACFilterImagePrefix = "ImageAE7DACFilter";

        /// <summary>
        /// Maps each raw device filter id to the suffix used for resource keys and analytics
        /// labels. An id that is not listed throws KeyNotFoundException on lookup.
        /// </summary>
        private readonly Dictionary<UInt32, String> DACFilterToIDDict = new Dictionary<UInt32, String>()
        {
            {0, "FastRolloff"},
            {1, "SlowRolloff"},
            {2, "MinimumPhase"},
            {3, "FastRolloffMinimumPhase"},
            {4, "SlowRolloffMinimumPhase"},
            {5, "NonOverSampling"},
            {6, "FastRolloffLinearPhase"},
            {7, "SlowRolloffLinearPhase"},
            {8, "ApodizingFastRolloff"},
            {9, "HybridFastRolloff"},
            {10, "BrickWall"}
        };

        /// <summary>
        /// The kept filters in display order; index i here matches index i in FiltersName and
        /// FilterItems.
        /// </summary>
        private List<DACFilter> supportedDACFilters = new List<DACFilter>();

        public BaseFiltersPageViewModel(Device device) : base(device)
        {
            Init();
        }

        private void Init()
        {
            // Setup dereferences aggregatedDACFilterFeature, so it runs only when the feature was
            // found.
            if (InitFilterFeature())
            {
                InitializeSetupDACFilter();
            }
        }

        private Boolean InitFilterFeature()
        {
            // Fresh lists replace the old ones, so views still bound to the previous lists stop
            // receiving updates.
            FiltersName = new List<string>();
            FilterItems = new List<FilterItemViewModel>();
            try
            {
                if (aggregatedDACFilterFeature != null)
                {
                    // Unsubscribes from the previous feature before replacing it, so repeated
                    // calls do not stack OnFilterChanged handlers.
                    aggregatedDACFilterFeature.FeatureToggledHandler -= OnFilterChanged;
                }

                aggregatedDACFilterFeature = DeviceEndpointSelectionService.Instance.GetAggregatedEnumerableFeature(device, "DACFilterEnumerableFeatureId", EDataFlow.Render);
                if (aggregatedDACFilterFeature != null)
                {
                    aggregatedDACFilterFeature.FeatureToggledHandler += OnFilterChanged;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(string.Format("Exception occurred when trying to InitializeFeatures, exception is {0}", ex));
            }
            return aggregatedDACFilterFeature != null;
        }

        protected virtual Boolean InitializeSetupDACFilter()
        {
            FiltersName.Clear();
            FilterItems.Clear();
            supportedDACFilters.Clear();
            List<EnumerableData<UInt32>> datas = aggregatedDACFilterFeature.EnumerateList<UInt32>("DACFilterEnumerableFeatureId");
            // Example: device ids [0, 5, 2]. 0 is added as FastRolloff, 5 maps to NonOverSampling
            // and is skipped, and 2 is added as MinimumPhase. The result is two entries at indexes
            // 0 and 1.
            for (int i = 0; i < datas.Count; i++)
            {
                try
                {
                    String resourceName = DACFilterToIDDict[datas[i].Data];
                    //hide non over sampling
                    if(resourceName == "NonOverSampling")
                    {
                        continue;
                    }
                    // The id is added only after its dictionary lookup succeeded, so an unknown id
                    // leaves all three lists untouched.
                    supportedDACFilters.Add((DACFilter)datas[i].Data);
                    InitFilterNamesAndImages(resourceName);
                }
                catch
                {
                    // Reached for ids missing from DACFilterToIDDict, e.g. 11; the loop continues
                    // with the next id.
                    Logger.Warn(string.Format("DACFilter not supported by app {0}", datas[i].Data));
                }
            }

            bool isAvalibel = supportedDACFilters.Count > 0;
            RaisePropertyChanged(() => this.FiltersName);
            if (isAvalibel)
            {
                // The current device filter is read only when at least one filter was kept;
                // otherwise the index keeps its old value.
                RefreshDACFilter();
            }
            return isAvalibel;
        }

        public int SelectedDACFilterIndex
        {
            get
            {
                return selectedDACFilterIndex;
            }
            set
            {
                // Negative values, such as the -1 a list control reports when its items are
                // cleared, are ignored. Repeating the same index is ignored too, which avoids
                // redundant device writes.
                if(value >=0 && value != selectedDACFilterIndex)
                {
                    selectedDACFilterIndex = value;
                    DACFilterChanged();
                }
            }
        }

        public List<string> FiltersName { get; set; }
        public List<FilterItemViewModel> FilterItems { get; set; }
        public virtual bool IsShowFitlerInfo => true;

        protected virtual void DACFilterChanged()
        {
            if (!ValidateDACFilterChange(selectedDACFilterIndex))
                return;

            // Writes the raw filter id, not the list index; in the [0, 5, 2] example, index 1
            // writes 2.
            aggregatedDACFilterFeature.SetIndex("DACFilterEnumerableFeatureId", (uint)supportedDACFilters[selectedDACFilterIndex]);

            DACFilter selectFilter = supportedDACFilters[selectedDACFilterIndex];
            // The analytics label is the resource suffix, e.g. "MinimumPhase".
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", DACFilterToIDDict[(uint)selectFilter], 0);
        }

        protected virtual void RefreshDACFilter()
        {
            DACFilter dacFilter = (DACFilter)aggregatedDACFilterFeature.GetIndex("DACFilterEnumerableFeatureId");
            // Yields -1 when the device's current filter was hidden or unknown during setup.
            selectedDACFilterIndex = supportedDACFilters.FindIndex(p => p == dacFilter);

            // The field is set directly rather than through the setter, so refreshing from the
            // device never writes back to it.
            RaisePropertyChanged(() => this.SelectedDACFilterIndex);
        }

        private Boolean ValidateDACFilterChange(Int32 selectedIndex)
        {
            if(supportedDACFilters == null || supportedDACFilters.Count == 0)
            {
                return false;
            }

            if(selectedIndex >=0 && selectedIndex < supportedDACFilters.Count)
            {
                return true;
            }

            return false;
        }

        protected override void OnUILanguageChanged()
        {

            // Rebuilds the localized names from supportedDACFilters in the same order, so the
            // current selected index still points at the same filter.
            FiltersName = new List<string>();
            FilterItems = new List<FilterItemViewModel>();
            for(int i =0;i< supportedDACFilters.Count;i++)
            {
                String resourceName = DACFilterToIDDict[(uint)supportedDACFilters[i]];
                InitFilterNamesAndImages(resourceName);
            }
            RaisePropertyChanged(() => this.FiltersName);
            RaisePropertyChanged(() => this.FilterItems);
            RaisePropertyChanged(() => this.SelectedDACFilterIndex);
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.BeginInvoke(() =>
            {
                Logger.Debug("FiltersPageViewModel OnSelectedEndpointsChanged start");
                bool isPageAvailable = false;
                // Setup runs only when a feature is present; otherwise the page is reported
                // unavailable.
                if (InitFilterFeature())
                {
                    isPageAvailable = InitializeSetupDACFilter();
                }

                if (IsPageAvailable != isPageAvailable)
                {
                    IsPageAvailable = isPageAvailable;
                    ProductPageViewModelEventType availiblityChangedEvent = isPageAvailable ? ProductPageViewModelEventType.Visible : ProductPageViewModelEventType.Invisible;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(availiblityChangedEvent, "resScoutModeUpperCase"));
                }

                Logger.Debug("FiltersPageViewModel OnSelectedEndpointsChanged done");

            }, DispatcherPriority.DataBind);
        }

        protected void InitFilterNamesAndImages(string resourceName)
        {
            // Example: "MinimumPhase" gives the name key "resDACFilterMinimumPhase" and the image
            // key "ImageDACFilterMinimumPhase", or "ImageAE7DACFilterMinimumPhase" for the
            // alternate image set.
            string filterName = Utility.GetLocalizedValue<string>(DACFilterNamePrefix + resourceName);
            FiltersName.Add(filterName);

            String prefix = GetFilterImagePrefix();
            FilterItemViewModel item = new FilterItemViewModel(prefix + resourceName, filterName);
            FilterItems.Add(item);
        }

        protected virtual String GetFilterImagePrefix()
        {
            // Three device names share the alternate image prefix; every other device uses the
            // default one.
            return (device.DeviceName == "AE7" || device.DeviceName == "AE5" || device.DeviceName == "AE5Plus") ? AE7DACFilterImagePrefix : DACFilterImagePrefix;
        }

        protected virtual void OnFilterChanged(object parameters)
        {
            // Only the selected index is re-read; the filter list itself is not rebuilt.
            RefreshDACFilter();
        }
    }
}
