using System.Collections.Generic;
using CTHIDRpALibrary;
using Talrerio.SBConnect2.AE9.Library;
using Xunit;

namespace Talrerio.SBConnect2.AE9.Tests
{
    public class HIDControlTests
    {
        // The control on an opened stand-in device; the SDK loader is not on this machine.
        private static HIDControl Open()
        {
            var hid = new HIDControl(default(MalcolmLegacy.CTPRODUCTIDINFO), "", 0, 0, false);
            var device = new CTHIDRpA { VendorID = 0x041E, ProductID = 0x3268 };
            device.Initialize(0, 0);
            device.Open(0x041E, 0x3268, "", 0, 0, null, out _, 0);
            hid.HIDCtrl = device;
            return hid;
        }

        [Fact]
        public void KeysGetTheDefaultColoursOfSeveralLayers()
        {
            var hid = Open();
            var keys = new List<CTKEYBOARD_LEDIndex> { (CTKEYBOARD_LEDIndex)5, (CTKEYBOARD_LEDIndex)6 };
            var patterns = new List<CTLED_Pattern> { CTLED_Pattern.CTLED_Pattern_Static, CTLED_Pattern.CTLED_Pattern_Static };
            // Called by name: its colour list type is WPF's, which only the stand-in serves here.
            object sent = typeof(HIDControl).GetMethod("LED_SetIndividualKeyForKeyboard")
                .Invoke(hid, new object[] { keys, patterns, null, null, null, null, 3 });
            Assert.True((bool)sent);
        }

        [Fact]
        public void EveryLedOfAGroupIsReported()
        {
            // Eight groups; the first holds LEDs 10 and 9.
            var hid = Open();
            Assert.True(hid.LEDGrouping_PatternForKeyboard(false, CTLED_Pattern.CTLED_PATTERN_BREATHING, default(CTLED_PatternDirection), default(CTLED_PatternDirectionFlag), 30));
            var ids = new List<CTKEYBOARD_LEDIndex>();
            hid.SetCBFnKeyboardPerKeyInfo((id, pattern, colour, ms) => ids.Add(id));
            Assert.True(hid.GetAllIndividualLEDColorForKeyboard());
            Assert.Contains((CTKEYBOARD_LEDIndex)10, ids);
            Assert.Contains((CTKEYBOARD_LEDIndex)9, ids);
        }
    }
}
