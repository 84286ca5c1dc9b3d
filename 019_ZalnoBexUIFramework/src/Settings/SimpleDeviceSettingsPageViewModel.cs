/*
 * Provides a base view model for a device settings page that shows a device name and offers a
 * reset-to-factory-defaults command. The name comes from the constructor's productLongName
 * argument and raises change notifications when reassigned. The command calls
 * ResetToFactoryDefault, which each subclass must implement.
 */
using System.Reflection;
using Talrerio.Platform.Devices.Models;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace ZalnoBex.UI.Framework.Settings
{
    public abstract class SimpleDeviceSettingsPageViewModel : ViewModels.ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RelayCommand ResetToFactoryDefaultCommand { get; private set; }

        private string deviceName;

        public string DeviceName
        {
            get
            {
                return deviceName;
            }

            set
            {
                deviceName = value;
                RaisePropertyChanged(() => DeviceName);
            }
        }

        public SimpleDeviceSettingsPageViewModel(Device device, string productLongName = "") 
            : base(device)
        {
            // Goes through the property setter, so the change notification is raised during
            // construction as well. The name is empty when no productLongName is given.
            DeviceName = productLongName;

            // The command has no can-execute check, so it stays enabled and calls the subclass
            // reset each time it runs.
            ResetToFactoryDefaultCommand = new RelayCommand(ResetToFactoryDefault, false);
        }

        protected abstract void ResetToFactoryDefault();
    }
}
