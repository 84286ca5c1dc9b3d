namespace ZalnoBex.UI.Framework.Events
{
    /// <summary>
    /// The meaning of parameters depends on simpleEventType, so the handler has to branch on the
    /// type before using it.
    /// </summary>
    public delegate void SimpleEventDispatcherDelegate(SimpleEventType simpleEventType, object parameters);

    /// <summary>
    /// Values follow declaration order from 0, so members are only added at the end.
    /// </summary>
    public enum SimpleEventType
    {
        ResetToDefaultEvent = 0,
        CommittableEvent,
        CustomEvent,
        PopUpDialogEvent,
        AppCloseEvent,
        CloseDialogEvent,
        WaitForDeviceEvent,
        HideBlueBar,
        RevertProfile,
        SwitchAppModeEvent,
        SetHotkey,
        AutoRun,
        MainWindowActivated,
        ON_PAGE_SWITCH,
        RefreshOptionPageEvent,
        RunAtSystemStartUpSetToDefaultEvent,
        DATA_FLOW_PRODUCT_ON,
        UDATE_DISPATCH_INITIALIZATION_DONE,
        // A product page asks the home page to flag that it needs a device online.
        ShowOfflineNotice,
        // A product page switched the active profile.
        ProfileSwitched,

        // The names the SBConnect2 home page handles for the events fired above.
        USB_PnP_WM_DEVICECHANGE_START_SCAN = PopUpDialogEvent,
        UDATE_DISPATCH_CLOSE_SWITCH_MODE_DIALOG = CloseDialogEvent,
        UDATE_DISPATCH_START_WAIT_FOR_DEVICE = WaitForDeviceEvent,
        UDATE_DISPATCH_RELOAD_DEVICES = SwitchAppModeEvent,
        SimpleEvent_Quit_Application = AppCloseEvent,
        APP_PROFILE_CHANGED = ProfileSwitched,
        LaunchViewModel = RunAtSystemStartUpSetToDefaultEvent,
    }
}
