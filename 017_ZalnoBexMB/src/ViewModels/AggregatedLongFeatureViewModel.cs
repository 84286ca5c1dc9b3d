/*
 * Specialises the percent-mapped effect view model for parameters whose device range is a long
 * integer rather than a float. It replaces the effect setup, the device-change callback, both
 * conversions and the write action, and keeps its own realMaximum and realMinimum, which the base
 * class's private fields and conversions never see. Step stays an unrounded fractional percent,
 * and Math.Round turns converted values into whole percents.
 */
using System;
using GalaSoft.MvvmLight;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Selections;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Features.Effects;
using log4net;

namespace ZalnoBex.MB.ViewModels
{
    public class AggregatedLongFeatureViewModel:AggregatedFeatureViewModel
    {
        private long realMaximum;
        private long realMinimum = 1;

        public AggregatedLongFeatureViewModel()
        {
        }

        public AggregatedLongFeatureViewModel(IAggregatedFeature toggleableFeature): this(toggleableFeature, string.Empty)
        {            
        }

        public AggregatedLongFeatureViewModel(IAggregatedFeature toggleableFeature, string effectId):base(toggleableFeature, effectId)
        {
        }

        /// <summary>
        /// Runs from the base constructor before this class's constructor body; the realMinimum
        /// field initializer has already run by then.
        /// </summary>
        protected override void InitializeEffect()
        {
            if (!String.IsNullOrEmpty(effectId))
            {
                EffectParameterRangeConfig<long> effectCrossDeviceRangeConfig = this.toggleableFeature.GetRangeConfig<long>(this.effectId);
                realMaximum = effectCrossDeviceRangeConfig.Max;
                realMinimum = effectCrossDeviceRangeConfig.Min;
                // The step is not rounded here: range 0..200 with granularity 1 gives 100 / 200 *
                // 1 = 0.5 percent.
                step = (Maximum - Minimum) / (float)(realMaximum - realMinimum) * effectCrossDeviceRangeConfig.Granularity;
                // The long argument binds to this class's CalculatePercentage, not the base's
                // double version, so these bounds are the ones used.
                effectValue = (int)Math.Round(CalculatePercentage(this.toggleableFeature.GetValue<long>(this.effectId)));
                this.toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;

                EffectValueCommand = new RelayCommand(EffectValueAction);
            }
        }

        /// <summary>
        /// Runs whether or not IsActive is set, and assigns through the Value setter, so a changed
        /// percent is notified and also marks isValueChanged.
        /// </summary>
        protected override void OnEffectValueChanged(Object paras)
        {
            EffectParameterRangeConfig<long> effectCrossDeviceRangeConfig = this.toggleableFeature.GetRangeConfig<long>(this.effectId);
            realMaximum = effectCrossDeviceRangeConfig.Max;
            realMinimum = effectCrossDeviceRangeConfig.Min;
            Step = (Maximum - Minimum) / (float)(realMaximum - realMinimum) * effectCrossDeviceRangeConfig.Granularity;

            Value = (int)Math.Round(CalculatePercentage(this.toggleableFeature.GetValue<long>(this.effectId)));
        }

        protected float CalculatePercentage(long value)
        {
            // No rounding is applied here; callers round to the nearest percent. Example: range
            // 0..200 and value 101 give 50.5, which becomes 50 (to even).
            return (Maximum - Minimum) / (float)(realMaximum - realMinimum) * (value - realMinimum);
        }

        private long CalculateValue(int percent)
        {
            // Rounds to the nearest device value. Example: range 0..3 at 33% gives 0.99, which
            // becomes 1.
            return (long)Math.Round((double)(realMaximum - realMinimum) * percent / (Maximum - Minimum)) + realMinimum;
        }

        /// <summary>
        /// Ignores IsActive and isValueChanged: any Value within minPercent..maxPercent is written,
        /// even one that came from the device.
        /// </summary>
        protected override void EffectValueAction(object parameters)
        {
            if (this.toggleableFeature != null)
            {
                if (Value < minPercent || Value > maxPercent)
                {
                    return;
                }
                this.toggleableFeature.SetValue(CalculateValue(Value), this.effectId);
            }
        }
    }
}
