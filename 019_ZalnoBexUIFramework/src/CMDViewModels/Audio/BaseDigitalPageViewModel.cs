/*
 * A page view model that shows one render endpoint of the device (S/PDIF by default) through a
 * MixerEndpointViewModel, and optionally exposes a device feature that toggles the S/PDIF source.
 * Init does all the setup. It tears down the previous endpoint view model, reads the feature,
 * fetches the mixer endpoints, and picks one through the overridable GetDeviceEndpoint. The page
 * is available only when an endpoint was found. Endpoint selection changes rerun Init on the
 * captured dispatcher and raise a visibility event when that availability flips. DigitalEx
 * combines the endpoint name with the last audio format reported by the endpoint view model.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    public class BaseDigitalPageViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Written both by the UI binding and by the feature's toggle callback, so it reflects
        /// whichever changed it last.
        /// </summary>
        private bool isSPDIFSourceSelected;
        private AggregatedFeature aggregatedSPDIFSourceSelectFeature;
        protected List<DeviceEndpoint> mixerDeviceEndpoints = new List<DeviceEndpoint>();
        /// <summary>
        /// Captures the dispatcher of the thread that constructs the view model; later callbacks
        /// are queued onto it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        protected DeviceEndpoint SPDIFEndpoint;
        public MixerEndpointViewModel DigitalVM { get; private set; }

        public virtual RelayCommand SPDIFSourceSelectCommand { get; set; }

        /// <summary>
        /// Null when the device has no such feature or when looking it up threw.
        /// </summary>
        public bool IsSPDIFSourceAvailable => aggregatedSPDIFSourceSelectFeature != null;

        /// <summary>
        /// False when no encoder page has been attached.
        /// </summary>
        public bool IsEncoderPageSPDIFSourceAvailable => EncoderPageViewModel != null && EncoderPageViewModel.IsSPDIFSourceAvailable;

        public bool IsSPDIFSourceSelected
        {
            get => this.isSPDIFSourceSelected;
            set
            {
                // The equality guard stops the toggle callback from raising a notification when
                // the value did not actually change.
                if (this.isSPDIFSourceSelected != value)
                {
                    this.isSPDIFSourceSelected = value;
                    RaisePropertyChanged(() => this.IsSPDIFSourceSelected);
                }
            }
        }

        public BaseEncoderPageViewModel EncoderPageViewModel { get; set; }

        public BaseDigitalPageViewModel(Device device) : base(device)
        {
            // Init is virtual and runs from the constructor, so a derived override of Init or
            // GetDeviceEndpoint executes before the derived constructor body. It may use only
            // state set up by this base class.
            Init();
            this.IsPageAvailable = SPDIFEndpoint != null;
        }

        public virtual void Init()
        {
            // The previous endpoint view model is torn down before being replaced, because Init
            // runs again on every endpoint selection change.
            DigitalVM?.OnDestroy();
            InitFeature();
            DigitalVM = new MixerEndpointViewModel();
            mixerDeviceEndpoints = DeviceManager.Instance.GetMixerDeviceEndpoints(device);

            if (mixerDeviceEndpoints.Count != 0)
            {
                // The choice of endpoint is delegated to GetDeviceEndpoint, which subclasses
                // override to pick another form factor.
                SPDIFEndpoint = GetDeviceEndpoint();
                if (SPDIFEndpoint != null)
                {
                    // The endpoint is assigned before InitAudioQualities runs on the new view
                    // model.
                    DigitalVM.DeviceEndpoint = SPDIFEndpoint;
                    DigitalVM.InitAudioQualities();
                    RaisePropertyChanged(() => this.DigitalVM);
                    Logger.Debug($"SPDIFEndpoint register DeviceEndpointDefaultEndpointChangedHandler");
                }
            }

            // Both strings are derived from SPDIFEndpoint. They are notified even when no endpoint
            // was found, so bound text falls back to empty.
            RaisePropertyChanged(() => this.DigitalEx);
            RaisePropertyChanged(() => this.SPDIFEndpointName);
         }

        private void InitFeature()
        {
            try
            {
                // Any exception here is caught below and logged, which leaves the page without the
                // source-select feature.
                aggregatedSPDIFSourceSelectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SPDIFSourceSelectFeatureId", EDataFlow.Render);
                if (aggregatedSPDIFSourceSelectFeature != null)
                {
                    IsSPDIFSourceSelected = aggregatedSPDIFSourceSelectFeature.IsEnabled();
                    // Keeps the property in step with changes to the feature made on the device
                    // side.
                    aggregatedSPDIFSourceSelectFeature.FeatureToggledHandler += (_) =>
                    {
                        IsSPDIFSourceSelected = aggregatedSPDIFSourceSelectFeature.IsEnabled();
                    };
                    // The command ignores its parameter and writes the current
                    // IsSPDIFSourceSelected value, so the binding must update the property before
                    // the command executes.
                    SPDIFSourceSelectCommand = new RelayCommand((_) => aggregatedSPDIFSourceSelectFeature.SetEnabled(IsSPDIFSourceSelected));
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(string.Format("Exception occurred when trying to SPDIFSourceSelectFeature, exception is {0}", ex));
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            DigitalVM?.OnDestroy();
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Queued at DataBind priority because the event may arrive off the UI thread, and Init
            // changes bound properties.
            mainThreadDispatcher.BeginInvoke(() =>
            {
                Init();
                bool isPageAvailable = SPDIFEndpoint != null;
                // The visibility event is raised only when availability actually flips;
                // "resDigitalTitle" identifies the page in that event.
                if (this.IsPageAvailable != isPageAvailable)
                {
                    this.IsPageAvailable = isPageAvailable;
                    ProductPageViewModelEventType avaliablityChangedEvent = isPageAvailable ? ProductPageViewModelEventType.Visible : ProductPageViewModelEventType.Invisible;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(avaliablityChangedEvent, "resDigitalTitle"));
                }
            }, DispatcherPriority.DataBind);
        }

        protected override void OnUILanguageChanged()
        {
            DigitalVM?.GetAudioQualityNames();
        }


#region High Audio Quality
        public string DigitalEx
        {
            get
            {
                if (SPDIFEndpoint != null)
                {
                    // The localized format receives the endpoint's friendly name as {0} and the
                    // highest-quality string as {1}.
                    return String.Format(Utility.GetLocalizedValue<string>("resDigitalEX"), SPDIFEndpoint.DeviceEndpointFriendlyName, GetHighestAudioQuality());
                }
                else
                {
                    return String.Empty;
                }
            }
        }
#endregion

#region SPDIFEndpoint
        public string SPDIFEndpointName
        {
            get
            {
                if (SPDIFEndpoint != null)
                {
                    return SPDIFEndpoint.DeviceEndpointFriendlyNameShort;
                }
                else
                {
                    return String.Empty;
                }
            }
        }
#endregion
        public virtual bool IsDigitalExVisible => true;
        
        /// <summary>
        /// Treats the last entry of audioFormats as the highest quality, so it depends on that list
        /// being in ascending order. For example, ValidBitRate 24 and SamplingRate 96000 give
        /// 96000/1000 = 96, which is formatted as "24 &lt;bit&gt;, 96 &lt;kHz&gt;" with the two
        /// localized unit labels.
        /// </summary>
        private String GetHighestAudioQuality()
        {
            if (DigitalVM.audioFormats.Count > 0)
            {
                try
                {
                    Talrerio.Platform.Devices.Features.AudioFormat audioFormat = DigitalVM.audioFormats[DigitalVM.audioFormats.Count - 1];

                    return String.Format("{0} {2}, {1} {3}",
                                            audioFormat.ValidBitRate,
                                            Convert.ToUInt32(audioFormat.SamplingRate / 1000),
                                            Utility.GetLocalizedValue<string>("resAudioFormatbit"),
                                            Utility.GetLocalizedValue<string>("resAudioFormatkHz"));
                }
                catch 
                {
                    // Any failure while formatting produces empty text instead of propagating.
                    return String.Empty;
                }
            }
            else
            {
                return String.Empty;
            }
        }

        protected virtual DeviceEndpoint GetDeviceEndpoint()
        {
            // Returns the first S/PDIF render endpoint, or null if there is none, which makes the
            // page unavailable.
            return mixerDeviceEndpoints.FirstOrDefault(p => p.EndpointFormFactor == EndpointFormFactor.SPDIF && p.DataFlow == EDataFlow.Render);
        }
    }
}
