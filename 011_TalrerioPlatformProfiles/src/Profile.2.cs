namespace Talrerio.Platform.Profiles
{
    /// <summary>
    /// Import outcomes: the product check comes first, then the name check.
    /// </summary>
    public enum ImportProfileStatusCode
    {
        Success,
        ProductNotMatch,
        NewNameValid,
        NewNameInvalid,
        SameNameValid,
        SameNameInvalid,
    }

    public delegate void ActiveProfileChangedDelegate(string Id);

    public delegate void ProfileListChangedDelegate();

    public delegate void ProfileChangedDelegate();

    /// <summary>
    /// Takes no arguments, so listeners must read the profile again to see what changed.
    /// </summary>
    public delegate void ProfileSettingsChangedDelegate();
    public delegate void ProfileFeatureChangedDelegate();
}
