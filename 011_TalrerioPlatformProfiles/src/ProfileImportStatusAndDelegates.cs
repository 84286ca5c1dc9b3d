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

        // Names the UI import pages switch on: a new name is saved as a new preset, a same name
        // is replaced on confirmation, the rest fail.
        SUCCEEDED = NewNameValid,
        ID_CONFLICT = NewNameValid,
        CONFIRM_OVERRIDE = SameNameValid,
        EXIST = SameNameValid,
        OTHER_DEVICE_FOUND = ProductNotMatch,
        F_MIXER_SERVER = ProductNotMatch,
        FAIL = NewNameInvalid,
        ERROR = NewNameInvalid,
        F_FILE_CONFLICT = SameNameInvalid,
        BEYOND_VERSION = SameNameInvalid,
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
