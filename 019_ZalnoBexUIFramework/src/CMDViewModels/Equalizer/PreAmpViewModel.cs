/*
 * Binds a preamp level to one effect parameter of an aggregated feature. The constructor stores
 * the feature and effect id and, when a feature is given, InitializeEffect copies the parameter's
 * min, max, granularity and current value into the band fields, subscribes to the feature's change
 * event and creates the command. Change events then refresh Value, while EffectValueAction writes
 * the band value back to the feature under the same id.
 */
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;

namespace ZalnoBex.UI.Framework.CMDViewModels.Equalizer
{
    public class PreAmpViewModel : EqBandViewModel
    {
        public PreAmpViewModel(IAggregatedFeature toggleableFeature, string effectId)
        {

            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;

            if (toggleableFeature != null)
                InitializeEffect();
        }

        protected override void InitializeEffect()
        {
            // With an empty or null effectId nothing is read, no handler is attached and
            // effectValueCommand stays unset.
            if (!string.IsNullOrEmpty(effectId))
            {
                EffectParameterRangeConfig<float> config = toggleableFeature.GetRangeConfig<float>(effectId);
                maximum = config.Max;
                minimum = config.Min;
                step = config.Granularity;
                Value = toggleableFeature.GetValue<float>(effectId);
                toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;

                effectValueCommand = new RelayCommand(EffectValueAction);
            }
        }

        protected override void OnEffectValueChanged(object parameters)
        {
            IPropertyChangedEvent propertyChangedEvent = (IPropertyChangedEvent)parameters;
            IDeviceRepositoryKey key = propertyChangedEvent?.GetRepositoryKey();
            object value = propertyChangedEvent?.GetValue();
            string effectParameterId = propertyChangedEvent?.GetEffectParameterId();

            // A float payload tagged GraphicPreAmpEffectParameterId is applied directly; any other
            // event, including a null one, falls back to rereading the value stored under
            // effectId.
            if (value != null && value is float)
            {
                float val = (float)value;
                if (effectParameterId == "GraphicPreAmpEffectParameterId")
                {
                    Value = val;
                    return;
                }
            }
            Value = toggleableFeature.GetValue<float>(effectId);
        }

        protected override void EffectValueAction()
        {
            if (toggleableFeature != null)
            {
                toggleableFeature.SetValue<float>(bandConfig.Value, effectId);
            }
        }
    }
}
