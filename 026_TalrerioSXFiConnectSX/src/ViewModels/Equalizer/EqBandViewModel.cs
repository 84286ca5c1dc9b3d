/*
 * Binds one equalizer band to a device effect parameter. On construction it reads the band's
 * range, step and current value from the feature and subscribes to its parameter change event.
 * Device-side changes re-read the value through that event. UI-side changes go through Value into
 * bandConfig and reach the device when EffectValueCommand runs EffectValueAction.
 */
using System;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Units;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using Talrerio.Platform.Storage.Preset.Eq;
using System.Reflection;
using log4net;

namespace Talrerio.SXFiConnect.SX.ViewModels.Equalizer
{
    public class EqBandViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected RelayCommand effectValueCommand;
        protected float maximum = 1.0f;
        protected float minimum;
        protected EqBandType bandType;
        protected float step;
        protected IAggregatedFeature toggleableFeature;
        protected EqBandConfig bandConfig = new EqBandConfig();
        protected string effectId;
        protected int index;
        /// <summary>
        /// Band frequencies in Hz, looked up by band index, so index must be 0 to 9 or the lookup
        /// in InitializeEffect throws IndexOutOfRangeException.
        /// </summary>
        private readonly int[] freqs = { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };

        public EqBandViewModel()
        {
            // Without a feature the command still exists, but EffectValueAction does nothing
            // because toggleableFeature stays null.
            effectValueCommand = new RelayCommand(EffectValueAction);
        }

        public EqBandViewModel(IAggregatedFeature toggleableFeature, string effectId, int index)
        {
            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;
            this.index = index;

            effectValueCommand = new RelayCommand(EffectValueAction);

            // A null feature skips initialization. The range stays 0 to 1, the step stays 0 and no
            // frequency is taken from freqs.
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
            get
            {
                return bandType;
            }
            set
            {
                bandType = value;
            }
        }

        public float Value
        {
            get
            {
                return bandConfig.Value;
            }
            set
            {
                // Only bandConfig changes and bindings are notified; nothing is written to the
                // device here.
                bandConfig.Value = value;

                RaisePropertyChanged(() => Value);
            }
        }

        public string Tag
        {
            get
            {
                // Frequencies of 1000 and above are shown in thousands. For example, 500 gives
                // "500" and 16000 gives 16000 / 1000 = "16k".
                if (bandConfig.Frequency < 1000)
                {
                    return bandConfig.Frequency.ToString();
                }
                else
                {
                    return (bandConfig.Frequency / 1000) + "k";
                }
            }
        }

        public float Step
        {
            get { return step; }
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
            // An empty effectId leaves the band unbound: no range, value, frequency or change
            // subscription is set up.
            if (!string.IsNullOrEmpty(effectId))
            {
                // Range, step and current value are read for the same effect id and band index
                // that EffectValueAction later writes to.
                var range = toggleableFeature.GetRangeConfig<float>(effectId, index);
                maximum = range.Max;
                minimum = range.Min;
                step = range.Granularity;
                Value = toggleableFeature.GetValue<float>(effectId, index);
                bandConfig.Frequency = freqs[index];

                // From here on, parameter changes reported by the feature re-read this band
                // through OnEffectValueChanged.
                toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
                effectValueCommand = new RelayCommand(EffectValueAction);
            }
        }

        protected virtual void OnEffectValueChanged(object parameters)
        {
            if (parameters is DevicePropertyChangedEvent)
            {
                var keyValuePair = (DevicePropertyChangedEvent)parameters;
                var key = keyValuePair.Key;
                // A key without an index refreshes every band, while an indexed key refreshes only
                // the matching band. The event's effect id is not compared, so an indexed change
                // on another effect with the same index also triggers a re-read.
                if (!key.HasIndex || key.Index == index)
                {
                    // Goes through the Value setter so bindings are notified, but nothing is
                    // written back to the device.
                    Value = toggleableFeature.GetValue<float>(effectId, index);
                }
            }
        }

        protected virtual void EffectValueAction()
        {
            if (toggleableFeature != null)
            {
                // Sends the value held in bandConfig, which is whatever Value was last set to, for
                // this effect id and index.
                toggleableFeature.SetValue<float>(bandConfig.Value, effectId, index);
            }
        }
    }
}
