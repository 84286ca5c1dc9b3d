/*
 * Builds one MixerEndpointViewModel for each capture endpoint among the device's mixer endpoints,
 * leaving out endpoints with the speaker form factor. The page is marked available only when at
 * least one was built. The list is rebuilt on construction, when selected endpoints change and on
 * four device event types. Each rebuild first tears down the previous children. OnDestroy
 * unsubscribes from DeviceManager events and tears the children down.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.CMDViewModels.Voice
{
    public class BaseMorePageViewModel : ProductPageViewModel
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Public Members

        /// <summary>
        /// Invoked by NavigateToMixerPage with the resource key "resMixerLowerCase".
        /// </summary>
        public ProductPageNavigatingDelegate ProductPageNavigatingEventHandler;
        public RelayCommand NavigateToMixerPageCommand { get; set; }

        public List<MixerEndpointViewModel> MixerEndpointViewModels { get; set; } = new List<MixerEndpointViewModel>();

        #endregion

        #region Protected Members

        protected AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        protected List<DeviceEndpoint> mixerDeviceEndpoints = new List<DeviceEndpoint>();

        #endregion

        #region Constructor

        public BaseMorePageViewModel(Device device): base(device)
        {
            // Init runs before the event subscription, so the first build does not depend on
            // device events.
            Init();

            DeviceManager.Instance.DeviceEventHandler += OnDeviceEvent;
            NavigateToMixerPageCommand = new RelayCommand(NavigateToMixerPage);
        }

        #endregion

        #region Private Methodss

        private void Init()
        {
            // The existing children are destroyed before the list is cleared, so a rebuild does
            // not leave old view models alive.
            Destroy();

            MixerEndpointViewModels.Clear();

            mixerDeviceEndpoints = DeviceManager.Instance.GetMixerDeviceEndpoints(device);

            if (mixerDeviceEndpoints.Count > 0)
            {
                var captureEndpoints = mixerDeviceEndpoints.Where(e => e.DataFlow == EDataFlow.eCapture && e.EndpointFormFactor != EndpointFormFactor.Speaker);

                foreach (var endpoint in captureEndpoints)
                {
                    var mixerEndpointViewModel = new MixerEndpointViewModel();
                    mixerEndpointViewModel.DeviceEndpoint = endpoint;

                    mixerEndpointViewModel.InitAudioQualities();

                    // Wireless endpoints take the name from RenameWUH only when it is non-empty;
                    // the base version returns empty, so the endpoint keeps its own name.
                    if (endpoint.EndpointFormFactor == EndpointFormFactor.Wireless)
                    {
                        string wuhName = RenameWUH();
                        if (!string.IsNullOrEmpty(wuhName))
                        {
                            mixerEndpointViewModel.EndpointName = wuhName;
                        }
                    }

                    MixerEndpointViewModels.Add(mixerEndpointViewModel);
                }
            }

            // False when the device has no mixer endpoints, or when all of them are playback or
            // speaker endpoints.
            IsPageAvailable = (mixerDeviceEndpoints != null && mixerDeviceEndpoints.Count > 0) && (MixerEndpointViewModels != null && MixerEndpointViewModels.Count > 0);
        }
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            Init();
        }

        protected void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            // Only these four event types trigger a rebuild; any other device event is ignored.
            if (DeviceEventType.SpeakerConfigurationChanged == deviceEvent.EventType ||
                DeviceEventType.OptionConfigurationChanged == deviceEvent.EventType ||
                DeviceEventType.OutputDeviceChanged == deviceEvent.EventType ||
                DeviceEventType.PlaybackDeviceIconChanged == deviceEvent.EventType)
            {
                Init();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The handler is removed before the children are destroyed, so no event can rebuild
            // the list during teardown.
            DeviceManager.Instance.DeviceEventHandler -= OnDeviceEvent;
            Destroy();
        }

        private void Destroy()
        {
            if (MixerEndpointViewModels != null)
            {
                foreach (var mixerEndpointViewModel in MixerEndpointViewModels)
                {
                    mixerEndpointViewModel?.OnDestroy();
                }
            }
        }

        private void NavigateToMixerPage(object obj)
        {
            try
            {
                ProductPageNavigatingEventHandler?.Invoke("resMixerLowerCase");
            }
            catch (Exception ex)
            {
                // An exception thrown by the navigation handler is logged as a warning instead of
                // being passed on to the command.
                Logger.Warn(string.Format("Exception occurred when navigate to mixer page, exception is {0}", ex));
            }
        }

        protected override void OnUILanguageChanged()
        {
            // Reloads each child's audio quality names so they follow the new UI language.
            foreach (var mixerEndpointViewModel in MixerEndpointViewModels)
            {
                mixerEndpointViewModel.GetAudioQualityNames();
            }
        }
        #endregion


        /// <summary>
        /// Derived classes can override this to rename wireless capture endpoints in Init.
        /// </summary>
        protected virtual string RenameWUH()
        {
            return string.Empty;
        }

    }
}
