namespace ZalnoBex.UI.Framework.ViewModels.SysTray
{
    using System.Collections.Generic;
    using GalaSoft.MvvmLight;
    using Talrerio.Platform.Devices.Models;
    using Localization;
    using System.Windows;
    using Talrerio.Platform.Storage;
    using System.ComponentModel;

    /// <summary>
    /// Contains the data model required for the tray menu commands.
    /// </summary>
    public class SysTrayMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets or sets the list of items to be shown in the
        /// context menu in the System tray icon.
        /// </summary>
        /// <value>
        /// <see cref="SysTrayMenuItemViewModel"/>.
        /// </value>
        public List<SysTrayMenuItemViewModel> MenuItemsList { get; set; }


        /// <summary>
        /// Application.Current must exist when this runs. None of these subscriptions are removed,
        /// so every source keeps this instance alive.
        /// </summary>
        public SysTrayMenuViewModel(Device device)
        {
            device.DeviceEventHandler += OnSelectedEndpointsChanged;
            LanguageSwitcher.Instance.LanguageChanged += OnUILanguageChanged;
            UserManager.Instance.UserSettingsIO.PropertyChanged += OnUserSettingsChanged;
            Application.Current.Exit += OnApplicationExit;
        }

        protected virtual void OnUserSettingsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        protected virtual void OnUILanguageChanged()
        {

        }

        protected virtual void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {

        }

        public virtual void OnDestroy()
        {
        }

        protected virtual void OnApplicationExit(object sender, ExitEventArgs e)
        {
        }
    }
}
