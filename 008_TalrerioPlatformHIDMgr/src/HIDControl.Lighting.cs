namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        /// <summary>Set once the device has reported its active LED slot profile.</summary>
        public bool UpdateLEDStatus { get; private set; }

        /// <summary>The LED slot profile index the device last reported.</summary>
        public uint ReportIndex { get; private set; }
    }
}
