/*
 * Callback signature that passes a handler the newly selected Encoder value.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public delegate void EncoderChangedDelegate(Encoder newEncoder);
}
