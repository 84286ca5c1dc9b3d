/*
 * Builds the mixer page's three lists of line items (playback, monitoring, recording) and its
 * multiplex input picker for one device. Update is the rebuild entry point: it unregisters and
 * clears the existing items and fetches the device's endpoints. It turns render endpoints into
 * playback items plus their monitoring lines, and capture endpoints into recording items, then
 * rebuilds the picker. Mixer lines come from MixerLinePool, keyed by endpoint id, so repeated
 * rebuilds reuse them. Speaker configuration changes and format changes on the tracked eSPDIF
 * endpoint both call Update again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using GalaSoft.MvvmLight;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Mixer;
using ZalnoBex.UI.Framework.Services;

namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    public class MixerPageViewModel_MVVM : ProductPageViewModel
    {
        /// <summary>
        /// Lazy's default constructor creates the collection on first access, and it is kept from
        /// then on; clean-up clears it rather than replacing it.
        /// </summary>
        public ObservableCollection<MultiplexInputItemViewModel> MultiplexInputViewModels
        {
            get { return lazyMultiplexInputViewModels.Value; }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand MultipleInputButtonCommand { get; set; }
        
        public RelayCommand SelectLineCommand { get; set; }
        private MixerItemViewModel selectedLine;
        public MixerItemViewModel SelectedLine
        {
            get { return selectedLine; }
            set
            {
                if (selectedLine != value)
                {
                    selectedLine = value;
                    RaisePropertyChanged(() => SelectedLine);
                }
            }
        }

        public ObservableCollection<MixerItemViewModel> MixerItemViewModels { get; set; } =
            new ObservableCollection<MixerItemViewModel>();

        public ObservableCollection<MixerItemViewModel> MonitorItemViewModels { get; set; } =
            new ObservableCollection<MixerItemViewModel>();

        public ObservableCollection<MixerItemViewModel> RecordingItemViewModels { get; set; } =
            new ObservableCollection<MixerItemViewModel>();

        /// <summary>
        /// These are plain auto properties that raise no notification; Update sets them and then
        /// raises PropertyChanged for all three.
        /// </summary>
        public bool IsMixerTitleVisible { get; set; } = true; 
        public bool IsMonitorTitleVisible { get; set; } = true;
        public bool IsRecordingTitleVisible { get; set; } = true;

        /// <summary>
        /// Lets a caller supply the endpoint source before Update; if none is set, Update falls
        /// back to DeviceManager.Instance.
        /// </summary>
        public IMixerEndpointProvider MixerEndpointProvider
        {
            set { this.deviceManager = value; }
        }

        protected IMixerEndpointProvider deviceManager;
        AggregatedMultiplexInputFeature aggregatedMultiplexInputFeature = null;

        /// <summary>
        /// False when the device has no multiplex input feature or the feature enumerated no
        /// inputs.
        /// </summary>
        public bool IsMultiplexInputAvailable
        {
            get
            {
                return aggregatedMultiplexInputFeature != null && multiplexInputs.Count > 0;
            }
        }

        private const string MultiplexInputDisplayPrefix = "resMultiplexInput";
        /// <summary>
        /// Capture lines that got a boost control (the line's own MicBoost or a MicBoostViewModel)
        /// or an AGC control during the last Update; CleanUpMixerItemViewModels clears both lists.
        /// </summary>
        protected List<MixerLine> mixerLinesWithMicBoost = new List<MixerLine>();
        protected List<MixerLine> mixerLinesWithMicAGC = new List<MixerLine>();
        /// <summary>
        /// Maps each input to the suffix of its localised name key; for example eFRONTMIC gives
        /// resMultiplexInputFrontMic. eMIC and eFLOOR_MIC_0 share Mic, and eBACKLINE and
        /// eBACKLINE_1 share LineIn, so each pair shows the same name.
        /// </summary>
        private readonly Dictionary<etMultiplexInputs, string> multiplexInputToResDict = new Dictionary<etMultiplexInputs, string>() {
            { etMultiplexInputs.eMIC, "Mic" },
            { etMultiplexInputs.eAUX, "FrontAux" },
            { etMultiplexInputs.eFRONTMIC, "FrontMic" },            
            { etMultiplexInputs.eBACKLINE, "LineIn" },
            { etMultiplexInputs.eFLOOR_MIC_0, "Mic" },
            { etMultiplexInputs.eBACKLINE_1, "LineIn" }
        };
        /// <summary>
        /// Inputs in the order the feature enumerated them; an item's Index is its position in this
        /// list, not the enum value.
        /// </summary>
        private List<etMultiplexInputs> multiplexInputs = new List<etMultiplexInputs>();
        private Lazy<ObservableCollection<MultiplexInputItemViewModel>> lazyMultiplexInputViewModels = new Lazy<ObservableCollection<MultiplexInputItemViewModel>>();
        public bool IsPopUpOpen { get; set; }
        AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature = null;
        /// <summary>
        /// The eSPDIF capture endpoint whose format handler is attached, kept so that the next
        /// Update can detach it.
        /// </summary>
        private DeviceEndpoint WUHEndpoint;

        /// <summary>
        /// Subscribes to speaker configuration changes at construction; the item lists stay empty
        /// until Update is called.
        /// </summary>
        public MixerPageViewModel_MVVM( Device device )
            : base(device)
        {
            SelectLineCommand = new RelayCommand(SelectLine);
            InitSpeakerConfigFeature();
        }



        public virtual void Update()
        {
            if (deviceManager == null)
            {
                deviceManager = DeviceManager.Instance;
            }
            // Clearing first means every Update starts from empty lists, so calling it again does
            // not duplicate items.
            CleanUpMixerItemViewModels();

            /// remove WUH handler
            if( null != WUHEndpoint )
            {
                this.WUHEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
            }
            var endpointList = deviceManager.GetMixerDeviceEndpoints(device);            
            // With no device or no endpoints the method ends after clearing, and the title flags
            // keep their previous values without any notification.
            if (device != null && endpointList != null && endpointList.Count > 0)
            {
                /// register render endpoints
                var queryItem = from deviceEndpoint in endpointList
                                where deviceEndpoint.DataFlow == Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender
                                select deviceEndpoint;
                foreach (var endpoint in queryItem)
                {
                    // Reuses the pooled line for this endpoint id, creating and pooling one the
                    // first time.
                    MixerLine mixerLine = (MixerLine)MixerLinePool.Instance.GetMixerLine(endpoint.DeviceEndpointId);
                    if (mixerLine == null)
                    {
                        mixerLine = new MixerLine(endpoint.DeviceEndpointId);
                        MixerLinePool.Instance.AddMixerLine( endpoint.DeviceEndpointId, mixerLine );
                    }
                    // The third argument is true for lines with more than one channel.
                    MixerItemViewModels.Add(new MixerItemViewModel(mixerLine, endpoint.DeviceEndpointFriendlyNameShort, mixerLine.GetChannelCount() > 1, endpoint.EndpointFormFactor));
                    List<MonitorLine> monitorLines = mixerLine.GetMonitoringLines();
                    // Each monitoring line of a playback endpoint becomes its own item in the
                    // monitoring list, titled by its connector name.
                    foreach (var monitorLine in monitorLines)
                    {
                        MonitorItemViewModels.Add(new MixerItemViewModel(monitorLine, monitorLine.GetConnectorName(), mixerLine.GetChannelCount() > 1, endpoint.EndpointFormFactor));
                    }
                }
                // Set before the capture loop, because that loop reads IsMonitorTitleVisible to
                // switch off monitoring for each recording item.
                IsMixerTitleVisible = MixerItemViewModels.Count > 0 ? true : false;
                IsMonitorTitleVisible = MonitorItemViewModels.Count > 0 ? true : false;

                var queryItem2 = from deviceEndpoint in endpointList
                                 where deviceEndpoint.DataFlow == Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eCapture
                                 select deviceEndpoint;
                foreach (var endpoint in queryItem2)
                {
                    MixerLine mixerLine = (MixerLine)MixerLinePool.Instance.GetMixerLine(endpoint.DeviceEndpointId);
                    if (mixerLine == null)
                    {
                        mixerLine = new MixerLine(endpoint.DeviceEndpointId);
                        MixerLinePool.Instance.AddMixerLine(endpoint.DeviceEndpointId, mixerLine);
                    }
                    MicBoost micBoost = mixerLine.GetMicBoost();
                    MixerItemViewModel mixerItemViewModelForEndpoint = null;
                    MicAGC micAGC = mixerLine.GetMicAGC();
                    MicBoostViewModel mbvm = null;
                    // A MicBoostViewModel is created only for attached microphones, and it is used
                    // only when the line has neither its own boost nor AGC.
                    if (endpoint.EndpointFormFactor == Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor.eAttachedMicrophone)
                    {
                        mbvm = new MicBoostViewModel(this.device);
                    }

                    // Order of precedence: the line's own MicBoost, then MicAGC, then the
                    // feature-based MicBoostViewModel if the device exposes the feature, else a
                    // plain item with no boost control.
                    if (micBoost != null)
                    {
                        mixerItemViewModelForEndpoint = new MixerItemViewModel(mixerLine, endpoint.DeviceEndpointFriendlyNameShort, mixerLine.GetChannelCount() > 1, endpoint.EndpointFormFactor, true, micBoost, null);
                        mixerLinesWithMicBoost.Add(mixerLine);
                    }
                    else if (micAGC != null)
                    {
                        mixerItemViewModelForEndpoint = new MixerItemViewModel(mixerLine, endpoint.DeviceEndpointFriendlyNameShort, mixerLine.GetChannelCount() > 1, endpoint.EndpointFormFactor, true,  null, micAGC);
                        mixerLinesWithMicAGC.Add(mixerLine);
                    }
                    else if (mbvm != null && mbvm.IsAvailable())
                    {
                        mixerItemViewModelForEndpoint = new MixerItemViewModel(mixerLine, endpoint.DeviceEndpointFriendlyNameShort, mixerLine.GetChannelCount() > 1, endpoint.EndpointFormFactor, true, mbvm, null);
                        mixerLinesWithMicBoost.Add(mixerLine);
                    }
                    else
                    {
                        mixerItemViewModelForEndpoint = new MixerItemViewModel(mixerLine, endpoint.DeviceEndpointFriendlyNameShort, mixerLine.GetChannelCount() > 1, endpoint.EndpointFormFactor);
                    }

                    if (mixerItemViewModelForEndpoint != null)
                    {
                        mixerItemViewModelForEndpoint.SetDevice(device);
                        // Monitoring state is looked up per device and endpoint id; availability
                        // then comes from the form factor table when that table has an entry.
                        mixerItemViewModelForEndpoint.IsMonitoringEnabled = MonitoringServicePool.Instance.GetMonitoringEnabled(device, endpoint.DeviceEndpointId);
                        if (Constants.EndpointMonitoringAvailabilityDic.ContainsKey(endpoint.EndpointFormFactor))
                        {
                            mixerItemViewModelForEndpoint.IsMonitoringAvailable = Constants.EndpointMonitoringAvailabilityDic[endpoint.EndpointFormFactor];
                        }

                        // Disable monitoring if there are monitoring line(s)
                        if (IsMonitorTitleVisible)
                        {
                            mixerItemViewModelForEndpoint.IsMonitoringAvailable = false;
                        }

                        // For devices named G3 or G4 the eSPDIF recording item gets the
                        // resWhatUHear title; OnUILanguageChanged applies it again after a
                        // language change.
                        if((this.device.DeviceName == "G3" ) || (this.device.DeviceName == "G4"))
                        {
                            if(endpoint.EndpointFormFactor == EndpointFormFactor.eSPDIF)
                            {
                                mixerItemViewModelForEndpoint.MixerTitle = Utility.GetLocalizedValue<string>("resWhatUHear");
                            }
                        }
                        RecordingItemViewModels.Add(mixerItemViewModelForEndpoint);                        
                    }

                    // Every eSPDIF capture endpoint is subscribed, and the field keeps the last
                    // one, which the next Update detaches.
                    if (endpoint.EndpointFormFactor == EndpointFormFactor.eSPDIF)
                    {
                        WUHEndpoint = endpoint;
                        WUHEndpoint.DeviceEndpointFormatChangedHandler += OnAudioFormatChanged;
                    }
                }

                // Moves the first attached microphone item to the top of the recording list; the
                // other items keep their order.
                MixerItemViewModel hpItem = RecordingItemViewModels.FirstOrDefault(p => p.FormFactor == EndpointFormFactor.eAttachedMicrophone);
                if (null != hpItem)
                {
                    RecordingItemViewModels.Remove(hpItem);
                    RecordingItemViewModels.Insert(0, hpItem);
                }

                IsRecordingTitleVisible = RecordingItemViewModels.Count > 0 ? true : false;

                RaisePropertyChanged(() => IsMixerTitleVisible);
                RaisePropertyChanged(() => IsMonitorTitleVisible);
                RaisePropertyChanged(() => IsRecordingTitleVisible);

                // Runs after the line lists are built; it clears and refills the picker by itself.
                InitializeMultiplexInput();
                IsPopUpOpen = false;
                // A new command object is assigned on each rebuild, with no change notification.
                MultipleInputButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand(MultipleInputButton);

            }
        }

        /// <summary>
        /// Works as a toggle: choosing the selected item again clears the selection, and arguments
        /// that are not a MixerItemViewModel are ignored.
        /// </summary>
        private void SelectLine(object line)
        {
            if (line is MixerItemViewModel)
            {
                if (SelectedLine != (MixerItemViewModel)line)
                {
                    SelectedLine = (MixerItemViewModel)line;
                }
                else
                {
                    SelectedLine = null;
                }
            }
        }

        /// <summary>
        /// Only clears the lists and recomputes IsPageAvailable; the lists stay empty until Update
        /// runs again.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            Logger.Debug("MixerPageViewModel_MVVM OnSelectedEndpointsChanged start");
            this.CleanUpMixerItemViewModels();
            IsPageAvailable = device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0;
            Logger.Debug("MixerPageViewModel_MVVM OnSelectedEndpointsChanged done");
        }

        #region Init 
        /// <summary>
        /// Unregisters each item's line callback before clearing, so discarded items are detached
        /// from their lines.
        /// </summary>
        protected void CleanUpMixerItemViewModels()
        {
            foreach (var item in this.MixerItemViewModels)
            {
                item.UnregisterCallback(item.Line);
            }
            this.MixerItemViewModels.Clear();

            foreach (var item in this.MonitorItemViewModels)
            {
                item.UnregisterCallback(item.Line);
            }
            this.MonitorItemViewModels.Clear();

            foreach (var item in this.RecordingItemViewModels)
            {
                item.UnregisterCallback(item.Line);
            }
            this.RecordingItemViewModels.Clear();

            this.mixerLinesWithMicBoost.Clear();
            this.mixerLinesWithMicAGC.Clear();

            this.CleanUpMultiplexInputViewModels();
        }

        private void InitializeMultiplexInput()
        {
            CleanUpMultiplexInputViewModels();

            // Detaching from the old feature before fetching it again keeps
            // OnMultiplexInputChanged attached once.
            if (aggregatedMultiplexInputFeature != null)
            {
                aggregatedMultiplexInputFeature.FeatureToggledHandler -= OnMultiplexInputChanged;
            }

            aggregatedMultiplexInputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedMultiplexInputFeature(device);

            if (aggregatedMultiplexInputFeature != null)
            {
                aggregatedMultiplexInputFeature.FeatureToggledHandler += OnMultiplexInputChanged;
            }

            // Without the feature the picker stays empty and IsMultiplexInputAvailable is false.
            if (aggregatedMultiplexInputFeature == null)
            {
                return;
            }

            multiplexInputs.Clear();
            multiplexInputs = aggregatedMultiplexInputFeature.EnumMultiplexInput();
            // The current input is compared as a position: if the feature reports 1, the second
            // enumerated item starts checked.
            int currentMultiplexInput = aggregatedMultiplexInputFeature.GetMultiplexInput();
            
            for (int index = 0; index < multiplexInputs.Count; index++)
            {
                MultiplexInputItemViewModel itemViewModel = new MultiplexInputItemViewModel();
                // Throws KeyNotFoundException if the feature enumerates an input that has no entry
                // in multiplexInputToResDict.
                string multiplexInputDiaplayName = Utility.GetLocalizedValue<string>(MultiplexInputDisplayPrefix + multiplexInputToResDict[multiplexInputs[index]]);                
                itemViewModel.Init(index, multiplexInputDiaplayName, index == currentMultiplexInput);
                // Picking an item calls OnInputItemSelectedChanged, which writes the chosen index
                // to the feature.
                itemViewModel.UpdateItemChangedHandler += OnInputItemSelectedChanged;
                MultiplexInputViewModels.Add(itemViewModel);
            }
        }

        /// <summary>
        /// Reapplies localised names by position. The items may have been cleared while
        /// multiplexInputs is kept, so only positions present in both lists are renamed.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            if (MultiplexInputViewModels != null && multiplexInputs!=null)
            {
                for (int index = 0; index < multiplexInputs.Count && index < MultiplexInputViewModels.Count; index++)
                {
                    string multiplexInputDiaplayName = Utility.GetLocalizedValue<string>(MultiplexInputDisplayPrefix + multiplexInputToResDict[multiplexInputs[index]]);
                    MultiplexInputViewModels[index].Name = multiplexInputDiaplayName;
                }
            }

            // The same G3/G4 retitling as in Update, applied again so that the title follows the
            // new language.
            if ((this.device.DeviceName == "G3") || (this.device.DeviceName == "G4"))
            {
                if (RecordingItemViewModels != null)
                {
                    MixerItemViewModel hpItem = RecordingItemViewModels.FirstOrDefault(e => e.FormFactor == EndpointFormFactor.eSPDIF);
                    if (hpItem != null)
                    {
                        hpItem.MixerTitle = Utility.GetLocalizedValue<string>( "resWhatUHear");
                        RaisePropertyChanged(() => RecordingItemViewModels);
                    }
                }
            }
         }

        private void InitSpeakerConfigFeature()
        {
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }
            // Fetched once, from the constructor; a speaker configuration change rebuilds the page
            // through Update.
            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            }
        }

        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            this.Update();
        }

        private void OnMultiplexInputChanged(Object parameters)
        {
            // Re-syncs the check marks from the feature: the item whose Index equals the reported
            // input is checked and all others are cleared, so none is checked if no index matches.
            int newIndex = aggregatedMultiplexInputFeature.GetMultiplexInput();
            foreach (var itemViewModel in MultiplexInputViewModels)
            {
                if (itemViewModel.Index == newIndex)
                {
                    itemViewModel.IsChecked = true;
                }
                else
                {
                    itemViewModel.IsChecked = false;
                }
            }
        }

        private void OnInputItemSelectedChanged(int index)
        {
            // Sends the chosen position to the feature and closes the popup.
            aggregatedMultiplexInputFeature.SetMultiplexInput(index);
            IsPopUpOpen = false;
            RaisePropertyChanged(() => IsPopUpOpen);
        }
        private void MultipleInputButton()
        {
            IsPopUpOpen = true;
            RaisePropertyChanged(() => IsPopUpOpen);
        }

        private void OnAudioFormatChanged( AudioFormat newFormat )
        {
            // A format change on the tracked eSPDIF endpoint rebuilds the whole page.
            this.Update();
        }

        private void CleanUpMultiplexInputViewModels()
        {
            // Detaches each item's selection handler before clearing, so removed items no longer
            // call into the page.
            foreach (var itemViewModel in MultiplexInputViewModels)
            {
                if (itemViewModel != null)
                {
                    itemViewModel.UpdateItemChangedHandler -= OnInputItemSelectedChanged;
                }
            }
            MultiplexInputViewModels.Clear();
        }

        #endregion
        #region logger
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
