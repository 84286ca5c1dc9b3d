/*
 * Maps a device parameter with a long range onto the base view model's Minimum..Maximum slider
 * range and back. InitializeEffect reads the range config, sets the step and the first slider
 * value, subscribes to device changes and creates the command. OnEffectValueChanged re-reads the
 * range and value whenever the device reports a change. EffectValueAction converts the slider
 * value back and writes it to the device. Example: slider 0..100, device 1..11 and granularity 1
 * give a step of 10, and a device value of 6 maps to 50.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.ViewModels;

namespace Talrerio.SXFiConnect.SX.ViewModels
{
    public class AggregatedLongFeatureViewModel:AggregatedFeatureViewModel
    {
        public AggregatedLongFeatureViewModel()
        { }

        public AggregatedLongFeatureViewModel(IAggregatedFeature toggleableFeature) : this(toggleableFeature, "")
        { }

        public AggregatedLongFeatureViewModel(IAggregatedFeature toggleableFeature, string effectId) : base(toggleableFeature, effectId)
        { }

        private long realMaximum;
        /// <summary>
        /// These defaults stay in use until a range config is read.
        /// </summary>
        private long realMinimum = 1;
        protected override void InitializeEffect()
        {
            // Without an effect id nothing is read or subscribed, and the command stays unset.
            if (!string.IsNullOrEmpty(this.effectId))
            {
                EffectParameterRangeConfig<long> config = this.toggleableFeature.GetRangeConfig<long>(this.effectId);
                this.realMaximum = config.Max;
                this.realMinimum = config.Min;
                // Expresses one device granularity unit in slider units.
                this.step = (this.Maximum - this.Minimum) / (float)(this.realMaximum - this.realMinimum) * config.Granularity;
                this.effectValue =(int) System.Math.Round(this.CalculatePercentage(this.toggleableFeature.GetValue<long>(this.effectId)));
                this.toggleableFeature.EffectParameterValueChangedHanlder += this.OnEffectValueChanged;
                this.EffectValueCommand = new ZalnoBex.UI.Framework.ViewModels.RelayCommand(this.EffectValueAction);
            }
        }

        protected override void OnEffectValueChanged(object paras)
        {
            // The range is read again because it can change along with the value. Step and Value
            // are set through their properties here, not through the fields used during
            // initialisation.
            EffectParameterRangeConfig<long> config = this.toggleableFeature.GetRangeConfig<long>(this.effectId);
            this.realMaximum = config.Max;
            this.realMinimum = config.Min;
            this.Step = (this.Maximum - this.Minimum) / (float)(this.realMaximum - this.realMinimum) * config.Granularity;
            this.Value = (int)System.Math.Round(this.CalculatePercentage(this.toggleableFeature.GetValue<long>(this.effectId)));
        } 

        protected float CalculatePercentage(long value)
        {
            // Linear map from device units to slider units, offset by realMinimum.
            return (this.Maximum - this.Minimum) / (float)(this.realMaximum - this.realMinimum) * (value - this.realMinimum);
        }

        /// <summary>
        /// With the ranges from the example above, CalculateValue(50) gives round(10 × 50 / 100) +
        /// 1 = 6.
        /// </summary>
        private long CalculateValue(int percent)
        {            
            // Converts a percent back into the nearest device value, offset by realMinimum.
            return (long)System.Math.Round((double)(this.realMaximum - this.realMinimum) * percent / (this.Maximum - this.Minimum)) + this.realMinimum;
        }

        protected override void EffectValueAction(object parameters)
        {
            if (this.toggleableFeature != null)
            {
                // Slider values outside minPercent..maxPercent are dropped without writing to the
                // device.
                if (this.Value < this.minPercent || this.Value > this.maxPercent)
                {
                    return;
                }
                this.toggleableFeature.SetValue(this.CalculateValue(this.Value), this.effectId);
            }
        }
    }
}
