/*
 * Drives the encoder page's No Encoder and Fentetia check boxes from the device. Update gathers
 * the device's mixer endpoints and its aggregated encoder, S/PDIF source and audio enhancement
 * features. It then picks the first S/PDIF render endpoint and subscribes to that endpoint's
 * format changes. Both boxes are derived in one place, OnAudioFormatChanged, which runs when the
 * page reads the format and again whenever the endpoint reports a change. Checking Fentetia or
 * clicking No Encoder writes the encoder and format to the device, and the resulting format event
 * sets the boxes. PopUpInfo reports the first VerifyErrors problem and can apply two of the fixes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.CMDViewModels.Cinematic
{
    /// <summary>
    /// Encoder (Fentetia Digital Live) page: encodes to the S/PDIF render endpoint. The check boxes
    /// follow the endpoint format, which is the DDL format only while encoding.
    /// </summary>
    public class BaseEncoderPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// The endpoint counts as encoding only while its format Equals this one. Any other format
        /// checks No Encoder instead.
        /// </summary>
        private readonly AudioFormat ddlAudioFormat = new AudioFormat(2, 16, 16, 48000, SpeakerFormatConstants.DDLAC3SPDIF);
        /// <summary>
        /// Same values without the DDL speaker format; written back whenever encoding is switched
        /// off.
        /// </summary>
        private readonly AudioFormat defaultAudioFormat = new AudioFormat(2, 16, 16, 48000);
        /// <summary>
        /// Null when the device has no such render feature. VerifyErrors then skips the enhancement
        /// check, and EnableAudioEnhancement does nothing.
        /// </summary>
        private AggregatedFeature audioEnhancementFeature;
        private AggregatedFeature aggregatedSPDIFSourceSelectFeature;
        private bool isNoEncoderChecked;
        protected bool isFentetiaChecked;
        /// <summary>
        /// Set by Update and may be null, which leaves the page unavailable. The IsFentetiaChecked
        /// setter and NoEncoderClick call it directly, so they need Update to have found one.
        /// </summary>
        protected AggregatedEncoderFeature encoderFeature;
        /// <summary>
        /// Replaced on every InitEndpoint, and only the current one keeps the format handler
        /// attached.
        /// </summary>
        protected DeviceEndpoint playbackEndpoint;
        protected List<DeviceEndpoint> mixerDeviceEndpoints = new List<DeviceEndpoint>();
        protected string dvName = string.Empty;
        protected string spkEndpointName = string.Empty;

        public RelayCommand NoEncoderClickCommand { get; set; }
        public RelayCommand PopUpInfoCommand { get; set; }

        public BaseEncoderPageViewModel(Device device) : base(device)
        {
            NoEncoderClickCommand = new RelayCommand(NoEncoderClick);
            PopUpInfoCommand = new RelayCommand(PopUpInfo);
            // Update runs inside this constructor. Its virtual calls such as InitEndpoint and
            // UpdateEncoders therefore reach a derived override before that derived class's
            // constructor body has run.
            Update();
        }

        public bool IsSPDIFSourceAvailable => aggregatedSPDIFSourceSelectFeature != null;

        /// <summary>
        /// Checking starts the encoder and writes the DDL format to the endpoint.
        /// </summary>
        public virtual bool IsFentetiaChecked
        {
            get { return isFentetiaChecked; }
            set
            {
                // Setting the same value does nothing, so re-reading the binding writes nothing to
                // the device.
                if (isFentetiaChecked != value)
                {
                    isFentetiaChecked = value;
                    // Only checking writes to the device. Unchecking changes the field alone;
                    // NoEncoderClick is what switches encoding off.
                    if (isFentetiaChecked)
                    {
                        encoderFeature.SetCurrentEncoder(Encoder.Encoder_FentetiaDigitalLive);
                        // Once the endpoint reports this format, OnAudioFormatChanged sets both
                        // boxes again from the actual format.
                        playbackEndpoint?.SetAudioFormat(ddlAudioFormat);
                    }
                    RaisePropertyChanged(() => IsFentetiaChecked);
                }
            }
        }

        public bool IsNoEncoderChecked
        {
            get { return isNoEncoderChecked; }
            set
            {
                if (isNoEncoderChecked != value)
                {
                    isNoEncoderChecked = value;
                    RaisePropertyChanged(() => IsNoEncoderChecked);
                }
            }
        }

        public virtual string CinematicNote
        {
            // Fills the localized text's placeholders in the order device, endpoint, device,
            // endpoint, using the names from the last Update.
            get { return string.Format(Utility.GetLocalizedValue<string>("resEncoderDDLInfo"), dvName, spkEndpointName, dvName, spkEndpointName); }
        }

        /// <summary>
        /// Reads the endpoints and features again; the page is available while the device can
        /// encode Fentetia Digital Live.
        /// </summary>
        public void Update()
        {
            // Endpoints are read first because InitEndpoint picks from this list and VerifyErrors
            // checks its count.
            mixerDeviceEndpoints = DeviceManager.Instance.GetMixerDeviceEndpoints(device);
            encoderFeature = DeviceEndpointSelectionService.Instance.GetAggregatedEncoderFeature(device);
            aggregatedSPDIFSourceSelectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SPDIFSourceSelectFeatureId", EDataFlow.eRender);
            InitEndpoint();
            InitAudioEnhancementFeature();
            // The resource key is "resDevice" followed by the device name.
            dvName = Utility.GetLocalizedValue<string>("resDevice" + device.DeviceName);
            // Empty when the device has no S/PDIF render endpoint.
            spkEndpointName = playbackEndpoint?.DeviceEndpointFriendlyNameShort ?? string.Empty;
            IsPageAvailable = encoderFeature != null && encoderFeature.GetSupportedEncoders().Contains(Encoder.Encoder_FentetiaDigitalLive);
            // With no endpoint, or a null format, the boxes keep their previous values.
            UpdateEncoders();
            RaisePropertyChanged(() => IsSPDIFSourceAvailable);
            RaisePropertyChanged(() => CinematicNote);
        }

        /// <summary>
        /// Stops encoding and puts the default format back.
        /// </summary>
        public void Restore()
        {
            // The encoder is restored before the default format is written, and then the boxes are
            // re-read from the endpoint.
            encoderFeature?.Restore();
            SetDefaultAudioFormat();
            UpdateEncoders();
        }

        protected virtual void InitEndpoint()
        {
            if (playbackEndpoint != null)
            {
                // The handler is detached before the endpoint is replaced. Without this, repeated
                // Update calls would leave the old endpoint still firing, or subscribe the same
                // endpoint twice.
                playbackEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
            }
            playbackEndpoint = mixerDeviceEndpoints.FirstOrDefault(p => p.DataFlow == EDataFlow.eRender && p.EndpointFormFactor == EndpointFormFactor.SPDIF);
            if (playbackEndpoint != null)
            {
                playbackEndpoint.DeviceEndpointFormatChangedHandler += OnAudioFormatChanged;
            }
        }

        protected virtual void UpdateEncoders()
        {
            var format = playbackEndpoint?.GetAudioFormat();
            if (format != null)
            {
                // This is the same handler the endpoint event calls, so reading the format and
                // reporting a change share one path.
                OnAudioFormatChanged(format);
            }
        }

        protected virtual void SetDefaultAudioFormat()
        {
            playbackEndpoint?.SetAudioFormat(defaultAudioFormat);
        }

        protected virtual void InitAudioEnhancementFeature()
        {
            audioEnhancementFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AudioEnhancementFeatureId", EDataFlow.eRender);
        }

        /// <summary>
        /// Reports the first problem found: no S/PDIF output, S/PDIF not the default device, then
        /// audio enhancement switched on.
        /// </summary>
        protected virtual EncoderErrorCode VerifyErrors()
        {
            EncoderErrorCode errorCode = EncoderErrorCode.None;
            // Reported only when endpoints exist but none is S/PDIF. With an empty endpoint list
            // this check reports nothing.
            if (isFentetiaChecked && mixerDeviceEndpoints.Count > 0 && playbackEndpoint == null)
            {
                errorCode = EncoderErrorCode.SPDIFOutDisabled;
            }
            // For example, with Fentetia checked and an S/PDIF endpoint present but another device
            // default for the console role, the result is SPDIFOutNotDefault and the enhancement
            // check is skipped.
            if (errorCode == EncoderErrorCode.None && isFentetiaChecked && playbackEndpoint != null && !playbackEndpoint.IsDefault(ERole.eConsole))
            {
                errorCode = EncoderErrorCode.SPDIFOutNotDefault;
            }
            // This check applies even while Fentetia is unchecked.
            if (errorCode == EncoderErrorCode.None && audioEnhancementFeature != null && audioEnhancementFeature.IsEnabled())
            {
                errorCode = EncoderErrorCode.AudioEnhancementDisabled;
            }
            return errorCode;
        }

        /// <summary>
        /// Switches the enhancement toggle off, which is the state the encoder needs.
        /// </summary>
        protected virtual void EnableAudioEnhancement()
        {
            audioEnhancementFeature?.SetEnabled(false);
        }

        private void NoEncoderClick()
        {
            // The encoder is set first, then the format. The format event then unchecks Fentetia
            // and checks No Encoder.
            encoderFeature.SetCurrentEncoder(Encoder.Encoder_None);
            SetDefaultAudioFormat();
        }

        /// <summary>
        /// Field is set directly so the device is not written again from its own format change.
        /// </summary>
        private void OnAudioFormatChanged(AudioFormat newFormat)
        {
            isFentetiaChecked = newFormat.Equals(ddlAudioFormat);
            RaisePropertyChanged(() => IsFentetiaChecked);
            // Goes through the setter, so No Encoder notifies only when it changes, while Fentetia
            // notifies every time.
            IsNoEncoderChecked = !isFentetiaChecked;
        }

        /// <summary>
        /// Shows the first problem and offers the fix for those the page can make itself.
        /// </summary>
        private void PopUpInfo()
        {
            EncoderErrorCode errorCode = VerifyErrors();
            // For example, SPDIFOutNotDefault looks up "resSPDIFOutNotDefault".
            string message = Utility.GetLocalizedValue<string>(errorCode == EncoderErrorCode.None ? "resDescNoError" : "res" + errorCode);
            if (errorCode == EncoderErrorCode.SPDIFOutNotDefault || errorCode == EncoderErrorCode.AudioEnhancementDisabled)
            {
                // Only these two problems offer OK/Cancel; Cancel changes nothing.
                if (Utility.ShowMessageBox(message, null, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // playbackEndpoint is non-null here, because VerifyErrors returns
                    // SPDIFOutNotDefault only when an endpoint exists.
                    if (errorCode == EncoderErrorCode.SPDIFOutNotDefault) playbackEndpoint.SetAsDefault(ERole.eConsole); else EnableAudioEnhancement();
                }
            }
            else
            {
                // None and SPDIFOutDisabled just show their text with OK.
                Utility.ShowMessageBox(message);
            }
        }
    }
}
