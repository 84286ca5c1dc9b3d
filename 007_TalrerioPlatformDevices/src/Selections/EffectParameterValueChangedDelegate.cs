/*
 * Callback signature taking one untyped object, which handlers must cast themselves.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public delegate void EffectParameterValueChangedDelegate(object parameters);
}
