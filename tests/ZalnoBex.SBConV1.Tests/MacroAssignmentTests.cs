using CTHIDRpALibrary;
using Talrerio.Platform.HIDMgr;
using Xunit;

namespace ZalnoBex.SBConV1.Tests
{
    public class MacroAssignmentTests
    {
        // An Appo keyboard from the stand-in library, opened as the SDK loader would hand it over.
        class Appo : HIDControl
        {
            public Appo()
            {
                var device = new CTHIDRpA { VendorID = 0x041E, ProductID = 0x3126 };
                device.Initialize(0, 0);
                device.Open(0x041E, 0x3126, "", 0, 0, null, out _, 0);
                HIDCtrl = device;
            }
        }

        [Fact]
        public void MacroAssignedToAKeyReachesMacrosMgrThroughTheDevice()
        {
            // As SBConV1ViewModel does: the macros manager on the control's HID handle (made here as
            // HIDDeviceManager makes it; the recorder's SDK loader is not on this machine); the macro
            // page assigns through the control.
            var hidCtrl = new Appo();
            var macrosMgr = new MacrosMgr(0x041E, 0x3126, hidCtrl.HIDCtrl);
            var key = MacrosUtil.GetKeyIndexFromDisplayChar("L-Ctrl", 0x3126, "");

            hidCtrl.SetMacroKeyAssignment((uint)key, CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Macro, 3, 0, 0, 0);

            var function = CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Undefined;
            uint p1 = 0, p2 = 0, p3 = 0, p4 = 0;
            macrosMgr.GetMacroKeyAssignment((uint)key, ref function, ref p1, ref p2, ref p3, ref p4);
            Assert.Equal(CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Macro, function);
            Assert.Equal(3u, p1);
        }
    }
}
