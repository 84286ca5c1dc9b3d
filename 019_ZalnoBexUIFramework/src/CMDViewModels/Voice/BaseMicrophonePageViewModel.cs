/*
 * Picks the first capture endpoint among the device's mixer endpoints, wraps it in a
 * MixerEndpointViewModel, and marks the page available only when one is found. The voice test
 * toggle starts and stops the test on that endpoint. The two master feature properties drive the
 * availability flags, which are raised again whenever either feature is set, and also when the
 * voice clarity master reports a change. Subclasses override the virtual members to add a mic-type
 * switch or to change what the page reports.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;

namespace ZalnoBex.UI.Framework.CMDViewModels.Voice
{
    /// <summary>
    /// Microphone tab of a product's voice page: the device's capture endpoint, the voice test that
    /// plays the microphone back, and the voice clarity and voice morph master features handed in by
    /// the product. The page is available when the device has a capture endpoint.
    /// </summary>
    public class BaseMicrophonePageViewModel : ProductPageViewModel
    {
        private readonly IVoiceTest voiceTest = new VoiceTest();
        private bool isVoiceTesting;
        private Feature vcMasterFeature;
        private Feature voiceMorphFeature;

        protected string selectedMicType;

        public ObservableCollection<string> MicTypeDisplay { get; } = new ObservableCollection<string>();

        public MixerEndpointViewModel MicVM { get; protected set; }

        public BaseMicrophonePageViewModel(Device device) : base(device)
        {
            // FirstOrDefault gives null when the device has no capture endpoint, which leaves
            // MicVM null and the page unavailable.
            var micEndpoint = DeviceManager.Instance.GetMixerDeviceEndpoints(device).FirstOrDefault(e => e.DataFlow == EDataFlow.eCapture);
            if (micEndpoint != null)
            {
                MicVM = new MixerEndpointViewModel();
                MicVM.DeviceEndpoint = micEndpoint;
                MicVM.InitAudioQualities();
            }
            IsPageAvailable = MicVM != null;

            // This virtual call runs from the base constructor, so an override runs before the
            // subclass's constructor body has assigned anything.
            InitStereoMicFeature();
        }

        public virtual Feature VoiceMorphFeature
        {
            get { return voiceMorphFeature; }
            set
            {
                // No handler is attached here, unlike VCMasterFeature, so voice morph availability
                // is only rechecked when this property is set.
                voiceMorphFeature = value;
                RaisePropertyChanged(() => VoiceMorphFeature);
                UpdateFeatureAvailability();
            }
        }

        public Feature VCMasterFeature
        {
            get { return vcMasterFeature; }
            set
            {
                // The old feature is unhooked before being replaced, so a replaced feature no
                // longer triggers updates on this page; assigning the same feature again detaches
                // and reattaches it once.
                if (vcMasterFeature != null)
                {
                    vcMasterFeature.UpdateFeatureAvailabilityHandler -= UpdateFeatureAvailability;
                }
                vcMasterFeature = value;
                if (vcMasterFeature != null)
                {
                    vcMasterFeature.UpdateFeatureAvailabilityHandler += UpdateFeatureAvailability;
                }
                RaisePropertyChanged(() => VCMasterFeature);
                UpdateFeatureAvailability();
            }
        }

        /// <summary>
        /// A missing master feature means the device has no such processing.
        /// </summary>
        public bool IsVCMasterAvailable => VCMasterFeature != null && VCMasterFeature.Available;

        public bool IsVoiceMorphAvailable => VoiceMorphFeature != null && VoiceMorphFeature.Available;

        public virtual bool IsRecordMuxProduct => false;

        public virtual string VoiceMorphTestDisabledInfo => string.Empty;

        public virtual bool IsMicPageAvailable => IsPageAvailable;

        public virtual bool IsMicTypeAvailable => false;

        public virtual string SelectedMictType
        {
            get { return selectedMicType; }
            set
            {
                selectedMicType = value;
                RaisePropertyChanged(() => SelectedMictType);
            }
        }

        /// <summary>
        /// True plays the microphone back through the voice test; false stops it.
        /// </summary>
        public bool IsVoiceTesting
        {
            get { return isVoiceTesting; }
            set
            {
                // Setting the current value again does nothing and raises no change.
                if (isVoiceTesting == value)
                {
                    return;
                }
                // A start request without an endpoint leaves the flag false and raises no change,
                // so a bound toggle reads false again.
                if (value && MicVM?.DeviceEndpoint != null)
                {
                    voiceTest.StartTest(MicVM.DeviceEndpoint);
                    isVoiceTesting = true;
                    RaisePropertyChanged(() => IsVoiceTesting);
                }
                else if (!value)
                {
                    StopTest();
                }
            }
        }

        /// <summary>
        /// Stops the test, clears the flag and raises the change even when no test was running.
        /// </summary>
        public void StopTest()
        {
            voiceTest.StopTest();
            isVoiceTesting = false;
            RaisePropertyChanged(() => IsVoiceTesting);
        }

        protected virtual void UpdateFeatureAvailability()
        {
            RaisePropertyChanged(() => IsVCMasterAvailable);
            RaisePropertyChanged(() => IsVoiceMorphAvailable);
        }

        /// <summary>
        /// Products with a mono/stereo microphone switch fill MicTypeDisplay here.
        /// </summary>
        protected virtual void InitStereoMicFeature()
        {
        }
    }
}
