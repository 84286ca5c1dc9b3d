/*
 * Exposes one equalizer band of a device effect to a slider-style view. The constructor that takes
 * a feature reads the band's range, step and current level from that feature at the given effect
 * id and index, then subscribes to its parameter-change event. Changes on the device side come in
 * through OnEffectValueChanged and update Value. The user's level goes out only when
 * EffectValueCommand runs, which writes Value back through SetValue, so setting Value alone never
 * writes to the device.
 */
using System;
using GalaSoft.MvvmLight;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Storage.Preset.Eq;
using System.Reflection;
using log4net;

namespace ZalnoBex.UI.Framework.ViewModels.Equalizer
{
    using GalaSoft.MvvmLight.Command;

    public class EqBandViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected RelayCommand effectValueCommand;
        protected float maximum = 1.0f;
        protected float minimum;
        protected EqBandType bandType;
        protected float step;
        protected IAggregatedFeature toggleableFeature;
        protected string effectId;
        protected int index;
        /// <summary>
        /// Band centre frequencies in Hz, looked up by band index, so index must lie between 0 and
        /// 9 when InitializeEffect runs.
        /// </summary>
        private readonly int[] freqs = new int[] { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };
        protected EqBandConfig bandConfig = new EqBandConfig();

        /// <summary>
        /// Leaves the band unbound: range 0 to 1, no feature, and a command that does nothing when
        /// run.
        /// </summary>
        public EqBandViewModel()
        {
            effectValueCommand = new RelayCommand(EffectValueAction);
        }

        public EqBandViewModel(IAggregatedFeature toggleableFeature, string effectId, int index)
        {
            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;
            this.index = index;
            effectValueCommand = new RelayCommand(EffectValueAction);
            // Without a feature there is nothing to read, so the defaults stay in place.
            if (toggleableFeature != null)
            {
                InitializeEffect();
            }
        }

        public float Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
            }
        }
        public float Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
            }
        }

        public EqBandType BandType
        {
            get { return bandType; }
            set { bandType = value; }
        }

        public float Value
        {
            get { return bandConfig.Value; }
            set
            {
                bandConfig.Value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// Short label for the band frequency: the plain number below 1000, otherwise whole
        /// thousands with a k suffix, e.g. 125 gives "125" and 16000 gives "16k".
        /// </summary>
        public string Tag
        {
            get
            {
                if (bandConfig.Frequency < 1000)
                {
                    return bandConfig.Frequency.ToString();
                }
                else
                {
                    return (bandConfig.Frequency / 1000).ToString() + "k";
                }
            }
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

        public RelayCommand EffectValueCommand
        {
            get
            {
                return effectValueCommand;
            }
        }

        protected virtual void InitializeEffect()
        {
            // An empty effect id skips all reads and the subscription, leaving the default range
            // and no frequency.
            if (!string.IsNullOrEmpty(effectId))
            {
                var config = toggleableFeature.GetRangeConfig<float>(effectId, index);
                maximum = config.Max;
                minimum = config.Min;
                step = config.Granularity;
                // Goes through the Value setter so bound views are told of the initial level.
                Value = toggleableFeature.GetValue<float>(effectId, index);
                bandConfig.Frequency = freqs[index];
                toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
                effectValueCommand = new RelayCommand(EffectValueAction);
            }
        }
        protected virtual void OnEffectValueChanged(object parameters)
        {
            IPropertyChangedEvent propEvt = (IPropertyChangedEvent)parameters;
            var value = propEvt?.GetValue();
            IDeviceRepositoryKey key = propEvt?.GetRepositoryKey();


            // A float for this band's index updates Value and a float for another index is
            // ignored. Any other payload, including null, makes the band read its own value again
            // from the feature.
            if (value != null && value is float)
            {
                var v = (float)value;
                if (key.HasIndex && key.Index == index)
                {
                    Value = v;
                }
            }
            else
            {
                Value = toggleableFeature.GetValue<float>(effectId, index);
            }
        }

        /// <summary>
        /// Sends the current Value to the device for this effect and index; this is the only path
        /// from the view to the feature.
        /// </summary>
        protected virtual void EffectValueAction()
        {
            if (toggleableFeature != null)
            {
                toggleableFeature.SetValue<float>(bandConfig.Value, effectId, index);
            }
        }
    }
}
