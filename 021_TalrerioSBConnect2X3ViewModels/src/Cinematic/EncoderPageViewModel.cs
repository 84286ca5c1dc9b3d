/*
 * Drives the Fentetia encoder toggle for X3 through the SPDIF render endpoint. Checking the box
 * sets the encoder and then writes DDLAudioFormat to that endpoint. The endpoint's format-changed
 * callback, and UpdateEncoders on demand, set the checkboxes from whatever format the endpoint
 * reports. InitEndpoint picks the endpoint and moves the callback onto it, so it must run before
 * the other members use playbackEndpoint. VerifyErrors returns a single error, the first that
 * applies in this order: SPDIF endpoint missing, SPDIF not the default console device, audio
 * enhancement enabled.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using System;
using System.Linq;

namespace Talrerio.SBConnect2.X3.ViewModels.Cinematic
{
    public class EncoderPageViewModel : BaseEncoderPageViewModel
    {
        /// <summary>
        /// Selecting Fentetia writes this exact format, and OnAudioFormatChanged treats only a format
        /// equal to it as "Fentetia on", so the two must stay identical.
        /// </summary>
        private AudioFormat DDLAudioFormat = new AudioFormat(2,16,16,48000,Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerFormatConstants.DDLAC3SPDIF);   
        /// <summary>
        /// Same channel, bit and rate values as DDLAudioFormat, but with Guid.Empty as the last
        /// argument.
        /// </summary>
        private AudioFormat DefaultAudioFormat = new AudioFormat(2, 16, 16, 48000, Guid.Empty);
        private AggregatedFeature audioEnhancementFeature;
        public override bool IsFentetiaChecked
        {
            get
            {
                return isFentetiaChecked;
            }

            // Unchecking only clears the flag and notifies. No encoder or format is written to the
            // device on this path.
            set
            {
                if (isFentetiaChecked != value)
                {
                    isFentetiaChecked = value;
                    if (isFentetiaChecked)
                    {
                        // Encoder is chosen before the SPDIF format changes, so the format-change
                        // callback sees Fentetia already active.
                        encoderFeature.SetCurrentEncoder(Encoder.Encoder_FentetiaDigitalLive);
                        playbackEndpoint.SetAudioFormat(DDLAudioFormat);
                    }
                    RaisePropertyChanged(() => IsFentetiaChecked);
                }
            }
        }

        public EncoderPageViewModel(Device device) : base(device) { }

        protected override void InitEndpoint()
        {
            // The old endpoint is unsubscribed first, so a replaced endpoint's format changes no
            // longer reach OnAudioFormatChanged.
            if (playbackEndpoint != null)
            {
                playbackEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
            }

            // With no mixer endpoints, playbackEndpoint keeps its previous value and is subscribed
            // again below.
            if (mixerDeviceEndpoints.Count > 0)
            {
                // Yields null when no render endpoint has the SPDIF form factor, leaving the page
                // without an endpoint.
                playbackEndpoint = mixerDeviceEndpoints.FirstOrDefault(p => p.DataFlow == EDataFlow.eRender
                                                            && p.EndpointFormFactor == EndpointFormFactor.SPDIF);
            }
           
            if (playbackEndpoint != null)
            {
                playbackEndpoint.DeviceEndpointFormatChangedHandler += OnAudioFormatChanged;
            }
        }

        protected override void UpdateEncoders()
        {
            // Null when there is no endpoint, in which case the checkbox state is left unchanged.
            var playbackEndpointAudioFormat = playbackEndpoint?.GetAudioFormat();
            if(playbackEndpointAudioFormat != null)
                OnAudioFormatChanged(playbackEndpointAudioFormat);

        }

        protected override void SetDefaultAudioFormat()
        {
            // Does nothing when no SPDIF endpoint was found.
            playbackEndpoint?.SetAudioFormat(DefaultAudioFormat);
        }

        protected override void InitAudioEnhancementFeature()
        {
            audioEnhancementFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AudioEnhancementFeatureId", EDataFlow.eRender);
        }

        /// <summary>
        /// Sets the field directly and raises the event by hand so the IsFentetiaChecked setter does
        /// not write the encoder and format back to the device.
        /// </summary>
        private void OnAudioFormatChanged(AudioFormat newFormat)
        {
            // Any other reported format, including DefaultAudioFormat, counts as no encoder.
            if (newFormat.Equals(DDLAudioFormat))
            {
                isFentetiaChecked = true;
                RaisePropertyChanged(() => IsFentetiaChecked);
                IsNoEncoderChecked = false;
            }
            else
            {
                isFentetiaChecked = false;
                RaisePropertyChanged(() => IsFentetiaChecked);
                IsNoEncoderChecked = true;
            }
        }

        protected override EncoderErrorCode VerifyErrors()
        {
          
            EncoderErrorCode errCode = EncoderErrorCode.None;

            if (isFentetiaChecked)
            {
                // An empty endpoint list skips this check, so SPDIFOutDisabled is only reported
                // when endpoints exist but none is an SPDIF render endpoint.
                if (mixerDeviceEndpoints.Count > 0)
                {
                    var encoderEndpoint = mixerDeviceEndpoints.FirstOrDefault(p => p.DataFlow == EDataFlow.eRender
                                                            && p.EndpointFormFactor == EndpointFormFactor.SPDIF);

                    if (encoderEndpoint == null)
                    {
                        errCode = EncoderErrorCode.SPDIFOutDisabled;
                    }
                }
            }

            // Fentetia also needs the SPDIF endpoint to be the default console playback device.
            if (isFentetiaChecked && playbackEndpoint != null && !playbackEndpoint.IsDefault(ERole.eConsole))
            {
                // An earlier error is kept, e.g. SPDIFOutDisabled stays rather than becoming
                // SPDIFOutNotDefault.
                errCode = errCode == EncoderErrorCode.None ? EncoderErrorCode.SPDIFOutNotDefault : errCode;
            }

            // Runs whether or not Fentetia is checked, and reports AudioEnhancementDisabled when
            // the feature IsEnabled.
            if (audioEnhancementFeature != null && audioEnhancementFeature.IsEnabled())
            {
                errCode = errCode == EncoderErrorCode.None ? EncoderErrorCode.AudioEnhancementDisabled : errCode;
            }

            return errCode;
        }

        protected override void EnableAudioEnhancement()
        {
            // Turns the feature off, clearing the condition that VerifyErrors reports as
            // AudioEnhancementDisabled.
            audioEnhancementFeature?.SetEnabled(false);
        }

        public override string CinematicNote
        {
            get
            {
                // dvName and spkEndpointName are each passed twice, filling placeholders 0–3 in
                // the localized text.
                return string.Format(Utility.GetLocalizedValue<string>(@"resX3EncoderDDLNote"), dvName, spkEndpointName, dvName, spkEndpointName);
            }
        }

    }

}
