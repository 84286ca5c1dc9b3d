using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// One effect parameter of a feature shown as a value. A Value set by the view is written to
    /// the device; one read from the device (SyncSettings or a change event) is only shown.
    /// </summary>
    public class SingleValueFeatureViewModel<T> : BaseViewModel, IFeatureViewModel, IAnalyticsValueLogger<T>
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected IDevice device;
        protected IValueFeature valueFeature;
        protected string effectId;
        /// <summary>
        /// The value last read from or written to the device.
        /// </summary>
        protected T valueCached;
        private readonly bool isValueLogged;

        /// <param name="isValueLogged">Logs each value written to the device.</param>
        public SingleValueFeatureViewModel(IDevice device, IValueFeature feature, string effectId, string resourcePath, bool isValueLogged)
            : base(resourcePath, feature?.FeatureId)
        {
            this.device = device;
            valueFeature = feature;
            this.effectId = effectId;
            this.isValueLogged = isValueLogged;
        }

        public IDevice Device => device;

        private T _Value;
        public T Value
        {
            get => _Value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_Value, value))
                {
                    _Value = value;
                    RaisePropertyChanged(() => Value);
                    ChangeValue();
                }
            }
        }

        public override async Task OnViewInitialized()
        {
            await SyncSettings();
            valueFeature.EffectParameterValueChangedHandler -= OnValueChanged;
            valueFeature.EffectParameterValueChangedHandler += OnValueChanged;
        }

        public async Task SyncSettings()
        {
            ShowDeviceValue(await valueFeature.GetValueAsync<T>(effectId));
        }

        /// <summary>
        /// Writes Value when it differs from the device's last known value.
        /// </summary>
        protected virtual async void ChangeValue()
        {
            if (!EqualityComparer<T>.Default.Equals(valueCached, Value))
            {
                valueCached = Value;
                await valueFeature.SetValueAsync(Value, effectId);
                if (isValueLogged)
                    Logger.Info($"{effectId} set to {Value}");
            }
        }

        private void ShowDeviceValue(T value)
        {
            valueCached = value;
            Value = value;
        }

        /// <summary>
        /// An event that carries no value (as the sound engine's) is read back from the feature.
        /// </summary>
        private async void OnValueChanged(object parameters)
        {
            if (!(parameters is IPropertyChangedEvent e) || e.GetEffectParameterId() != effectId)
                return;
            if (e.GetValue() is T value)
                ShowDeviceValue(value);
            else
                await SyncSettings();
        }

        public override void OnDispose(bool isDisposing)
        {
            if (valueFeature != null)
                valueFeature.EffectParameterValueChangedHandler -= OnValueChanged;
            base.OnDispose(isDisposing);
        }
    }
}
