/*
 * Represents one equalizer band as a bindable value with a range, a step and a frequency label,
 * backed by a feature object addressed by an effect id and band index. Edits to Value stay in the
 * local band config until EffectValueCommand writes them to the feature, and any parameter change
 * the feature reports is read back into Value. Without a feature the command does nothing, and
 * without an effect id the range stays at its defaults of 0 to 1.
 */
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using System.Reflection;
using Talrerio.Platform.Storage.Preset.Eq;
using Talrerio.Platform.Devices.Selections;

namespace ZalnoBex.MB.ViewModels.Equalizer
{
    public class EqBandViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the band's current value and frequency; Value and Tag read from it.
        /// </summary>
        EqBandConfig bandConfig = new EqBandConfig();

        private RelayCommand effectValueCommand;
        public float Maximum { get; set; } = 1;
        public float Minimum { get; set; }
        public EqBandType BandType { get; set; }
        public float Value
        {
            get { return bandConfig.Value; }
            set
            {
                bandConfig.Value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        private float step;
        private IAggregatedFeature toggleableFeature;
        private string effectId;
        private int index;

        /// <summary>
        /// Frequencies below 1000 show as the number, others divided by 1000 with a "k" suffix,
        /// e.g. 2000 shows as "2k".
        /// </summary>
        public string Tag
        {
            get
            {
                return bandConfig.Frequency < 1000 ? bandConfig.Frequency.ToString() : $"{bandConfig.Frequency / 1000}k";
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

        /// <summary>
        /// Band frequencies in order; the band index picks one, so index 0 is 31 and index 9 is
        /// 16000.
        /// </summary>
        private readonly int[] freqs = { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };

        public EqBandViewModel()
        {
            effectValueCommand = new RelayCommand(EffectValueAction);
        }

        public EqBandViewModel(IAggregatedFeature toggleableFeature, string effectId, int index)
        {
            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;
            this.index = index;
            this.effectValueCommand = new RelayCommand(EffectValueAction);

            if (toggleableFeature != null)
            {
                InitializeEffect();
            }
        }

        private void InitializeEffect()
        {
            if (!string.IsNullOrEmpty(effectId))
            {
                // Range, step and value all come from the feature for this effect id and index.
                var config = toggleableFeature.GetRangeConfig<float>(effectId, index);
                Maximum = config.Max;
                Minimum = config.Min;
                // Sets the field rather than Step, so no change notification is raised during
                // initialization.
                step = config.Granularity;
                Value = toggleableFeature.GetValue<float>(effectId, index);
                bandConfig.Frequency = freqs[index];
                toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
                this.effectValueCommand = new RelayCommand(EffectValueAction);
            }
        }

        /// <summary>
        /// The parameters are ignored; every reported change re-reads this band's value from the
        /// feature.
        /// </summary>
        private void OnEffectValueChanged(object parameters)
        {
            Value = toggleableFeature.GetValue<float>(effectId, index);
        }

        /// <summary>
        /// Pushes whatever Value currently holds to the feature.
        /// </summary>
        private void EffectValueAction()
        {
            if (toggleableFeature != null)
            {
                toggleableFeature.SetValue(bandConfig.Value, effectId, index);
            }
        }
    }
}
