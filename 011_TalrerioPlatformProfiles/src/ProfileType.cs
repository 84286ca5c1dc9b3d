namespace Talrerio.Platform.Profiles
{
    /// <summary>
    /// The values are stored numbers, and 2 is unused. Keep the existing numbers when adding
    /// members.
    /// </summary>
    public enum ProfileType
    {
        Factory = 0,
        Custom = 1,
        Device = 3,
        Base = 4
    }
}
