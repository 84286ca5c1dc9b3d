/// <summary>
/// Holds one custom message identifier and the two application icon kinds.
/// </summary>
public static class MacroIconDefinitions
{
    public enum CustomizedMsg
    {
        nCTWinMsg_UpdateAppIcon = 0x660,
    };

    public enum IconType
    {
        Default = 0,
        MacroOn,
    };
}
