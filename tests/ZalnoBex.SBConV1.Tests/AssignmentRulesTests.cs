/*
 * Checks the property-change rules of LEDZones and KeyAssignment and the key-name conversions in
 * MacrosUtil. Each notification test adds every raised PropertyName to a list and compares that
 * list, in order, against the expected names. The order of the assignments in each test therefore
 * has to match the expected array.
 */
using System.Collections.Generic;
using Xunit;

namespace ZalnoBex.SBConV1.Tests
{
    public class AssignmentRulesTests
    {
        [Fact]
        public void LEDZonesNotifiesOnEverySetEvenWhenUnchanged()
        {
            var zone = new LEDZones("All", LEDZonesType.All);
            var raised = new List<string>();
            zone.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // zoneType is set to the value it already holds, yet the test still expects a
            // notification for it. So the setter raises PropertyChanged without comparing the old
            // and new values.
            zone.zoneType = LEDZonesType.All;
            zone.zoneName = "Custom";

            Assert.Equal(new[] { "zoneType", "zoneName" }, raised);
            Assert.Equal("Custom", zone.zoneName);
        }

        [Fact]
        public void KeyAssignmentNotifiesNameAndAssignmentButNotKeyIndex()
        {
            var key = new KeyAssignment(default(CTHIDRpALibrary.CTKEYBOARD_KeyIndex), "A", "None");
            var raised = new List<string>();
            key.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // Setting keyIndex raises nothing, because only keyAssignment appears in the expected
            // list. The new index is still stored, as the last assertion shows.
            key.keyIndex = (CTHIDRpALibrary.CTKEYBOARD_KeyIndex)5;
            key.keyAssignment = "Macro";

            Assert.Equal(new[] { "keyAssignment" }, raised);
            Assert.Equal((CTHIDRpALibrary.CTKEYBOARD_KeyIndex)5, key.keyIndex);
        }

        [Fact]
        public void KeyDisplayTextMapsBackToTheKeyTheMacroPagesParse()
        {
            var lctrl = CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_LeftCtrl;
            // The second argument is 0 in every call here. L-Ctrl converts both ways. Display text
            // NumEnter maps to the name PadEnter, and a plain letter such as Q maps to itself.
            Assert.Equal("L-Ctrl", MacrosUtil.GetKeyboardCharFromKeyIndex(lctrl, 0));
            Assert.Equal(lctrl, MacrosUtil.GetKeyIndexFromDisplayChar("L-Ctrl", 0, ""));
            Assert.Equal("PadEnter", MacrosUtil.GetKeyNameFromDisplayChar("NumEnter", 0, ""));
            Assert.Equal("Q", MacrosUtil.GetKeyNameFromDisplayChar("Q", 0, ""));
            // A modifier-only combination takes its key from the mask: Shift (2) before Alt (4).
            Assert.Equal(CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_LeftShift, MacrosUtil.GetKeyIndexFromBitmask(6));
            Assert.True(MacrosUtil.IsOneOf(MacrosUtil.keysMs, CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_M3));
            Assert.False(MacrosUtil.IsOneOf(MacrosUtil.keysReserve, CTHIDRpALibrary.CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_A));
        }
    }
}
