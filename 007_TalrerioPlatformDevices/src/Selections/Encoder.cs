/*
 * Three implicit values from 0: Encoder_None, which is the default, then the two encoder choices.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public enum Encoder
    {
        Encoder_None,
        Encoder_FentetiaDigitalLive,
        Encoder_DTSInteractive,
    }
}
