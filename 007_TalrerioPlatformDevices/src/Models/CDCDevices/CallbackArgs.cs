namespace Talrerio.Platform.Devices.Models.CDCDevices
{
    public class CallbackArgs
    {
        /// <summary>
        /// Setter is internal, so only this assembly fills in the notification kind.
        /// </summary>
        public CTCDCLibrary.CTCDCNOTIFYPROCMSG Msg { get; internal set; }
        public uint? Id { get; internal set; }
        /// <summary>
        /// Internal only: callers outside the assembly never see this state.
        /// </summary>
        internal object State { get; set; }
    }
}
