/*
 * Binds a simple on/off device feature to the UI. The constructor reads the current state,
 * re-reads IsEnabled on each device property change, and creates ToggleFeatureCommand, which
 * writes the bound IsEnabled back to the device and logs the feature id. With a null feature
 * nothing is subscribed, and the command and FeatureId stay null.
 */
using Talrerio.Platform.Devices.Features;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using log4net;
using System.Reflection;

namespace ZalnoBex.MB.ViewModels
{
    public class BasicToggleableFeatureViewModel : ViewModelBase
    {
        private IFeatureToggleable toggleableFeature;
        private bool isEnabled;

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BasicToggleableFeatureViewModel(IFeatureToggleable toggleableFeature)
        {
            this.toggleableFeature = toggleableFeature;
            if (this.toggleableFeature != null)
            {
                isEnabled = toggleableFeature.IsEnabled();
                // Any device property change, not only the enabled flag, triggers a re-read
                // through the setter, so the UI is notified each time.
                this.toggleableFeature.DevicePropertyChangedEventHandler +=
                    e =>
                        {
                            IsEnabled = this.toggleableFeature.IsEnabled();
                        }
                ;

                // Set on the field directly, so no change notification is raised during
                // construction.
                featureId = this.toggleableFeature.FeatureId;

                ToggleFeatureCommand = new RelayCommand(ToggleFeatureAction);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
                this.RaisePropertyChanged(() => IsEnabled);
            }
        }

        #region Command binding
        public virtual RelayCommand ToggleFeatureCommand
        {
            get;
            set;
        }
        #endregion

        private string featureId;
        public string FeatureId
        {
            get
            {
                return featureId;
            }
            set
            {
                featureId = value;
                this.RaisePropertyChanged(() => FeatureId);
            }
        }

        private void ToggleFeatureAction(object parameters)
        {
            // Pushes the bound state as it is instead of inverting the device state.
            this.toggleableFeature.SetEnabled(IsEnabled);
            Logger.Debug($"toggle feature {featureId}");
        }
    }

}
