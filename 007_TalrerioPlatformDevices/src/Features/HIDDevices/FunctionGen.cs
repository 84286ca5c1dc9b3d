/*
 * Generic delegate that produces an F from a ref ICTHIDRpA reference, which the callee may
 * replace.
 */
namespace Talrerio.Platform.Devices.Features.HIDDevices
{
    public delegate F FunctionGen<F>(ref CTHIDRpALibrary.ICTHIDRpA i);
}
