/*
 * Carries a device notification's message, optional id and untyped state, with a button subclass
 * that reads the id and state as button enums.
 */
namespace Talrerio.Platform.Devices.Models.CDCDevices
{
    public class CallbackArgs
    {
        public CTCDCLibrary.CTCDCNOTIFYPROCMSG Msg { get; internal set; }
        public uint? Id { get; internal set; }
        internal object State { get; set; }
    }

    /// <summary>
    /// A button-state notification: which button, and its state.
    /// </summary>
    public class ButtonCallbackArgs : CallbackArgs
    {
        /// <summary>
        /// A null id becomes 0 before the cast.
        /// </summary>
        public new CTCDCLibrary.CTCDCBUTTON_ID Id => (CTCDCLibrary.CTCDCBUTTON_ID)base.Id.GetValueOrDefault();
        /// <summary>
        /// A bool state maps to On or Off; any other value is converted to uint and cast to the
        /// enum.
        /// </summary>
        public new CTCDCLibrary.CTCDCBUTTON_STATE State => base.State is bool on
            ? (on ? CTCDCLibrary.CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_On : CTCDCLibrary.CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_Off)
            : (CTCDCLibrary.CTCDCBUTTON_STATE)System.Convert.ToUInt32(base.State);
    }
}
