namespace ZalnoBex.UI.Framework.ViewModels.CDC
{
    /// <summary>
    /// CDCViewModelState defines the different states for the device state flag of CDCViewModel.
    /// </summary>
    public enum CDCViewModelState
    {
        /// <summary>
        /// Indicates the device is online
        /// </summary>
        Online,
        /// <summary>
        /// Indicates the device is offline
        /// </summary>
        Offline,
        /// <summary>
        /// Indicates the device is not ready to use, this could be device is plugout from system
        /// before fully initialized.
        /// </summary>
        Uninitialized
    }
}
