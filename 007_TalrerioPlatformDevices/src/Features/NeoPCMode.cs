namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    ///     For DTS SBX pro studio
    /// </summary>
    public enum NeoPCMode
    {
        /// <summary>
        /// Negative value marks the mode as unavailable.
        /// </summary>
        NotAvailable = -1,
        Cinema = 0,
        Music = 1
    }
}
