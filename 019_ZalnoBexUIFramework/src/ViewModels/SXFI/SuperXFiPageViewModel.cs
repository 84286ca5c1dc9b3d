using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;

namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    /// <summary>
    /// Super X-Fi page of a device with the SuperXFiFeatureId feature. Super X-Fi works on
    /// headphones only, so it is offered while the output is a headphone and the master feature
    /// (set by the product) is available.
    /// </summary>
    public class SuperXFiPageViewModel : ProductPageViewModel
    {
        protected IAggregatedFeatureAsync sxfiFeature;
        protected AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        private Feature sxfiMasterFeature;

        /// <summary>
        /// The headphone choice shown inside this page.
        /// </summary>
        public HeadphonePageViewModel HeadphonePageViewModel { get; set; }

        public Feature SXFiMasterFeature
        {
            get { return sxfiMasterFeature; }
            set
            {
                if (sxfiMasterFeature != null)
                {
                    sxfiMasterFeature.UpdateFeatureAvailabilityHandler -= OnMasterAvailabilityChanged;
                }
                sxfiMasterFeature = value;
                if (sxfiMasterFeature != null)
                {
                    sxfiMasterFeature.UpdateFeatureAvailabilityHandler += OnMasterAvailabilityChanged;
                }
                RaisePropertyChanged(() => SXFiMasterFeature);
                RaisePropertyChanged(() => IsSXFiAvailable);
            }
        }

        public bool IsSXFiAvailable => IsHeadphoneMode() && (sxfiMasterFeature == null || sxfiMasterFeature.Available);

        /// <summary>
        /// Why Super X-Fi is greyed out; here only the speaker-output case is known.
        /// </summary>
        public virtual string SXFiDisabledInfo => string.Format(Utility.GetLocalizedValue<string>("resDisabledInfoInSPMode"), Utility.GetLocalizedValue<string>("resSuperXFiTitle"));

        public SuperXFiPageViewModel(Device device) : base(device)
        {
            sxfiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId");
            IsPageAvailable = sxfiFeature != null;

            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnOutputModeChanged;
            }
        }

        protected virtual bool IsHeadphoneMode()
        {
            var mode = aggregatedSpeakerConfigFeature?.GetSpeakerConfig()?.SpeakerMode;
            return mode == SpeakerMode.Headphone || mode == SpeakerMode.HeadphoneVirtualist;
        }

        protected virtual void OnOutputModeChanged(object parameters)
        {
            RaisePropertyChanged(() => IsSXFiAvailable);
            RaisePropertyChanged(() => SXFiDisabledInfo);
        }

        private void OnMasterAvailabilityChanged()
        {
            RaisePropertyChanged(() => IsSXFiAvailable);
        }
    }
}
