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
        Base = 4,
        // Names the UI pages use: Default/FACTORY for factory presets, Personal/CUSTOM for the
        // user's own; Unknown is a type no stored preset has, shown read-only like a factory one.
        Default = Factory,
        FACTORY = Factory,
        Personal = Custom,
        CUSTOM = Custom,
        Unknown = 2
    }
}
