namespace ZalnoBex.MB.ViewModels.Sound
{
    /// <summary>
    /// Why the scout radar cannot be used; Scout2PageViewModel checks them in this order.
    /// </summary>
    public enum ScoutRadarErrorType
    {
        NoError,
        NotInstalled,
        NoNetwork,
        FirewallBlocking,
    }
}
