/*
 * Bridges a device feature that has a few discrete modes to a 0 to 100 percent control value. On
 * construction it reads the feature id and picks the mode range for the three known ids. It then
 * reads the current mode and subscribes to the feature's change events, which refresh the value
 * while IsActive. EffectValueCommand pushes a user edit back by rounding the percent to the
 * nearest mode. It then re-snaps Value to that mode's percentage. isValueChanged separates user
 * edits from refreshes, so only edits are written to the device.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using System;

namespace ZalnoBex.SBConV1.ViewModels
{
    public class AggregatedModeFeatureViewModel : ViewModelBase
    {
        protected bool isEnabled;
        protected bool isValueChanged;
        private float realMaximum;
        /// <summary>
        /// Mode range for the percentage mapping; InitializeEffect overwrites both for the three
        /// recognised feature ids.
        /// </summary>
        private float realMinimum = 1;
        protected int maxPercent = 100;
        protected int minPercent;
        protected float step = 1;
        protected int effectValue;
        protected int realModeValue;
        protected string featureId;
        protected IAggregatedFeature toggleableFeature;

        protected string effectId;

        public bool IsActive { get; set; } = true;

        public AggregatedModeFeatureViewModel()
        {
        }

        public AggregatedModeFeatureViewModel(IAggregatedFeature toggleableFeature) : this(toggleableFeature, string.Empty)
        {
        }

        /// <summary>
        /// featureId must be read before InitializeEffect, which picks the mode range from it.
        /// </summary>
        public AggregatedModeFeatureViewModel(IAggregatedFeature toggleableFeature, string effectId)
        {
            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;
            this.InitializeFeature();
            this.InitializeEffect();
        }

        public bool IsEnabled
        {
            get
            {
                return true;
            }
            set
            {
                this.isEnabled = true;
            }
        }

        public int Maximum
        {
            get { return maxPercent; }
        }

        public int Minimum
        {
            get { return minPercent; }
        }

        public float Step
        {
            get
            {
                return step;
            }
            set
            {
                step = value;
                RaisePropertyChanged(() => Step);
            }
        }

        public int Value
        {
            get { return effectValue; }
            set
            {
                if (effectValue != value)
                {
                    effectValue = value;
                    // Marks a pending user edit that EffectValueAction will write to the device.
                    this.isValueChanged = true;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public int RealModeValue
        {
            get
            {
                return realModeValue;
            }
            set
            {
                if (realModeValue != value)
                {
                    realModeValue = value;
                    this.isValueChanged = true;
                    RaisePropertyChanged(() => RealModeValue);
                }
            }
        }
        public virtual RelayCommand EffectValueCommand { get; set; }

        public string FeatureId
        {
            get { return featureId; }
            set
            {
                featureId = value;
                RaisePropertyChanged(() => FeatureId);
            }
        }

        protected void InitializeFeature()
        {
            // Only a concrete AggregatedFeature supplies the id; otherwise featureId stays null
            // and none of the mode ranges match.
            AggregatedFeature Afeature = this.toggleableFeature as AggregatedFeature;
            if (Afeature != null)
            {
                this.featureId = Afeature.FeatureId;
            }
        }

        protected virtual void InitializeEffect()
        {
            if ("CMSSSurroundFeatureId".Equals(featureId))
            {
                realMaximum = 2;
                realMinimum = 0;
            }
            else if ("SVMFeatureId".Equals(featureId))
            {
                realMaximum = 2;
                realMinimum = 0;
            }
            else if ("DialogAdvantageFeatureId".Equals(featureId))
            {
                realMaximum = 3;
                realMinimum = 0;
            }
            // One mode as a percentage: range 0 to 2 gives 50, range 0 to 3 gives 33.
            step = CalculatePercentage(1);
            this.GetCurrentValue();
            // Parameter changes and toggles both re-read the mode, so outside changes reach Value.
            toggleableFeature.EffectParameterValueChangedHanlder += this.OnEffectValueChanged;
            toggleableFeature.FeatureToggledHandler += this.OnEffectValueChanged;
            this.EffectValueCommand = new RelayCommand(new Action<object>(EffectValueAction));
        }

        /// <summary>
        /// Refreshes from the device: RealModeValue goes through its setter to raise the change
        /// notice, and the percent is written to the field so it is not taken as an edit.
        /// </summary>
        private void GetCurrentValue()
        {
            int realMode = 0;

            if ("CMSSSurroundFeatureId".Equals(featureId))
            {
                realMode = (int)(this.toggleableFeature as IAggregatedCMSSFeature).GetCMSSMode();
                Util.PrintDebug("cmssMode = " + realMode.ToString());

            }
            else if ("SVMFeatureId".Equals(featureId))
            {
                realMode = (int)(this.toggleableFeature as IAggregatedSvmFeature).GetSvmPlusMode();
                Util.PrintDebug("svmPlusMode = " + realMode.ToString());
            }
            else if ("DialogAdvantageFeatureId".Equals(featureId))
            {
                realMode = (int)(this.toggleableFeature as IAggregatedDialogAdvantageFeature).GetDialogAdvantageMode();
                Util.PrintDebug("dialogAdvantage Mode = " + realMode.ToString());
            }

            this.RealModeValue = realMode;
            this.effectValue = CalculatePercentage(this.realModeValue);
            // RealModeValue's setter set the flag; clearing it keeps a device refresh from being
            // written back.
            isValueChanged = false;
            RaisePropertyChanged(() => Value);
        }

        private void SetCurrentValue(int mode)
        {
            // Writes to the device only when the mode differs from the one already held.
            if (mode != realModeValue)
            {
                this.RealModeValue = mode;
                if ("CMSSSurroundFeatureId".Equals(featureId))
                {
                    (this.toggleableFeature as IAggregatedCMSSFeature).SetCMSSMode((CMSSMode)mode);
                }
                else if ("SVMFeatureId".Equals(featureId))
                {
                    (this.toggleableFeature as IAggregatedSvmFeature).SetSvmPlusMode((SVMPlusMode)mode);
                }
                else if ("DialogAdvantageFeatureId".Equals(featureId))
                {
                    (this.toggleableFeature as IAggregatedDialogAdvantageFeature).SetDialogAdvantageMode((DialogAdvantageMode)mode);
                }
            }
            // Always re-snaps Value to the chosen mode, so a drag to 40 on range 0 to 2 ends at
            // 50.
            this.effectValue = CalculatePercentage(this.realModeValue);
            RaisePropertyChanged(() => Value);
        }

        protected virtual void OnEffectValueChanged(Object paras)
        {
            // An inactive model ignores device events, so Value stays at its last state until a
            // later event while active.
            if (!this.IsActive)
            {
                return;
            }
            this.GetCurrentValue();
        }

        protected int CalculatePercentage(double value)
        {
            int percent = 0;
            try
            {
                // Linear map from mode to percent with +0.5 rounding. Mode 2 on range 0 to 3 gives
                // 100 / 3 × 2 + 0.5 = 67.17, truncated to 67.
                percent = (int)((this.Maximum - this.Minimum) / (realMaximum - realMinimum) * (value - realMinimum) + 0.5);
            }
            catch
            {
            }
            return percent;
        }

        private float CalculateValue(int percent)
        {
            float realValue = 0;
            try
            {
                // Inverse of CalculatePercentage without rounding; the caller rounds. Percent 67
                // on range 0 to 3 gives 2.01.
                realValue = (realMaximum - realMinimum) / (this.Maximum - this.Minimum) * percent + realMinimum;
            }
            catch
            {
            }
            return realValue;
        }

        protected virtual void EffectValueAction(object parameters)
        {
            if (!this.IsActive)
            {
                return;
            }

            if (this.toggleableFeature != null)
            {
                // Only pending edits inside Minimum..Maximum are written; refreshes leave
                // isValueChanged false.
                if (this.isValueChanged && this.Value >= this.minPercent && this.Value <= this.maxPercent)
                {
                    // Adding 0.5 before the cast rounds to the nearest mode: 40 on range 0 to 2
                    // gives 0.8 + 0.5, so mode 1.
                    int value = (int)(CalculateValue(Value) + 0.5);
                    isValueChanged = false;
                    SetCurrentValue(value);
                }
            }
        }
    }
}
