namespace ZalnoBex.MB.Services
{
    public enum UpdateCheckStatus
    {
        NoUpdateIsAvailable,
        UpdateIsAvailable,
        FailToCheck,
        /// <summary>
        /// The settings page reads "no update" under this name.
        /// </summary>
        AppIsUpToDate = NoUpdateIsAvailable,
    }
}
