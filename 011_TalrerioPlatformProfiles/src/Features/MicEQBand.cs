/*
 * Pairs one equalizer band's frequency with the level MicEQ stores.
 */
namespace Talrerio.Platform.Profiles.Features
{
    public class MicEQBand
    {
        public int Frequency { get; set; }
        public float Value { get; set; }
    }
}
