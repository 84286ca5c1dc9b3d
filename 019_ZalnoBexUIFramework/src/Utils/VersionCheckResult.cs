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
        Equal = CurrentMatchExpected,

        // The names the SBConnect2 package manager uses (installed/current against expected).
        Ok = CurrentMatchExpected,
        Old = CurrentHigher,
        InstalledVersionLess = ExpectedHigher,

        // The names the SXFi package manager uses (current against expected).
        EQUAL = CurrentMatchExpected,
        NEWER = CurrentHigher,
        NEW = ExpectedHigher
    }
}
