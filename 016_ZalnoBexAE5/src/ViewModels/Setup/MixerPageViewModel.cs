/*
 * Exposes two device controls to the view: an on/off SPDIF source switch and a choice among
 * multiplex inputs shown as localized strings. The constructor sets things up only when the device
 * has at least one endpoint. It first fetches both aggregated features from the endpoint selection
 * service, then fills the input list, which relies on the feature found in that first step.
 * Changes made on the device reach the view through toggle handlers that re-read the device state
 * and raise property changes. Changes made by the user go back through SPDIFSourceSelectCommand
 * and the SelectedMultiplexInput setter. A display string's position in MultiplexInputDisplay is
 * the index sent to and read from the device.
 */
using System.Windows.Threading;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.AE5.ViewModels.Setup
{
    public class MixerPageViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned only when the SPDIF feature is found, so it stays null otherwise. When run, it
        /// sends whatever IsSPDIFSourceSelected holds at that moment, so the bound toggle has to
        /// update the property before the command executes.
        /// </summary>
        public virtual RelayCommand SPDIFSourceSelectCommand { get; set; }

        private bool isSPDIFSourceSelected;
        private AggregatedFeature aggregatedSPDIFSourceSelectFeature;

        public bool IsSPDIFSourceAvailable
        {
            get
            {
                return aggregatedSPDIFSourceSelectFeature != null;
            }
        }

        public bool IsSPDIFSourceSelected
        {
            get
            {
                return isSPDIFSourceSelected;
            }
            set
            {
                // The equality guard stops the toggle handler from raising a change when the
                // device reports the state the property already holds.
                if (isSPDIFSourceSelected != value)
                {
                    isSPDIFSourceSelected = value;
                    RaisePropertyChanged(() => IsSPDIFSourceSelected);
                }
            }
        }
        // multiplex input selection

        private string selectedMultiplexInput;

        public bool IsMultiplexInputAvailable
        {
            get
            {
                return aggregatedMultiplexInputFeature != null;
            }
        }

        public string SelectedMultiplexInput
        {
            get
            {
                return selectedMultiplexInput;
            }
            set
            {
                // A real change calls SelectedMultiplexInputChanged, which writes to the device.
                // Code that only mirrors the device state assigns the backing field instead, so
                // that value is not sent back.
                if (value != selectedMultiplexInput)
                {
                    selectedMultiplexInput = value;
                    SelectedMultiplexInputChanged();
                }
            }
        }

        private AggregatedMultiplexInputFeature aggregatedMultiplexInputFeature;
        public ObservableCollection<string> MultiplexInputDisplay { get; set; } = new ObservableCollection<string>();
        private const string MultiplexInputDisplayPrefix = "resMultiplexInput";
        /// <summary>
        /// Maps each input to its resource suffix. For example, emiRearMic gives
        /// "resMultiplexInputRearMic". Every input the device enumerates needs an entry here, or
        /// the lookup throws during construction.
        /// </summary>
        private readonly Dictionary<etMultiplexInputs, string> multiplexInputToResDict = new Dictionary<etMultiplexInputs, string>
        {
            {etMultiplexInputs.emiRearLineIn, "RearLineIn"},
            {etMultiplexInputs.emiRearMic, "RearMic"},
            {etMultiplexInputs.emiFrontAux, "FrontAux"},
            {etMultiplexInputs.emiFrontMic, "FrontMic"},
            {etMultiplexInputs.emiLineIn, "LineIn"},
            {etMultiplexInputs.emiMic, "Mic"}
        };

        public MixerPageViewModel(Device device) : base(device)
        {
            // With a null device or no endpoints, both features stay null. IsSPDIFSourceAvailable
            // and IsMultiplexInputAvailable then report false, and the list stays empty.
            if (device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0)
            {
                InitializeFeatures();
                InitializeMultiplexInput();
            }
        }

        /// <summary>
        /// Get Aggregated Features using Endpoint Selection Service.
        /// </summary>
        private void InitializeFeatures()
        {
            // Both lookups share one try, so an exception in the SPDIF lookup is logged and also
            // leaves the multiplex feature unset.
            try
            {
                aggregatedSPDIFSourceSelectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SPDIFSourceSelectFeatureId", EDataFlow.eRender);
                if (aggregatedSPDIFSourceSelectFeature != null)
                {
                    // Seeds the property from the device before subscribing, so the view shows the
                    // current state without waiting for a toggle event.
                    IsSPDIFSourceSelected = aggregatedSPDIFSourceSelectFeature.IsEnabled();

                    aggregatedSPDIFSourceSelectFeature.FeatureToggledHandler += e =>
                    {
                        IsSPDIFSourceSelected = aggregatedSPDIFSourceSelectFeature.IsEnabled();
                    };

                    SPDIFSourceSelectCommand = new RelayCommand(k =>
                    {
                        aggregatedSPDIFSourceSelectFeature.SetEnabled(IsSPDIFSourceSelected);
                    });
                }

                aggregatedMultiplexInputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedMultiplexInputFeature(device);

                if (aggregatedMultiplexInputFeature != null)
                {
                    aggregatedMultiplexInputFeature.FeatureToggledHandler += OnMultiplexInputChanged;
                }
            }
            catch (Exception e)
            {
                Logger.Warn(string.Format("Exception occurred when trying to InitializeFeatures, exception is {0}", e));
            }
        }

        private void InitializeMultiplexInput()
        {
            if (aggregatedMultiplexInputFeature == null)
            {
                return;
            }

            List<etMultiplexInputs> features = aggregatedMultiplexInputFeature.EnumMultiplexInput();
            if (features.Count > 0)
            {
                foreach (var f in features)
                {
                    // Inputs are added in the order the device enumerates them, so display
                    // position i stands for device input i. An input with no dictionary entry
                    // throws here, outside any try.
                    MultiplexInputDisplay.Add(Utility.GetResourceString(MultiplexInputDisplayPrefix + multiplexInputToResDict[f]));
                }

                // The device's current input index selects the string. For example, with inputs
                // RearLineIn and RearMic and a device value of 1, the RearMic string is selected.
                selectedMultiplexInput = MultiplexInputDisplay[aggregatedMultiplexInputFeature.GetMultiplexInput()];
                RaisePropertyChanged(() => SelectedMultiplexInput);
            }
        }

        private void OnMultiplexInputChanged(object parameters)
        {
            selectedMultiplexInput = MultiplexInputDisplay[aggregatedMultiplexInputFeature.GetMultiplexInput()];
            RaisePropertyChanged(() => SelectedMultiplexInput);
        }

        private void SelectedMultiplexInputChanged()
        {
            // Reverses the lookup: the string's position in MultiplexInputDisplay becomes the
            // index written to the device.
            var index = MultiplexInputDisplay.IndexOf(selectedMultiplexInput);
            aggregatedMultiplexInputFeature.SetMultiplexInput(index);
        }
    }
}
