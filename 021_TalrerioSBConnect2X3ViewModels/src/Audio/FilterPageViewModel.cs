/*
 * Maps the DAC filters the device reports onto the six filter codes this page knows and keeps the
 * known ones in supportedDACFilters, in device order. The UI selection is an index into that
 * filtered list, while the device expects an index into its own full list. DACFilterChanged and
 * RefreshDACFilter translate between the two by re-enumerating the device list and matching filter
 * codes. A language change rebuilds names and images from the stored list without querying the
 * device.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Audio;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;


namespace Talrerio.SBConnect2.X3.ViewModels.Audio
{
    public class FilterPageViewModel : BaseFiltersPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // X3 has different set of filters images. 
        private const string X3DACFilterImagePrefix = "ImageX3DACFilter";

        /// <summary>
        /// Always false for the X3 page.
        /// </summary>
        public override bool IsShowFitlerInfo
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Codes outside 1–6 make the indexer throw. InitializeSetupDACFilter catches and logs
        /// that, dropping the filter. The other lookups only see codes that already passed here.
        /// </summary>
        private readonly Dictionary<uint, string> DACFilterToIDDict = new Dictionary<uint, string>
        {
            {1u , "FastRolloffMinimumPhase"},
            {2u , "SlowRolloffMinimumPhase"},
            {3u , "NonOverSampling"},
            {4u , "FastRolloffLinearPhase"},
            {5u , "SlowRolloffLinearPhase"},
            {6u , "SuperSlowRolloff"},
        };

        /// <summary>
        /// Device order with unknown codes removed, e.g. device list [1, 7, 4] gives [1, 4], so UI
        /// index 1 means code 4 at device index 2.
        /// </summary>
        private List<CDCDACFilterEnumerableFeature.DACFilter> supportedDACFilters = new List<CDCDACFilterEnumerableFeature.DACFilter>();

        public FilterPageViewModel(Device device) : base(device) { }

        protected override bool InitializeSetupDACFilter()
        {
            // All three lists are emptied first so repeated initialization does not duplicate
            // entries.
            this.FiltersName.Clear();
            this.FilterItems.Clear();
            supportedDACFilters.Clear();
            //Fetch List of supported DACfilters  

            var RetListDACFilter = aggregatedDACFilterFeature.EnumerateList<ushort>("DACFilterEnumerableFeatureId"); 
          
            for (int i = 0; i < RetListDACFilter.Count; i++)
            {
                try
                {
                    var currentDACFilterString = (CDCDACFilterEnumerableFeature.DACFilter)RetListDACFilter[i].Data;
                    // The lookup runs before Add, so an unknown code throws before it can enter
                    // supportedDACFilters.
                    var currentString = DACFilterToIDDict[(uint)currentDACFilterString];

                    supportedDACFilters.Add((CDCDACFilterEnumerableFeature.DACFilter)RetListDACFilter[i].Data);
                    this.InitFilterNamesAndImages(currentString);
                }
                catch
                {
                    Logger.Warn($"DACFilter not supported by app {RetListDACFilter[i].Data}");
                }
            }

            bool availability = supportedDACFilters.Count > 0;

            RaisePropertyChanged(() => this.FiltersName);

            // The device's current filter is only read back when at least one filter is
            // selectable.
            if (availability)
            {
                this.RefreshDACFilter();
            }

            return availability;
        }

        protected override void DACFilterChanged()
        {
            
            if (!ValidateDACFilterChange(selectedDACFilterIndex))
                return;

            // The device takes the index into its own list, not the filter code.
            var deviceFilters = aggregatedDACFilterFeature.EnumerateList<ushort>("DACFilterEnumerableFeatureId");
            // With device list [1, 7, 4] and UI index 1, the code is 4, FindIndex returns 2, and 2
            // is written to the device.
            aggregatedDACFilterFeature.SetIndex("DACFilterEnumerableFeatureId", (uint)deviceFilters.FindIndex(d => d.Data == (ushort)supportedDACFilters[selectedDACFilterIndex]));

            var dacFilterType = supportedDACFilters[selectedDACFilterIndex];

            // The analytics label is the filter's name from DACFilterToIDDict.
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", DACFilterToIDDict[(uint)dacFilterType], 0);

        }

        protected override void RefreshDACFilter()
        {
            // will get index in the device's list, whose filter is then found in supportedDACFilters
            var deviceFilters = aggregatedDACFilterFeature.EnumerateList<ushort>("DACFilterEnumerableFeatureId");
            // The device index selects a code, and IndexOf maps it back. Device index 2 (code 4)
            // gives UI index 1, and an unsupported code such as 7 gives -1.
            selectedDACFilterIndex = supportedDACFilters.IndexOf((CDCDACFilterEnumerableFeature.DACFilter)deviceFilters.ElementAtOrDefault((int)aggregatedDACFilterFeature.GetIndex("DACFilterEnumerableFeatureId")).Data);
            RaisePropertyChanged(() => SelectedDACFilterIndex);
        }

        protected override string GetFilterImagePrefix()
        {
            return X3DACFilterImagePrefix;
        }

        protected override void OnUILanguageChanged()
        {
            // New list instances are assigned instead of cleared, then all three properties are
            // notified so bindings reload.
            this.FiltersName = new List<string>();
            this.FilterItems = new List<FilterItemViewModel>();

            for (int i = 0; i < supportedDACFilters.Count; i++)
            {
                var currentString = DACFilterToIDDict[(uint)supportedDACFilters[i]];
                this.InitFilterNamesAndImages(currentString);
            }
            RaisePropertyChanged(() => this.FiltersName);
            RaisePropertyChanged(() => this.FilterItems);
            RaisePropertyChanged(() => this.SelectedDACFilterIndex);
        }

        // validate whether the newly selected index is valid
        private bool ValidateDACFilterChange(int selectedIndex)
        {
            // controller might change dac setting, but those are not supported dac setting in app
            // not an error, but we will restore the dac setting back to the supported setting
            if (supportedDACFilters == null || supportedDACFilters.Count == 0)
            {
                return false;
            }

            // Rejects -1, which RefreshDACFilter produces when the device reports a filter this
            // page does not support.
            if (selectedIndex < 0 || selectedIndex >= supportedDACFilters.Count)
            {
                return false;
            }

            return true;
        }

        protected override void OnFilterChanged(object parameters)
        {
            // The event payload is expected to carry the new UI index. A null payload or a non-int
            // value falls back to re-reading the device.
            var index = ((IPropertyChangedEvent)parameters)?.GetValue();

            if (index is int)
            {
                // Only the field and its notification change here. Nothing is written to the
                // device.
                selectedDACFilterIndex = (int)index;
                RaisePropertyChanged(() => SelectedDACFilterIndex);
            }
            else
            {
                RefreshDACFilter();
            }

        }


    }
}
