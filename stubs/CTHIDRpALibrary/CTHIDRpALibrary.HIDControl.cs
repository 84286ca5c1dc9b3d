// Feature ids and controls of the HID device library's HIDControl interface, as 018's settings page names them.
namespace CTHIDRpALibrary.HIDControl
{
    public enum CTEP_HIDFEATUREID : uint { HIDFEATUREID_OSDCONTROL, HIDFEATUREID_SLEEPMODECONTROL }
    public enum CTHP_DEVICECONTROL : uint { DEVICECONTROL_GetSupportedAudioPromptControl }
    public enum CTHP_SLEEPMODECONTROL : uint { SLEEPMODE_AutoHostSleep }
}
