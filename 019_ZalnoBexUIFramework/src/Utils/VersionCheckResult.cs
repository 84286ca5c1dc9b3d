namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// Compares the current version with the expected version. For example, current 2.1 against
    /// expected 2.0 gives CurrentHigher.
    /// </summary>
    public enum VersionCheckResult
    {
        CurrentMatchExpected,
        CurrentHigher,
        ExpectedHigher,

        // Another name callers use for the same value.
        Equal = CurrentMatchExpected
    }
}
