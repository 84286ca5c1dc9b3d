namespace Talrerio.Platform.HIDMgr
{
    public interface IHIDDeviceManagement
    {
        /// <summary>
        /// bForceRenew defaults to false, so renewal happens only when a caller asks for it.
        /// </summary>
        HIDControl GetHIDControl(string strDeviceName, bool bForceRenew = false);

        HIDControl GetHIDControl(uint dwVendorID, uint dwProductID, bool bForceRenew = false);

        void RemoveHIDControl(HIDControl hidCtrlToRemove);
    }

    public enum LEDPresetType
    {
        PresetTypeFactory,
        PresetTypeCustom
    }
}
