public static class MacroIconDefinitions
{
    // app icon state
    public enum IconType
    {
        Default = 0, // hide Macro state icon
        MacroOn = 1, // show Macro on
    }

    public enum CustomizedMsg : int
    {
        /// <summary>
        /// Window message number for updating the app icon state.
        /// </summary>
        nCTWinMsg_UpdateAppIcon = 0x660,
    };

}
