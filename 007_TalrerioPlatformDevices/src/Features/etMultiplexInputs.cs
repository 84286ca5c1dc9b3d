namespace Talrerio.Platform.Devices.Features
{
    public enum etMultiplexInputs : uint
    {
        /// <summary>
        /// Values are fixed input selector numbers passed to the device.
        /// </summary>
        eMultiplexInputs_BackPanel_Mic1 = 0,
        eMultiplexInputs_FrontPanel_Aux = 1,
        eMultiplexInputs_FrontPanel_Microphone = 2,
        eMultiplexInputs_BackPanel_LineIn1 = 3,
        eMultiplexInputs_MicIn = 4,
        eMultiplexInputs_LineIn = 5,
        eMultiplexInputs_Aux = 6,
    }
}
