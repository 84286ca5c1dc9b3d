public static class MacroIconDefinitions
{
    // Update the tray icon. The device must be in the iCondition window, the message contains the request string.
    public enum CustomizedMsg
    {
        /// <summary>
        /// The message id is fixed at 0x0660, so sender and receiver must use this same value.
        /// </summary>
        nCTWinMsg_UpdateAppIcon = 0x0660,
    };

    /// <summary>
    /// Let iCondition interpreter update the tray icon.
    /// Only use in the device's events/js. For swCodeMacroInterpreter
    /// </summary>
    public enum IconType
    {
        Default = 0,
        MacroOn = 1
    };
}
