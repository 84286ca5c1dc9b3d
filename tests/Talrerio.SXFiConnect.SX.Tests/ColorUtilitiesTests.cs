/*
 * Checks the internal RGB to HSV conversion by reflection, with hue in degrees and saturation and
 * value as fractions of one.
 */
using System;
using System.Reflection;
using Talrerio.SXFiConnect.SX.ViewModels.Sound;
using Xunit;

namespace Talrerio.SXFiConnect.SX.Tests
{
    public class ColorUtilitiesTests
    {
        // ColorUtilities is internal to the plug-in: reached by reflection. Arguments are (r, b, g).
        private static (double H, double S, double V) RgbToHsv(int r, int g, int b)
        {
            var type = typeof(SXFiUserProfile).Assembly.GetType("Talrerio.SXFiConnect.SX.Views.ColorUtilities", true);
            object hsv = type.GetMethod("ConvertRgbToHsv").Invoke(null, new object[] { r, b, g });
            // H, S and V are read as public double fields of whatever type the method returns.
            double Field(string name) => (double)hsv.GetType().GetField(name).GetValue(hsv);
            return (Field("H"), Field("S"), Field("V"));
        }

        [Theory]
        [InlineData(255, 0, 0, 0)]
        [InlineData(255, 255, 0, 60)]
        [InlineData(0, 255, 0, 120)]
        [InlineData(0, 0, 255, 240)]
        [InlineData(255, 0, 128, 330)]
        public void HueFollowsTheLargestChannelAndWrapsBelowZero(int r, int g, int b, double hue)
        {
            var hsv = RgbToHsv(r, g, b);
            Assert.Equal(hue, hsv.H, 0);
            Assert.Equal(1.0, hsv.S, 3);
            Assert.Equal(1.0, hsv.V, 3);
        }

        [Fact]
        public void GreyHasNoHueNorSaturation()
        {
            // With all channels equal, hue and saturation are 0 and value is 51 / 255 = 0.2.
            var hsv = RgbToHsv(51, 51, 51);
            Assert.Equal(0, hsv.H);
            Assert.Equal(0, hsv.S);
            Assert.Equal(0.2, hsv.V, 3);
        }
    }
}
