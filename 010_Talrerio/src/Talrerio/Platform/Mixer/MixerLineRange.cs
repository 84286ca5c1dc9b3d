/*
 * Holds a control's minimum, maximum and step level values.
 */
namespace Talrerio.Platform.Mixer
{
    public class MixerLineRange
    {
        public float Minimun { get; set; }
        public float Maximum { get; set; }
        public float Step { get; set; }
    }
}
