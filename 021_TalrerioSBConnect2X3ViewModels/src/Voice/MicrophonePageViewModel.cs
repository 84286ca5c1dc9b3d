/*
 * Microphone page view model that adds a mono/stereo microphone choice backed by a stereo-mic
 * device feature. It also forwards voice-morph availability updates as notifications.
 * InitStereoMicFeature fills the two-entry choice list and reads the current state. The
 * SelectedMictType setter writes a new choice back to the feature.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels.Voice;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;

namespace Talrerio.SBConnect2.X3.ViewModels.Voice
{
    public class MicrophonePageViewModel : BaseMicrophonePageViewModel
    {
        private Feature voiceMorphFeature;
        private IAggregatedFeature stereoMicFeature;

        public override Feature VoiceMorphFeature
        {
            get
            {
                return voiceMorphFeature;
            }
            set
            {
                if (voiceMorphFeature != null)
                {
                    // Detaching the old feature stops its availability updates from reaching this
                    // page. A null value is stored without a notification.
                    voiceMorphFeature.UpdateFeatureAvailabilityHandler -= this.UpdateFeatureAvailability;
                }

                voiceMorphFeature = value;

                if (voiceMorphFeature != null)
                {
                    voiceMorphFeature.UpdateFeatureAvailabilityHandler += this.UpdateFeatureAvailability;
                    RaisePropertyChanged(() => VoiceMorphFeature);
                }
            }
        }
        public override bool IsRecordMuxProduct => false;

        /// <summary>
        /// The message is filled with the endpoint name of MicVM.
        /// </summary>
        public override string VoiceMorphTestDisabledInfo => string.Format(Utility.GetLocalizedValue<string>("resVoiceMorphTestDisabledInfo"), MicVM.EndpointName);

        public override bool IsMicPageAvailable => true;

        public MicrophonePageViewModel(Device device)
            : base(device)
        {
        }

        protected override void UpdateFeatureAvailability()
        {
            RaisePropertyChanged(() => IsVCMasterAvailable);
            RaisePropertyChanged(() => IsVoiceMorphAvailable);
        }

        /// <summary>
        /// The mic-type choice is offered only when InitStereoMicFeature found the feature.
        /// </summary>
        public override bool IsMicTypeAvailable => stereoMicFeature != null;

        public override string SelectedMictType
        {
            get
            {
                return selectedMicType;
            }

            set
            {
                if (selectedMicType != value)
                {
                    selectedMicType = value;
                    SelectedMicTypeChanged();
                    RaisePropertyChanged(() => SelectedMictType);
                }
            }
        }

        protected override void InitStereoMicFeature()
        {
            stereoMicFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "StereoMicFeatureId", EDataFlow.Out);

            if (stereoMicFeature != null)
            {
                // The entry order is the contract that SelectedMicTypeChanged relies on: index 0
                // is mono and index 1 is stereo.
                MicTypeDisplay.Clear();
                MicTypeDisplay.Add(Utility.GetLocalizedValue<string>("resMicMono"));
                MicTypeDisplay.Add(Utility.GetLocalizedValue<string>("resMicStereo"));

                int index = stereoMicFeature.IsEnabled() ? 1 : 0;
                // This assigns the backing field rather than the property, so the initial read
                // does not write the state back to the feature.
                selectedMicType = MicTypeDisplay[index];
                RaisePropertyChanged(() => SelectedMictType);
            }
        }

        private void SelectedMicTypeChanged()
        {
            int index = MicTypeDisplay.IndexOf(selectedMicType);
            // Index 0 (mono) disables the feature and any other index enables it. Nothing happens
            // when no feature was found.
            stereoMicFeature?.SetEnabled(index == 0 ? false : true);
        }
    }
}
