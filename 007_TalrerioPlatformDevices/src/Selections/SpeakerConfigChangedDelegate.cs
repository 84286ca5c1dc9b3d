/*
 * Signature of the speaker config change event; its single argument arrives as an untyped object.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public delegate void SpeakerConfigChangedDelegate(object parameters);
}
