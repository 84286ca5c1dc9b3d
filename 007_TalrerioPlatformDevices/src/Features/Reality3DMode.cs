namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// For DTS SBX pro studio
    /// </summary>
    public enum Reality3DMode
    {
        /// <summary>
        /// Values differ from AudioProfile, so do not cast between them.
        /// </summary>
        Music = 0,
        Movie = 1,
        Game = 2,
    }
}
