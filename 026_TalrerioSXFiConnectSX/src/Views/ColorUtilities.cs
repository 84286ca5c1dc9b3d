using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Talrerio.SXFiConnect.SX.Views
{
    /// <summary>
    /// Static helpers that convert between RGB channels (0 to 255) and hue in degrees with
    /// saturation and value (0 to 1).
    /// </summary>
    internal static class ColorUtilities
    {
        /// <summary>
        /// Converts from RGB Space to Hue/Saturation.
        /// <para>The output h is the hue, from 0.0 to 360.0. This value represents the angle in a color "Wheel" or "Circle".</para>
        /// <para>The output s is the saturation, from 0.0 to 1.0. This values represents how "colorfull" the color is.</para>
        /// </summary>
        /// <param name="r">Red, from 0 to 255</param>
        /// <param name="b">Blue, from 0 to 255</param>
        /// <param name="g">Green, from 0 to 255</param>
        public static HsvColor ConvertRgbToHsv(int r, int b, int g)
        {
            double delta;
            double min;
            double h = 0;

            min = Math.Min(Math.Min(r, g), b);
            double v = Math.Max(Math.Max(r, g), b);
            delta = v - min;

            double s;
            // Black (v 0) or gray (delta 0) gets saturation 0, and hue is then forced to 0 below;
            // delta is never used as a divisor when it is 0.
            if (v == 0.0 || delta == 0)
            {
                s = 0;
            }
            else
            {
                s = delta / v;

                // The largest channel picks the hue sector, counted in sixths of the circle: red
                // max gives -1 to 1, green max 1 to 3, blue max 3 to 5.
                if (r == v)
                {
                    h = (g - b) / delta;       // between yellow & magenta
                }
                else if (g == v)
                {
                    h = 2 + (b - r) / delta;   // between cyan & yellow
                }
                else if (b == v)
                {
                    h = 4 + (r - g) / delta;   // between magenta & cyan
                }
            }

            if (s == 0)
            {
                h = 0;
            }
            else
            {
                h *= 60;                    // degrees

                // Only the red-max branch can go negative, e.g. r 255, g 0, b 128 gives about
                // -0.5, then -30, then 330 degrees.
                if (h < 0.0)
                {
                    h += 360;
                }
            }

            // V is scaled to 0 to 1, while the inputs are 0 to 255.
            return new HsvColor() { H = h, S = s, V = v / 255 };
        }
        /// <summary>
        /// Converts from Hue/Saturation (HSV) color to Red/Green/Blue (RGB)
        /// </summary>
        /// <param name="h">Hue: 0.0 to 360.0</param>
        /// <param name="s">Saturation: 0.0 to 1.0.</param>
        public static Color ConvertHsvToRgb(double h, double s, double v)
        {
            double r = 0;
            double g = 0;
            double b = 0;

            // v is expected in 0 to 1, because each channel is multiplied by 255 at the end.
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                // 360 is treated as sector 0, the same as 0 degrees. Any other hue becomes a
                // sector index 0 to 5 plus a fraction.
                if (h == 360)
                {
                    h = 0.0;
                }
                else
                {
                    h /= 60;
                }

                // i is the sector and ff the position within it. p, q and t are the low, falling
                // and rising channel values for that sector.
                int i = (int)Math.Truncate(h);
                double ff = h - i;
                double p = v * (1.0 - s);
                double q = v * (1.0 - (s * ff));
                double t = v * (1.0 - (s * (1.0 - ff)));

                switch (i)
                {
                    case 0:
                        r = v;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = v;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = v;
                        break;
                    // Sector 5, from 300 degrees up to 360.
                    default:
                        r = v;
                        g = p;
                        b = q;
                        break;
                }
            }
            // The cast truncates, so 0.5 * 255 = 127.5 becomes 127. Alpha is always 255.
            return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        /// <summary>
        /// Generates an array of colors to span the HSV color spectrum (360 degrees of hue)
        /// </summary>
        public static List<Color> GenerateHsvSpectrum()
        {
            List<Color> spectrum = new List<Color>(8);

            // 29 stops at 12-degree steps cover 0 to 336 degrees. Together with the closing stop
            // the list holds 30 colors.
            for (int i = 0; i < 29; i++)
            {
                spectrum.Add(ConvertHsvToRgb(i * 12, 1, 1));
            }

            // To make it more aesthetically pleasing, repeat the first color at the end.
            spectrum.Add(ConvertHsvToRgb(0, 1, 1));

            return spectrum;
        }
    }

    /// <summary>
    /// H is in degrees 0 to 360; S and V are 0 to 1, as returned by ConvertRgbToHsv.
    /// </summary>
    internal struct HsvColor
    {
        public double H;
        public double S;
        public double V;

        public HsvColor(double h, double s, double v)
        {
            H = h;
            S = s;
            V = v;
        }
    }
}
