/*
 * Binds a device's bottom-bar output controls to aggregated device features fetched from
 * DeviceEndpointSelectionService: headphone versus speaker output, stereo direct, SPDIF-out
 * direct, the Fentetia streaming indicator and a speaker HRTF flag. Each init method detaches its
 * handler from any previously held feature, fetches the feature again, copies the current value
 * into a backing field and subscribes, so device-side changes update the field and raise property
 * notifications. SetOutputMode writes the multiplex parameter, then applies a speaker config
 * chosen from saved per-product channel masks. Which saved mask it uses depends on isDirect and
 * isHPLineOut.
 */
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.BottomBar;
using GalaSoft.MvvmLight;

namespace Talrerio.SBConnect2.G6.ViewModels
{
    public class G6BottomBarViewModel : BaseBottomBarViewModel
    {
        /// <summary>
        /// Last known SPDIF-out direct state. It is surfaced through IsSPDIFDirect only while
        /// stereo direct is off.
        /// </summary>
        private bool isSPDIFDirect = false;
        private AggregatedFeature aggregatedStereoDirectFeature;
        private AggregatedFeature SPDIFDirectFeature;
        private AggregatedFeature outputModeFeature;
        private AggregatedFeature fentetiaFeature = null;
        private AggregatedFeature aggregatedSpeakerHRTFFeature = null;
        /// <summary>
        /// Mirrors the SpeakerHRTF parameter being 1. When set, speaker mode applies the headphone
        /// channel mask instead of the speaker one.
        /// </summary>
        private bool isHPLineOut = false;

        public override bool IsSPDIFDirect
        {
            get
            {
                // Stereo direct takes precedence: with isDirect true and isSPDIFDirect true this
                // reads false.
                return !isDirect && isSPDIFDirect;
            }
            set
            {
                // Raises notifications for both properties, because IsSPDIFDirect is derived from
                // isDirect as well as isSPDIFDirect.
                RaisePropertyChanged(() => IsDirect);
                RaisePropertyChanged(() => IsSPDIFDirect);
            }
        }

        public G6BottomBarViewModel(Device device) : base(device)
        {
        }

        protected override void InitOutputMode()
        {
            // Loads the config feature first, because SetSpeaker and SetHeadphone later search
            // supportedSpeakerConfigs for a matching mask.
            InitSpeakerConfigFeature();
            if (null != aggregatedSpeakerConfigFeature)
            {
                supportedSpeakerConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs();
                supportedHeadphoneConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs();
                // Headphone output counts as available whenever the fetched list is non-empty.
                IsHPAvailable = supportedHeadphoneConfigs.Count != 0;
                RaisePropertyChanged(() => IsHPAvailable);
            }

            if (null != outputModeFeature)
            {
                // Unsubscribing before replacing the feature keeps a repeated init from stacking
                // handlers or leaving the old feature calling back in.
                outputModeFeature.EffectParameterValueChangedHanlder -= OnOutputModeChanged;
            }
            outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.DataFlowIn);
            if (null != outputModeFeature)
            {
                // The current mode is read before subscribing, so IsHeadphone is right even if no
                // change event ever fires.
                GetOutputMode();
                outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged;
            }
            // Refreshes isHPLineOut so the next SetOutputMode picks the right channel mask.
            InitializeSpeakerHRTFFeature();
        }

