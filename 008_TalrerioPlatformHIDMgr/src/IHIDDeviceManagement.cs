/*
 * Declares the contract for getting a HIDControl by device name or by vendor and product ids, with
 * a force-renew flag, and for removing one. It also holds LED preset and device enums and a
 * constant range of keyboard LED indices.
 */
namespace Talrerio.Platform.HIDMgr
{
    public interface IHIDDeviceManagement
    {
        HIDControl GetHIDControl(string strDeviceName, bool bForceRenew = false);

        HIDControl GetHIDControl(uint dwVendorID, uint dwProductID, bool bForceRenew = false);

        void RemoveHIDControl(HIDControl hidCtrlToRemove);
    }

    /// <summary>
    /// The aliases share values: Factory, Default and PT_FACTORY all equal PresetTypeFactory (0),
    /// User and PT_USER equal PresetTypeCustom (1), and LEDRTT and LEDPACKAGE are 2 and 3.
    /// </summary>
    public enum LEDPresetType
    {
        PresetTypeFactory,
        PresetTypeCustom,
        LEDRTT,
        LEDPACKAGE,
        LED_PRESET_TYPE_FACTORY = PresetTypeFactory, Factory = PresetTypeFactory, Default = PresetTypeFactory,
        PT_FACTORY = PresetTypeFactory, FactoryPreset = PresetTypeFactory,
        LED_PRESET_TYPE_USER = PresetTypeCustom, User = PresetTypeCustom, Custom = PresetTypeCustom,
        PT_USER = PresetTypeCustom, UserPreset = PresetTypeCustom
    }

    public enum LEDDevice
    {
        mouse,
        kbd
    }

    public static class CommonConfig
    {
        /// <summary>
        /// Range of CTKEYBOARD_LEDIndex values of real keys; the max is exclusive.
        /// </summary>
        public const int KeyboardLEDIndexMin = (int)CTHIDRpALibrary.CTKEYBOARD_LEDIndex.A;
        /// <summary>
        /// Adding one to Z lets a loop with i &lt; KeyboardLEDIndexMax include Z itself.
        /// </summary>
        public const int KeyboardLEDIndexMax = (int)CTHIDRpALibrary.CTKEYBOARD_LEDIndex.Z + 1;
    }
}
