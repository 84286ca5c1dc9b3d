// Sound-reactive colours for the keyboard lighting page: turns the sampled red, green and blue
// signal into 16 colours for one frequency band.
using System;
using System.Collections.Generic;

namespace ZalnoBex.SBConV1
{
    public enum BandType { Sub, Low, Mid, High, Full, Overall }

    public struct GainsStruct
    {
        public float Red, Green, Blue;

        public GainsStruct(float red, float green, float blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    /// <summary>Sampled signal: one red, green and blue value per bin.</summary>
    public struct FFTSignalDataStruct
    {
        public float[] Red, Green, Blue;

        public FFTSignalDataStruct(float[] red, float[] green, float[] blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    /// <summary>The band's mean colour.</summary>
    public struct SoundReactiveRGBStruct
    {
        public byte Red, Green, Blue;
    }

    public class FpConfigurationManager
    {
        private const int Slots = 16;

        /// <summary>
        /// Splits the band's bins into 16 slots; each slot's channel is its mean bin value (the peak
        /// for Overall) times the channel gain, the mixer's channel weight and finalGain, kept in 0..255.
        /// </summary>
        public List<System.Drawing.Color> SoundReactiveRGB(FFTSignalDataStruct fft, BandType band, GainsStruct gains, GainsStruct mixer, float finalGain, out SoundReactiveRGBStruct srgb)
        {
            int count = fft.Red.Length;
            double[] range = { 0, 0.02, 0.1, 0.4, 1 };
            int first = band >= BandType.Full ? 0 : (int)(range[(int)band] * count);
            int last = band >= BandType.Full ? count : (int)(range[(int)band + 1] * count);
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
            int sumR = 0, sumG = 0, sumB = 0;
            for (int slot = 0; slot < Slots; slot++)
            {
                int from = first + (last - first) * slot / Slots;
                int to = Math.Max(from + 1, first + (last - first) * (slot + 1) / Slots);
                int r = Level(fft.Red, from, to, band, gains.Red * mixer.Red * finalGain);
                int g = Level(fft.Green, from, to, band, gains.Green * mixer.Green * finalGain);
                int b = Level(fft.Blue, from, to, band, gains.Blue * mixer.Blue * finalGain);
                colors.Add(System.Drawing.Color.FromArgb(r, g, b));
                sumR += r;
                sumG += g;
                sumB += b;
            }
            srgb = new SoundReactiveRGBStruct { Red = (byte)(sumR / Slots), Green = (byte)(sumG / Slots), Blue = (byte)(sumB / Slots) };
            return colors;
        }

        private static int Level(float[] values, int from, int to, BandType band, float gain)
        {
            double level = 0;
            int n = 0;
            for (int i = from; i < to && i < values.Length; i++, n++)
                level = band == BandType.Overall ? Math.Max(level, values[i]) : level + values[i];
            if (band != BandType.Overall && n > 0)
                level /= n;
            return (int)Math.Max(0, Math.Min(255, level * gain));
        }
    }
}
