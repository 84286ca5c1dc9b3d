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
    }
}
