/*
 * Page view model that explains why the SXFi effect is unavailable, using two device features it
 * watches itself: a stereo-direct feature and an output-target feature. Their change events update
 * the isDirectMode and isHeadphone flags. They then raise notifications for the disabled-info text
 * and, for output changes, for availability. IsHeadphoneMode reports the cached flag. That flag
 * comes from the base class check only when no output-target feature exists.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.SXFI;

namespace Talrerio.SBConnect2.X3.ViewModels.SXFI
{
    public class SXFiPageViewModel : SuperXFiPageViewModel
    {
        private AggregatedFeature aggregatedStereoDirectFeature = null;
        /// <summary>
        /// Both flags stay false when the constructor returns early for an unavailable page.
        /// </summary>
        private bool isDirectMode = false;

        private AggregatedFeature outputTargetFeature = null;
        private bool isHeadphone = false;

        public override string SXFiDisabledInfo
        {
            get
            {
                string info = string.Empty;

                // The order matters: a non-headphone output always wins, then direct mode. For
                // example, headphone output with direct mode off yields the third message.
                if (!IsHeadphoneMode())
                {
                    info = string.Format(Utility.GetLocalizedValue<string>("resDisabledInfoInSPMode"), Utility.GetLocalizedValue<string>("resSuperXFiTitle"));
                }
                else if (isDirectMode)
                {
                    info = string.Format(Utility.GetLocalizedValue<string>("resDisabledInfoInDirect"), Utility.GetLocalizedValue<string>("resSuperXFiTitle"));
                }
                else
                {
                    info = string.Format(Utility.GetLocalizedValue<string>("resDisabledInfoInScout"), Utility.GetLocalizedValue<string>("resSuperXFiTitle"));
                }

                return info;
            }
        }

        public SXFiPageViewModel(Device device) : base(device)
        {
            if (!IsPageAvailable)
            {
                return;
            }

            InitStereoDirectFeature();
            InitOutputTargetFeature();

            GetOutputMode();
        }

        private void InitStereoDirectFeature()
        {
            if (aggregatedStereoDirectFeature != null)
            {
                // Detaching first keeps a repeated init from subscribing the handler twice.
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder -= OnStereoDirectFeatureChanged;
            }

            aggregatedStereoDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "StereoDirectFeatureId", EDataFlow.Out);

            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder += OnStereoDirectFeatureChanged;
                isDirectMode = GetStereoDirect();
            }
        }

        private void InitOutputTargetFeature()
        {
            if (outputTargetFeature != null)
            {
                // Detaching first keeps a repeated init from subscribing the handler twice.
                outputTargetFeature.EffectParameterValueChangedHanlder -= OnOutputTargetChanged;
            }

            outputTargetFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.Out);

            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder += OnOutputTargetChanged;

                var value = outputTargetFeature.GetValue<uint>("MultiplexOutputParameterId");
                // The flag is set only when the parameter equals the Headphone value; any other
                // output counts as not headphone.
                isHeadphone = value == (uint)SoundCoreMultiplexOutput.Headphone;
            }
        }

        private void OnStereoDirectFeatureChanged(object parameters)
        {
            object value = (parameters as IPropertyChangedEvent)?.GetValue();

            // An event carrying a uint treats any nonzero value as direct mode. Otherwise the
            // state is read again from the feature.
            if (value != null && value is uint)
            {
                isDirectMode = ((uint)value != 0);
            }
            else
            {
                isDirectMode = GetStereoDirect();
            }

            RaisePropertyChanged(() => SXFiDisabledInfo);
        }

        protected bool GetStereoDirect()
        {
            var feature = aggregatedStereoDirectFeature;
            if (feature == null)
                return true;

            // With no feature, the method returns true before any read.
            uint val = feature.GetValue<uint>("StereoDirectParameterId");
            // This tests bit 5 (mask 32). For example, 0x21 gives true and 0x01 gives false.
            return ((val & (1 << 5)) != 0);
        }

        protected override bool IsHeadphoneMode()
        {
            return isHeadphone;
        }

        private void OnOutputTargetChanged(object parameters)
        {
            var changeEvent = parameters as Talrerio.Platform.Devices.Features.IPropertyChangedEvent;
            // Speaker-config firmware updates arrive on the same handler and are ignored, so they
            // leave the output flag unchanged.
            if (changeEvent?.GetEffectParameterId() == "SpeakerConfigFirmwareParameterId")
            {
                return;
            }

            object value = changeEvent?.GetValue();
            
            // A null value or a missing event object sets the flag to false.
            if (value != null && (uint)value == (uint)SoundCoreMultiplexOutput.Headphone)
            {
                isHeadphone = true;
            }
            else
            {
                isHeadphone = false;
            }

            RaisePropertyChanged(() => IsSXFiAvailable);
            RaisePropertyChanged(() => SXFiDisabledInfo);
        }

        private void GetOutputMode()
        {
            if (outputTargetFeature == null)
            {
                // The base class is asked only when there is no output-target feature. Otherwise
                // the flag is kept current by OnOutputTargetChanged.
                isHeadphone = base.IsHeadphoneMode();
            }
        }

        protected override void OnOutputModeChanged(object parameters)
        {
            GetOutputMode();
            RaisePropertyChanged(() => IsSXFiAvailable);
            RaisePropertyChanged(() => SXFiDisabledInfo);
        }
    }
}
