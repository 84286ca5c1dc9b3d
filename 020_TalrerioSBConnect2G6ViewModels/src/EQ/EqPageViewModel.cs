/*
 * Adapts the shared equalizer page to this device by tracking two aggregated render features. One
 * is an output multiplex mode, where a raw value of 4 means headphone; the other is a speaker HRTF
 * setting, where a value of 1 sets the line-out flag IsX3HPLineOut. InitializeSpeakerConfigFeature
 * wires both once the speaker config feature is found, and each init step unhooks its old handler
 * before subscribing, so repeated calls never stack handlers. On either change the page works out
 * which output is active, restores the remembered headphone or speaker preset, and refreshes the
 * non-active EQ settings.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels.Equalizer;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;

namespace Talrerio.SBConnect2.G6.ViewModels.EQ
{
    public class EqPageViewModel : BaseEqPageViewModel
    {
        public override string EQDisabledInfo
        {
            get { return string.Format(Utility.GetLocalizedValue<string>("resFeatureDisabledInfo"), Utility.GetLocalizedValue<string>("resEQ")); }
        }
        public override bool IsSXFiOn
        {
            // Always false on this device, whatever the feature state.
            get { return false; }
        }

        private bool isHPLineOut;
        public override bool IsX3HPLineOut
        {
            get { return isHPLineOut; }
            set
            {
                if (value != isHPLineOut)
                {
                    isHPLineOut = value;
                    this.RaisePropertyChanged(() => IsX3HPLineOut);
                }
            }
        }

        private AggregatedFeature outputModeFeature;
        private AggregatedFeature aggregatedSpeakerHRTFFeature;

        private const string SpeakerType = "Speaker";
        private const string HeadphoneType = "Headphone";

        public EqPageViewModel(Device device) : base(device)
        {
        }

        protected override void InitializeSpeakerConfigFeature()
        {
            if (speakerConfigFeature != null)
            {
                speakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }
            speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            // Without the aggregated speaker config feature, neither HRTF nor output mode is
            // wired, and speakerConfigType keeps its previous value.
            if (speakerConfigFeature == null)
            {
                return;
            }

            speakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            InitializeSpeakerHRTFFeature();
            InitOutputMode();

            // Relies on isHeadphone having just been set by InitOutputMode through GetOutputMode.
            // lastConfigType starts equal, so a later HRTF change switches presets only on a real
            // change of type.
            speakerConfigType = isHeadphone ? SpeakerConfigType.Headphone.ToString() : SpeakerConfigType.Speaker.ToString();
            lastConfigType = speakerConfigType;
        }

        private void InitOutputMode()
        {
            if (outputModeFeature != null)
            {
                outputModeFeature.EffectParameterValueChangedHanlder -= OnOutputModeChanged;
            }
            outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
            if (outputModeFeature != null)
            {
                // The current mode is read before subscribing, so isHeadphone is already set when
                // the first notification arrives.
                GetOutputMode();
                outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged;
            }
        }

        private void InitializeSpeakerHRTFFeature()
        {
            if (aggregatedSpeakerHRTFFeature != null)
            {
                aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder -= OnSpeakerHRTFFeatureChanged;
            }

            aggregatedSpeakerHRTFFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SpeakerHRTFFeatureId", EDataFlow.eRender);
            if (aggregatedSpeakerHRTFFeature != null)
            {
                aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder += OnSpeakerHRTFFeatureChanged;
                isHPLineOut = GetSpeakerHRTF();
                RaisePropertyChanged(() => IsX3HPLineOut);
            }
        }

        protected override void GetOutputMode()
        {
            isHeadphone = outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == 4;
            RaisePropertyChanged(() => IsHeadphone);
        }

        private void OnOutputModeChanged(object parameters)
        {
            GetOutputMode();
            feature?.SetEnabled(isEnabled);
            // Headphone mode restores the headphone preset. Speaker mode restores the speaker
            // preset only while line-out is off; with line-out on, the selection is left as it is.
            if (isHeadphone && selectedHPPreset != null)
            {
                SelectedPreset = selectedHPPreset;
            }
            else if (!isHeadphone && !isHPLineOut && selectedSPPreset != null)
            {
                SelectedPreset = selectedSPPreset;
            }
            GetNonActiveEqSettings();
        }

        protected override void MatchOutputProcessing()
        {
            base.MatchOutputProcessing();
            GetNonActiveEqSettings();
        }

        private void OnSpeakerHRTFFeatureChanged(object parameters)
        {
            isHPLineOut = GetSpeakerHRTF();
            RaisePropertyChanged(() => IsX3HPLineOut);

            // In headphone mode speakerConfigType is not touched. Otherwise the HRTF flag picks
            // the type: for example, with isHeadphone false and the flag turning to 1, the type
            // becomes Headphone, which differs from the last type Speaker, so selectedHPPreset is
            // applied.
            if (isHPLineOut && !isHeadphone)
            {
                speakerConfigType = HeadphoneType;
            }
            else if (!isHPLineOut && !isHeadphone)
            {
                speakerConfigType = SpeakerType;
            }

            if (speakerConfigType != lastConfigType)
            {
                lastConfigType = speakerConfigType;
                if (isHPLineOut && !isHeadphone && selectedHPPreset != null)
                {
                    SelectedPreset = selectedHPPreset;
                    return;
                }

                if (!isHPLineOut && !isHeadphone && selectedSPPreset != null)
                {
                    SelectedPreset = selectedSPPreset;
                }
            }
        }

        private bool GetSpeakerHRTF()
        {
            // When the feature is missing, the null-conditional gives null, and null == 1 is
            // false, so a missing feature reads as off.
            return aggregatedSpeakerHRTFFeature?.GetValue<uint>("SpeakerHRTFParameterId") == 1;
        }

        protected override void UpdateHpSpSelectedPreset()
        {
            // With sync on, both remembered presets follow the current one. With sync off and
            // line-out on, neither is updated.
            if (isSyncSPHP)
            {
                SelectedHPPreset = selectedPreset;
                SelectedSPPreset = selectedPreset;
            }
            else if (!isHPLineOut)
            {
                // Only the preset of the active output takes the current selection; the other
                // keeps its stored value.
                SelectedHPPreset = isHeadphone ? selectedPreset : selectedHPPreset;
                SelectedSPPreset = isHeadphone ? selectedSPPreset : selectedPreset;
            }

            GetNonActiveEqSettings();
        }
    }
}
