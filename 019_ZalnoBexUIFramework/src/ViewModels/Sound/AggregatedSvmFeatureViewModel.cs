/*
 * Drives a slider-style control for an aggregated SVM feature whose mode is off, on or normal. Off
 * and on are shown by moving Value past Minimum or Maximum by a fixed extension, while in normal
 * mode the base class follows the effect value. Device toggles re-read the mode through
 * UpdateMode.
 */
using System;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class AggregatedSvmFeatureViewModel : AggregatedFeatureViewModel
    {
        private Int32 svmMode;
        private AggregatedSvmFeature svmModeFeature;
        public Int32 SvmMode
        {
            get
            {
                return this.svmMode;
            }
            set
            {
                if (this.svmMode != value)
                {
                    this.svmMode = value;
                    // Any integer is cast to SVMMode and sent to the feature before the view is
                    // notified.
                    this.svmModeFeature.SetSvmMode((SVMMode)this.svmMode);
                    this.RaisePropertyChanged(() => this.SvmMode);
                }
            }
        }

        public Int32 ExtendLength
        {
            get
            {
                return Utils.Constants.CircularModeControlExtendLength;
            }
        }
        public AggregatedSvmFeatureViewModel(AggregatedSvmFeature svmFeature, String effectId) : base(svmFeature, effectId)
        {
            this.svmModeFeature = svmFeature;
            this.svmMode = (Int32)this.svmModeFeature.GetSvmMode();
            // Example: with Minimum 0, Maximum 100 and ExtendLength 10, off puts Value at -10 and
            // on puts it at 110. Normal mode leaves Value as the base constructor set it.
            if (this.svmMode == (Int32)SVMMode.SVM_OFF)
            {
                this.Value = this.Minimum - this.ExtendLength;
            }
            else if (this.svmMode == (Int32)SVMMode.SVM_ON)
            {
                this.Value = this.Maximum + this.ExtendLength;
            }
            this.svmModeFeature.FeatureToggledHandler += new FeatureToggledDelegate(this.UpdateMode);
        }

        private void UpdateMode(object paras)
        {
            this.svmMode = (Int32)this.svmModeFeature.GetSvmMode();
            this.RaisePropertyChanged(() => this.SvmMode);

            if (this.svmMode == (Int32)SVMMode.SVM_OFF)
            {
                this.Value = this.Minimum - this.ExtendLength;
            }
            else if (this.svmMode == (Int32)SVMMode.SVM_ON)
            {
                this.Value = this.Maximum + this.ExtendLength;
            }
            else
            {
                // In normal mode nothing here sets Value, so the base effect-value handling is
                // asked to refresh it.
                OnEffectValueChanged(null);
            }

        }
        protected override void OnEffectValueChanged(object paras)
        {
            // Effect value updates pass to the base only in SVM_NORMAL mode, so this path does not
            // replace the off or on positions set from ExtendLength.
            if (this.svmModeFeature.GetSvmMode() != SVMMode.SVM_NORMAL)
            {
                return;
            }
            base.OnEffectValueChanged(paras);

        }
    }
}
