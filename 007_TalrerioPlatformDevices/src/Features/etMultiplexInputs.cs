/*
 * Uint enum of nine multiplex input values, 0 through 8, followed by alias names that reuse values
 * 0 to 6. Because aliases share values, a switch may list only one name per value. Enum.GetName or
 * ToString on an aliased value may return any of its names.
 */
namespace Talrerio.Platform.Devices.Features
{
    public enum etMultiplexInputs : uint
    {
        eMultiplexInputs_BackPanel_Mic1 = 0,
        eMultiplexInputs_FrontPanel_Aux = 1,
        eMultiplexInputs_FrontPanel_Microphone = 2,
        eMultiplexInputs_BackPanel_LineIn1 = 3,
        eMultiplexInputs_MicIn = 4,
        eMultiplexInputs_LineIn = 5,
        eMultiplexInputs_Aux = 6,
        /// <summary>
        /// RealTimeLineIn and RealTimeMic have no alias.
        /// </summary>
        RealTimeLineIn = 7,
        RealTimeMic = 8,

        // Other names callers use for the same values.
        emiRearMic = eMultiplexInputs_BackPanel_Mic1,
        emiFrontAux = eMultiplexInputs_FrontPanel_Aux,
        emiFrontMic = eMultiplexInputs_FrontPanel_Microphone,
        emiRearLineIn = eMultiplexInputs_BackPanel_LineIn1,
        emiMic = eMultiplexInputs_MicIn,
        emiLineIn = eMultiplexInputs_LineIn,
        /// <summary>
        /// eFLOOR_MIC_0, emiRearMic and MultiplexInput0 all equal 0.
        /// </summary>
        eFLOOR_MIC_0 = eMultiplexInputs_BackPanel_Mic1,
        eFRONTMIC = eMultiplexInputs_FrontPanel_Microphone,
        eBACKLINE_1 = eMultiplexInputs_BackPanel_LineIn1,
        eMIC = eMultiplexInputs_MicIn,
        eBACKLINE = eMultiplexInputs_LineIn,
        eAUX = eMultiplexInputs_Aux,
        MultiplexInput0 = eMultiplexInputs_BackPanel_Mic1,
        MultiplexInput1 = eMultiplexInputs_FrontPanel_Aux,
        MultiplexInput2 = eMultiplexInputs_FrontPanel_Microphone,
        MultiplexInput3 = eMultiplexInputs_BackPanel_LineIn1,
    }
}