        protected override void InitDirectFeature()
        {
            if (null != aggregatedStereoDirectFeature)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder -= OnStereoDirectFeatureChanged;
            }
            aggregatedStereoDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "StereoDirectFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.DataFlowIn);
            if (null != aggregatedStereoDirectFeature)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder += OnStereoDirectFeatureChanged;
                isDirect = GetStereoDirect();
                RaisePropertyChanged(() => IsDirect);
            }

            if (null != SPDIFDirectFeature)
            {
                SPDIFDirectFeature.EffectParameterValueChangedHanlder -= OnSPDIFDirectChanged;
            }

            SPDIFDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SPDIFOutDirectFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.DataFlowIn);

            if (null != SPDIFDirectFeature)
            {
                isSPDIFDirect = GetSPDIFDirect();
                SPDIFDirectFeature.EffectParameterValueChangedHanlder += OnSPDIFDirectChanged;
            }
        }

        protected override void SetOutputMode()
        {
            // Headphone is written as 4 and speaker as 2. GetOutputMode treats only 4 as
            // headphone, so a round trip restores isHeadphone. This needs outputModeFeature to
            // have been set by InitOutputMode.
            uint mode = isHeadphone ? 4u : 2u;
            outputModeFeature.SetValue<uint>(mode, "MultiplexOutputParameterId");
            if (isHeadphone)
            {
                SetHeadphone();
            }
            else
            {
                // In speaker mode with HP line out active, the headphone mask is applied; for
                // example, isHeadphone false and isHPLineOut true ends in SetHeadphone.
                if (isHPLineOut)
                {
                    SetHeadphone();
                }
                else
                {
                    SetSpeaker();
                }
            }
        }

        protected bool GetStereoDirect()
        {
            // A missing feature makes the null-conditional yield null, which is not equal to 1, so
            // the result is false.
            return aggregatedStereoDirectFeature?.GetValue<uint>("StereoDirectParameterId") == 1;
        }

        protected void SetStereoDirect()
        {
            aggregatedStereoDirectFeature?.SetValue<uint>((uint)(isDirect ? 1 : 0), "StereoDirectParameterId");
        }

        private void SetStereoDirect(bool stereoDirect)
        {
            // The device is written only when the state actually changes, which skips a redundant
            // parameter write.
            if (isDirect != stereoDirect)
            {
                isDirect = stereoDirect;

                aggregatedStereoDirectFeature?.SetValue<uint>((uint)(stereoDirect ? 1 : 0), "StereoDirectParameterId");
            }
        }

        private void SetSPDIFDirect(bool spdifDirect)
        {
            if (isSPDIFDirect != spdifDirect)
            {
                isSPDIFDirect = spdifDirect;

                SPDIFDirectFeature?.SetValue<uint>((uint)(spdifDirect ? 1 : 0), "SPDIFOutDirectParameterId");
            }
        }

        private void OnSPDIFDirectChanged(object parameters)
        {
            // Re-reads the parameter from the device instead of using the event payload; only 1
            // counts as direct.
            isSPDIFDirect = SPDIFDirectFeature.GetValue<uint>("SPDIFOutDirectParameterId") == 1;
            RaisePropertyChanged(() => IsSPDIFDirect);
            RaisePropertyChanged(() => IsDirect);
        }

        private void OnStereoDirectFeatureChanged(object parameters)
        {
            // A uint payload is used directly, with any nonzero value meaning direct. Other
            // payloads fall back to reading the device, where only 1 counts.
            if (null != parameters && parameters is uint)
            {
                uint result = (uint)parameters;
                isDirect = result != 0;
            }
            else
            {
                isDirect = GetStereoDirect();
            }
            RaisePropertyChanged(() => IsDirect);
        }

        private bool GetSPDIFDirect()
        {
            return SPDIFDirectFeature?.GetValue<uint>("SPDIFOutDirectParameterId") == 1;
        }

        protected override void GetOutputMode()
        {
            isHeadphone = outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == 4u;
            RaisePropertyChanged(() => IsHeadphone);
        }

        private void SetSpeaker()
        {
            // Without product settings the mask becomes 0xffffffff. In direct mode the saved
            // direct mask replaces the normal one.
            uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0xffffffff;
            if (isDirect)
            {
                spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask() ?? 0xffffffff;
            }

            // Both 0xffffffff and 0 fall back to 3; for example, with no saved settings,
            // 0xffffffff becomes 3.
            if (spkChannelMask == 0xffffffff || spkChannelMask == 0)
            {
                spkChannelMask = 3;
            }
            var speakerConfig = supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerChannelMask == spkChannelMask);
            // If no supported config has this mask, the current speaker config is left untouched.
            if (speakerConfig == null)
                return;
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(speakerConfig);
        }

        private void SetHeadphone()
        {
            // Same selection as SetSpeaker but with the headphone masks, matched against the same
            // supportedSpeakerConfigs list.
            uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedHeadphoneChannelMask() ?? 0xffffffff;
            if (isDirect)
            {
                spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectHeadphoneChannelMask() ?? 0xffffffff;
            }

            if (spkChannelMask == 0xffffffff || spkChannelMask == 0)
            {
                spkChannelMask = 3;
            }
            var speakerConfig = supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerChannelMask == spkChannelMask);
            if (speakerConfig == null)
                return;
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(speakerConfig);
        }

        protected override void InitFentetia()
        {
            if (null != fentetiaFeature)
            {
                fentetiaFeature.EffectParameterValueChangedHanlder -= OnFentetiaParamChanged;
            }
            fentetiaFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "FentetiaFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.DataFlowIn);
            if (null != fentetiaFeature)
            {
                // The indicator is read before subscribing so the initial state is shown without
                // waiting for an event.
                IsFentetiaStreaming = GetFentetiaIndicator();
                RaisePropertyChanged(() => IsFentetiaStreaming);
                fentetiaFeature.EffectParameterValueChangedHanlder += OnFentetiaParamChanged;
            }
        }

        private bool GetFentetiaIndicator()
        {
            // Only the value 1 means Fentetia audio is streaming; a missing feature reads as not
            // streaming.
            return fentetiaFeature?.GetValue<uint>("FentetiaIndicatorParameterId") == 1;
        }

        private void OnFentetiaParamChanged(object parameters)
        {
            IsFentetiaStreaming = GetFentetiaIndicator();
            RaisePropertyChanged(() => IsFentetiaStreaming);
        }

        private void InitializeSpeakerHRTFFeature()
        {
            if (null != aggregatedSpeakerHRTFFeature)
            {
                aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder -= OnSpeakerHRTFFeatureChanged;
            }

            aggregatedSpeakerHRTFFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SpeakerHRTFFeatureId", Platform.CoreAudio.Enumerations.EDataFlow.DataFlowIn);
            if (null != aggregatedSpeakerHRTFFeature)
            {
                aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder += OnSpeakerHRTFFeatureChanged;
                // No property is raised here; the flag only affects the next SetOutputMode call.
                isHPLineOut = GetSpeakerHRTF();
            }
        }

        private void OnSpeakerHRTFFeatureChanged(object parameters)
        {
            // Only refreshes the flag. The output mode is not reapplied until SetOutputMode runs
            // again.
            isHPLineOut = GetSpeakerHRTF();
        }

        private bool GetSpeakerHRTF()
        {
            return aggregatedSpeakerHRTFFeature?.GetValue<uint>("SpeakerHRTFParameterId") == 1;
        }
    }
}
