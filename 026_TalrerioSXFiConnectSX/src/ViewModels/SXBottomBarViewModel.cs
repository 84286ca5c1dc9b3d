/*
 * Exposes a device's audio controls for a bottom bar: a master volume line on the first render
 * endpoint, a mic mute toggle on the first capture endpoint, and a link to the SXFi page. Init
 * runs InitVolume then InitMic; each resets its availability flag, searches the device's endpoints
 * and then raises the flag so bound views update. Mic mute flows both ways: setting MicMute writes
 * to the mixer line, and the line's change callback writes the field directly and raises MicMute,
 * so the value is not sent back to the line.
 */
using System.Linq;

using Talrerio.Platform.Cloud;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Profiles;

using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SXFiConnect.SX.ViewModels.Sound;

namespace Talrerio.SXFiConnect.SX.ViewModels
{
    public class SXBottomBarViewModel : BottomBarViewModel
    {
        private const string MIC_MONITORING_NAME = "Volume";

        public bool IsSXFiAvailable { get; set; }
        public bool IsMasterVolumeAvailable { get; set; }
        public bool IsMicAvailable { get; set; }
        /// <summary>
        /// Setting a different value pushes it to the mic mixer line, if there is one, and then
        /// notifies; setting the current value does nothing.
        /// </summary>
        public bool MicMute
        {
            get
            {
                return micMute;
            }
            set
            {
                if (micMute != value)
                {
                    micMute = value;
                    micLine?.SetMute(micMute);
                    RaisePropertyChanged(() => MicMute);
                }
            }
        }

        public RelayCommand MicButtonClickCommand { get; set; }
        public RelayCommand OutputButtonClickCommand { get; set; }

        /// <summary>
        /// Only the mic command is created here; the device passed to the base constructor is the
        /// one InitVolume and InitMic search.
        /// </summary>
        public SXBottomBarViewModel(Device device) : base(device)
        {
            MicButtonClickCommand = new RelayCommand(OnMicButtonClicked);
        }

        protected override void Init()
        {
            InitVolume();
            InitMic();
        }

        /// <summary>
        /// Takes the first endpoint whose data flow is render; with no endpoints, or none that
        /// render, MasterVolume is not assigned and IsMasterVolumeAvailable stays false.
        /// </summary>
        private void InitVolume()
        {
            IsMasterVolumeAvailable = false;

            if (device.DeviceEndpoints.Count > 0)
            {
                DeviceEndpoint outputEndpoint = device.DeviceEndpoints.FirstOrDefault((DeviceEndpoint e) =>
                {
                    return e.DataFlow == EDataFlow.eRender;
                });

                if (outputEndpoint != null)
                {
                    MasterVolume = new MixerLine(outputEndpoint.DeviceEndpointId);
                    IsMasterVolumeAvailable = true;
                }
            }

            // Raised in every case because the flag is an auto-property and does not notify by
            // itself.
            RaisePropertyChanged(() => IsMasterVolumeAvailable);
        }

        private void InitMic()
        {
            IsMicAvailable = false;

            // Detaching the handler before dropping the old line stops a previous line from
            // calling back into this view model after a second InitMic.
            if (micLine != null)
            {
                micLine.MixerChangedHandler -= MicMixerChangedHandler;
                micLine = null;
            }

            if (device.DeviceEndpoints.Count > 0)
            {
                DeviceEndpoint micEndpoint = device.DeviceEndpoints.FirstOrDefault((DeviceEndpoint e) =>
                {
                    return e.DataFlow == EDataFlow.eCapture;
                });

                if (micEndpoint != null)
                {
                    micLine = new MixerLine(micEndpoint.DeviceEndpointId);
                    micLine.MixerChangedHandler += MicMixerChangedHandler;
                    // Reads the current state into the field rather than the property, so the
                    // setter does not write it back to the line; MicMute itself is not raised
                    // here.
                    micMute = micLine.GetMute();
                    IsMicAvailable = true;
                }
            }

            RaisePropertyChanged(() => IsMicAvailable);
        }

        /// <summary>
        /// Only the mute flag is used; volume and channel values are ignored, and writing the field
        /// instead of MicMute avoids a write back to the line.
        /// </summary>
        private void MicMixerChangedHandler(float volume, bool mute, uint channels, float[] channelVolumes)
        {
            micMute = mute;
            RaisePropertyChanged(() => MicMute);
        }

        private void OnMicButtonClicked(object obj)
        {

        }

        #region SXFi
        SuperXFiPageViewModel sxfiPageViewModel;

        public SuperXFiPageViewModel SXFiPageViewModel
        {
            get { return sxfiPageViewModel; }
            // Every assignment, whatever the value, sets IsSXFiAvailable to true and raises both
            // properties.
            set
            {
                sxfiPageViewModel = value;
                RaisePropertyChanged(() => SXFiPageViewModel);
                IsSXFiAvailable = true;
                RaisePropertyChanged(() => IsSXFiAvailable);
            }
        }
        #endregion

        /// <summary>
        /// Null until InitMic finds a capture endpoint; MicMute's setter and the change handler
        /// both depend on it.
        /// </summary>
        Talrerio.Platform.Mixer.MixerLine micLine;
        bool micMute;

        #region logger
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
