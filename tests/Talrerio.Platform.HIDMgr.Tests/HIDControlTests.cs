/*
 * Drives HIDControl's LED slot, pattern, colour and timing calls against Board. Board is a
 * subclass that sets the vendor and product fields and supplies an opened CTHIDRpA device as
 * HIDCtrl.
 */
using CTHIDRpALibrary;
using Talrerio.Platform.HIDMgr;
using Xunit;

namespace Talrerio.Platform.HIDMgr.Tests
{
    public class HIDControlTests
    {
        // A 49-LED board (product 12871) in seven zones; the device comes from the stand-in
        // library, opened as the SDK loader would hand it over.
        internal class Board : HIDControl
        {
            /// <summary>
            /// The device is initialized and opened before it is assigned, so HIDCtrl only ever
            /// holds an open device.
            /// </summary>
            public Board()
            {
                nVendorID = 0x041E;
                nProductID = 12871;
                var device = new CTHIDRpA { VendorID = 0x041E, ProductID = 12871 };
                device.Initialize(0, 0);
                device.Open(0x041E, 12871, "", 0, 0, null, out _, 0);
                HIDCtrl = device;
            }
        }

        [Fact]
        public void SetsAndReadsLedPatternAndColour()
        {
            var hid = new Board();
            hid.SetCurrentLEDActiveSlot(2);
            hid.SetCurrentActiveLEDPattern(CTLED_Pattern.CTLED_Pattern_Static);
            Assert.Equal(2, hid.GetCurrentLEDActiveSlot());
            Assert.Equal((uint)CTLED_Pattern.CTLED_Pattern_Static, hid.GetCurrentActiveLEDPattern());

            // These fields are the inputs LEDGrouping_ForAvenger sends, and GetLEDColor fills them
            // back in.
            hid.GroupRed = 200; hid.GroupGreen = 10; hid.GroupBlue = 30; hid.GroupAlpha = 255;
            hid.GroupRed3 = 7;
            Assert.True(hid.LEDGrouping_ForAvenger(2, "Avenger", "NormalColorFill"));
            // Zeroing them first proves the values GetLEDColor returns came from the device, not
            // from leftovers.
            hid.GroupRed = hid.GroupGreen = hid.GroupBlue = hid.GroupRed3 = 0;

            Assert.True(hid.GetLEDColor());
            Assert.Equal(new byte[] { 200, 10, 30, 7 }, new[] { hid.GroupRed, hid.GroupGreen, hid.GroupBlue, hid.GroupRed3 });

        }

        [Fact]
        public void ActivePatternTimingGoesToTheActiveSlot()
        {
            var hid = new Board();
            hid.SetCurrentLEDActiveSlot(2);
            // Timing is stored for the active slot, 2, per pattern.
            Assert.True(hid.SetCurrentActiveLEDPatternTiming(CTLED_Pattern.WAVE, 300));
            uint timing = 0;
            Assert.True(hid.GetCurrentActiveLEDPatternTiming(CTLED_Pattern.WAVE, ref timing));
            Assert.Equal(300u, timing);

            // Slot 0 keeps its own timing.
            hid.SetCurrentLEDActiveSlot(0);
            // Reset so that a 300 here could only mean slot 0 shares slot 2's timing.
            timing = 0;
            hid.GetCurrentActiveLEDPatternTiming(CTLED_Pattern.WAVE, ref timing);
            Assert.Equal(0u, timing);
        }
    }
}
