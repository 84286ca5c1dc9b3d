/*
 * Keeps the G6 SBX page's headphone and HRTF state in step with two device features and switches
 * the selected profile when either changes. InitFeature subscribes to value-change events on the
 * output-mode and speaker-HRTF features. It detaches any earlier handler first, so repeated calls
 * do not stack subscriptions. In this class an output parameter of 4 sets isHeadphone, and an HRTF
 * parameter of 1 sets isHPLineOut. The handlers then pick the stored headphone or speaker profile,
 * and UpdateHpSpSelectedPreset writes the current selection back into the matching slot.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles.Audio;
using ZalnoBex.UI.Framework.CMDViewModels.SBX;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SBConnect2.AE9.ViewModels.SBX;
using GalaSoft.MvvmLight.Command;

namespace Talrerio.SBConnect2.G6.ViewModels.SBX
{
    public class G6SBXPageViewModel : SBXPageViewModel
    {
        private AggregatedFeature outputModeFeature;
        private bool isHPLineOut;

        private AggregatedFeature aggregatedSpeakerHRTFFeature;
        /// <summary>
        /// The setter raises a change notification only when the value actually differs.
        /// </summary>
        public override bool IsX3HPLineOut
        {
            get => isHPLineOut;

            set
            {
                if (isHPLineOut != value)
                {
                    isHPLineOut = value;
                    RaisePropertyChanged(() => IsX3HPLineOut);
                }
            }
        }

        public G6SBXPageViewModel(Device device) : base(device)
        {
            // A one-time copy of the acoustic engine page's flag; later changes to that flag are
            // not followed.
            IsPageAvailable = AcousticEnginePageViewModel.IsPageAvailable;
        }

        protected override void InitFeature()
        {
            if (outputModeFeature != null) { outputModeFeature.EffectParameterValueChangedHanlder -= OnOutputModeChanged; }
            outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId");
            if (outputModeFeature != null) { outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged; }

            InitializeSpeakerHRTFFeature();
        }
        private void InitializeSpeakerHRTFFeature()
        {
            if (aggregatedSpeakerHRTFFeature != null)
            { aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder -= OnSpeakerHRTFFeatureChanged; }

            aggregatedSpeakerHRTFFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SpeakerHRTFFeatureId");
            if (aggregatedSpeakerHRTFFeature != null)
            {
                aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder += OnSpeakerHRTFFeatureChanged;
                // The backing field is set directly, so the notification is raised by hand.
                isHPLineOut = GetSpeakerHRTF();
                RaisePropertyChanged(() => IsX3HPLineOut);
            }
        }

        protected override void GetOutputMode()
        {
            isHeadphone = outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == 4u;
            RaisePropertyChanged(() => IsHeadphone);
            RaisePropertyChanged(() => IsSpeakerMode);

        }
        protected void OnOutputModeChanged(object parameters)
        {

            GetOutputMode();

            // Headphone mode picks the headphone profile. Speaker mode with HRTF off picks the
            // speaker profile. Speaker mode with HRTF on leaves the selection unchanged here.
            if (isHeadphone && selectedHPProfile != null)
            {
                SelectedProfile = selectedHPProfile;
            }

            else if (!isHeadphone && !isHPLineOut && selectedSPProfile != null)
            {
                SelectedProfile = selectedSPProfile;
            }
        }

        private void OnSpeakerHRTFFeatureChanged(object parameters)
        {
            isHPLineOut = GetSpeakerHRTF();
            RaisePropertyChanged(() => IsX3HPLineOut);

            // In speaker mode, turning HRTF on switches to the headphone profile and turning it
            // off switches to the speaker profile. In headphone mode, an HRTF change alters no
            // selection.
            if (isHPLineOut && !isHeadphone && selectedHPProfile != null)
            {
                SelectedProfile = selectedHPProfile;
            }
            else if (!isHPLineOut && !isHeadphone && selectedSPProfile != null)
            {
                SelectedProfile = selectedSPProfile;
            }
        }

        private bool GetSpeakerHRTF()
        {
            var feature = aggregatedSpeakerHRTFFeature;
            if (feature == null) return false;
            return feature.GetValue<uint>("SpeakerHRTFParameterId") == 1;
        }


        /// <summary>
        /// With sync on, both slots take the selection. Otherwise, headphone mode stores it in the
        /// HP slot only. Speaker mode with HRTF off stores it in the SP slot only. Speaker mode
        /// with HRTF on stores it in neither slot.
        /// </summary>
        protected override void UpdateHpSpSelectedPreset()
        {
            if (isSyncSPHP)
            {
                SelectedHPProfile = selectedProfile;
                SelectedSPProfile = selectedProfile;
                return;
            }

            SelectedHPProfile = isHeadphone ? selectedProfile : selectedHPProfile;

            if (!isHeadphone && !isHPLineOut)
            {
                SelectedSPProfile = selectedProfile;
            }
            if ((!isHeadphone && isHPLineOut) || isHeadphone)
            {
                SelectedSPProfile = selectedSPProfile;
            }
        }

        protected override void InitAEPageViewModel()
        {
            AcousticEnginePageViewModel = new G6AcousticEnginePageViewModel(device);
        }
    }
}
