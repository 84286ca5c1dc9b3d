/*
 * Signature of the speaker EQ change event; its single argument arrives as an untyped object.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public delegate void SpeakerEqChangedDelegate(object parameters);
}
