/*
 * Converts between HSV and 8-bit RGB for a colour wheel. HSVToRGB takes hue in degrees and
 * saturation and value from 0 to 1. RGBToHSV takes channels from 0 to 255 and returns hue,
 * saturation and value in those same ranges, so the output of one can feed the other.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;


namespace ZalnoBex.UI.Framework.Views.Lighting.ColorPicker
{
    public static class ColorUtility
    {
        public static Color HSVToRGB(double h, double s, double v)
        {
            Color col;
            // Picks the 60-degree sector of the hue, and the modulo folds 360 back to sector 0. A
            // negative hue gives a negative index, which falls to the black default. Example: h =
            // 90, s = 1, v = 1 gives sector 1, fraction 0.5, float1 = 0 and float2 = float3 = 0.5,
            // so case 1 returns (127, 255, 0).
            int floor = (int)Math.Floor(h / 60) % 6;
            double float0 = h / 60 - Math.Floor(h / 60);
            double float1 = v * (1 - s);
            double float2 = v * (1 - float0 * s);
            double float3 = v * (1 - (1 - float0) * s);
            switch (floor)
            {
                case 0:
                    col = ColorUtility.ColorFromRGB(v, float3, float1);
                    break;
                case 1:
                    col = ColorUtility.ColorFromRGB(float2, v, float1);
                    break;
                case 2:
                    col = ColorUtility.ColorFromRGB(float1, v, float3);
                    break;
                case 3:
                    col = ColorUtility.ColorFromRGB(float1, float2, v);
                    break;
                case 4:
                    col = ColorUtility.ColorFromRGB(float3, float1, v);
                    break;
                case 5:
                    col = ColorUtility.ColorFromRGB(v, float1, float2);
                    break;
                default:
                    col = Color.FromArgb(255, 0, 0, 0);
                    break;
            }
            return col;
        }

        public static Color ColorFromRGB(double r, double g, double b)
        {
            // The byte casts truncate, so 0.5 becomes 127. Inputs are expected in 0..1.
            return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        public static double[] RGBToHSV(double R, double G, double B)
        {
            double delta;
            double min;
            double h = 0;

            min = Math.Min(Math.Min(R, G), B);
            double v = Math.Max(Math.Max(R, G), B);
            delta = v - min;

            double s;
            // Black has no saturation, and this branch also avoids dividing by zero.
            if (v == 0.0)
            {
                s = 0;
            }
            else
            {
                s = delta / v;
            }

            // Greys have no hue, so h is reported as 0.
            if (s == 0)
            {

                h = 0;


            }
            else
            {

                if (R == v)
                {
                    h = (G - B) / delta;       // between yellow & magenta


                }
                else if (G == v)
                {
                    h = 2 + (B - R) / delta;   // between cyan & yellow


                }
                else if (B == v)
                {
                    h = 4 + (R - G) / delta;   // between magenta & cyan

                }
                h *= 60;                    // degrees

                if (h < 0.0)
                {
                    h += 360;
                }

            }
            // Only v depends on the input scale, so dividing it by 255 brings it to 0..1. Example:
            // (255, 128, 0) gives h ≈ 30.1, s = 1 and v = 1.
            return new double[] { h, s, v / 255 };
        }
    }
}
