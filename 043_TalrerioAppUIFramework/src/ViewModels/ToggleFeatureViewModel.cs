using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// A sub-feature with an on/off switch. The bound IsEnabled changes first, then ToggleCommand
    /// writes it to the device; device changes come back through OnToggled.
    /// </summary>
    public class ToggleFeatureViewModel : BaseViewModel, IToggleFeatureViewModel
    {
        protected IDevice device;
        protected IToggleFeature feature;

        public ToggleFeatureViewModel(IDevice device, IToggleFeature feature, string resourcePath) : base(resourcePath, feature?.FeatureId)
        {
            this.device = device;
            this.feature = feature;
            ToggleCommand = new RelayCommand(Toggle);
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get => _IsEnabled;
            set { if (_IsEnabled != value) { _IsEnabled = value; RaisePropertyChanged(() => IsEnabled); } }
        }

        public ICommand ToggleCommand { get; }

        public override async Task OnViewInitialized()
        {
            await SyncSettings();
            feature.FeatureToggledHandler -= OnToggled;
            feature.FeatureToggledHandler += OnToggled;
        }

        /// <summary>
        /// Reads the on/off state back from the device.
        /// </summary>
        public async Task SyncSettings()
        {
            IsEnabled = await feature.IsEnabledAsync();
        }

        /// <summary>
        /// An event that carries no value (as the sound engine's) is read back from the feature.
        /// </summary>
        protected virtual async void OnToggled(object parameters)
        {
            if (!(parameters is IPropertyChangedEvent propertyChangedEvent))
                return;
            if (propertyChangedEvent.GetValue() is bool enabled)
                IsEnabled = enabled;
            else
                await SyncSettings();
        }

        private async void Toggle()
        {
            await feature.SetEnabledAsync(IsEnabled);
        }

        public override void OnDispose(bool isDisposing)
        {
            if (feature != null)
                feature.FeatureToggledHandler -= OnToggled;
            base.OnDispose(isDisposing);
        }
    }
}
