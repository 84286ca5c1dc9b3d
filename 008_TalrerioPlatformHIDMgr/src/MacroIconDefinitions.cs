/// <summary>
/// Holds an icon-type enum and one custom message id for app icon updates.
/// </summary>
public static class MacroIconDefinitions
{
    public enum IconType
    {
        Default,
        MacroOn
    }

    public enum CustomizedMsg
    {
        nCTWinMsg_UpdateAppIcon = 0x660
    }
}
