/*
 * Exercises MacrosMgr with a CCTMacroMgr recorder injected by reflection. It covers recording with
 * hooks; inserting, editing and deleting steps; exporting to and importing from a file; sending a
 * recording to a key on a Board; and storing delay settings. Each test opens its own manager
 * through Open, which injects the recorder, initializes it and then loads the default settings, in
 * that order.
 */
using System.IO;
using System.Reflection;
using CTMacroMgr;
using Talrerio.Platform.HIDMgr;
using Xunit;

namespace Talrerio.Platform.HIDMgr.Tests
{
    public class MacrosMgrTests
    {
        // The SDK loader (CTIntrfu.dll) is not on this machine, so the recorder is handed in
        // where the loader would put it.
        static MacrosMgr Open(out CCTMacroMgr recorder, HIDControl device = null)
        {
            var mgr = new MacrosMgr(0x041E, 0x3126, device?.HIDCtrl);
            recorder = new CCTMacroMgr();
            typeof(MacrosMgr).GetField("MacroMgrCtrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mgr, recorder);
            Assert.True(mgr.InitializeMacroMgrCtrl(0x041E, 0x3126, ""));
            // Loads the stored defaults into the manager's fields before tests change them.
            mgr.GetCurrentDefaultSettings();
            return mgr;
        }

        [Fact]
        public void RecordsSavesAndReloadsAMacro()
        {
            var mgr = Open(out var recorder);
            // Loop mode with three loops; both are read back later from the exported bytes.
            mgr.eExecutionType = CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_LOOP;
            mgr.dwNumLoops = 3;
            // The first flag turns the keyboard hook on, and the mouse hook stays off, as the
            // asserts show.
            mgr.StartRecording(true, false, false);
            Assert.True(recorder.IsHookOn(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Keyboard));
            Assert.False(recorder.IsHookOn(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Mouse));
            // The arguments are index, action, key code 0x41 and delay in milliseconds; the up
            // step at index 1 gets 30 ms.
            Assert.True(mgr.InsertStep(0, CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_DOWN, 0x41, 20));
            Assert.True(mgr.InsertStep(1, CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_UP, 0x41, 30));
            mgr.StopRecording();
            Assert.False(mgr.fRecording);
            Assert.False(recorder.IsHookOn(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Keyboard));

            // A temp file, deleted in finally whatever the asserts do.
            string path = Path.GetTempFileName();
            try
            {
                mgr.strMacroName = "Macro A";
                mgr.ExportToFile(path);
                // Clearing the recorder shows that the import reads the file rather than the
                // recorder.
                mgr.ClearAllEvents();
                Assert.Equal(0u, mgr.GetMacroDataFromRecorder().dwNumMacroKeys);

                var data = mgr.ImportFromFile(path);
                Assert.Equal("Macro A", data.szMacroName);
                Assert.Equal(2u, data.dwNumMacroKeys);
                Assert.Equal(CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_UP, data.stEventData[1].eEventAction);
                Assert.Equal(30u, data.stEventData[1].dwEventDelayMs);
                Assert.Equal("Macro A", mgr.GetMacroName(path));
                // GetExecutionMode and GetNumLoop parse the raw file bytes rather than the
                // manager's fields.
                byte[] raw = File.ReadAllBytes(path);
                Assert.Equal(CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFG_EXECUTIONTYPE_LOOP, mgr.GetExecutionMode(raw));
                Assert.Equal(3u, mgr.GetNumLoop(raw));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ARecordedMacroSentToAKeyIsKeptWholeAndSwitchedOn()
        {
            // Uses HIDControlTests' Board so the macro lands on a device that stores it.
            var board = new HIDControlTests.Board();
            var mgr = Open(out _, board);
            mgr.StartRecording(true, false, false);
            Assert.True(mgr.InsertStep(0, CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_DOWN, 0x41, 20));
            mgr.StopRecording();
            // Sends the recorder's macro to key 4 with the name "Macro B".
            mgr.SendRecordingToDevice(4, "Macro B");
            board.SetMacroOnOff(true);

            string path = Path.GetTempFileName();
            try
            {
                // The recorder's own raw macro, as the device was sent it.
                mgr.strMacroName = "";
                // Exported with an empty name, the recorder's bytes must match key 4's buffer byte
                // for byte.
                mgr.ExportToFile(path);
                Assert.Equal(File.ReadAllBytes(path), board.GetMacroBuffer(4));
            }
            finally
            {
                File.Delete(path);
            }
            var function = CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_UNKNOWN;
            uint p1 = 0, p2 = 0, p3 = 0, p4 = 0;
            // Reads back what key 4 is assigned to. Both asserts pass only if SIMPLEMACRO and
            // FunctionId_Macro share one value.
            board.GetMacroKeyAssignment(4, ref function, ref p1, ref p2, ref p3, ref p4);
            // As 018's keyboard and mouse macro pages read a recording back.
            Assert.Equal(CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FUNCTION_SIMPLEMACRO, function);
            Assert.Equal(CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Macro, function);
            Assert.True(board.GetMacroOnOff());
        }

        [Fact]
        public void EditsStepsAndRenamesTheRecorderMacro()
        {
            var mgr = Open(out _);
            mgr.InsertStep(0, CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_DOWN, 0x41);
            mgr.InsertStep(1, CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_UP, 0x41);
            mgr.InsertStep(2, CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_KEYBOARDKEY_DOWN, 0x42);
            // Deleting step 0 leaves the up-0x41 step at index 0 and the down-0x42 step at index
            // 1. The delay edit therefore lands on the 0x42 step and the key change on the former
            // up step.
            mgr.DeleteStep(0);
            Assert.True(mgr.EditDelay(1, 75));
            mgr.EditStep(0, CTMACROMGREDITTYPE.CTMACROMGREDITTYPE_KEYBOARD_KEYINDEX, 0x43);
            mgr.SetRecorderMacroName("Renamed");

            var data = mgr.GetMacroDataFromRecorder();
            Assert.Equal("Renamed", data.szMacroName);
            Assert.Equal(2u, data.dwNumMacroKeys);
            Assert.Equal(0x43u, data.stEventData[0].dwEventCode);
            Assert.Equal(75u, data.stEventData[1].dwEventDelayMs);
        }

        [Fact]
        public void ConstantDelayIsKeptOnlyForTheEnforcedType()
        {
            var mgr = Open(out _);
            // Enforced is set with 50 ms, then Actual with 99 ms. After reloading, the type is the
            // last one set while the constant delay keeps 50, so the 99 is not stored for the
            // actual type.
            mgr.SetDelay(CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_Enforced, 50);
            mgr.SetDelay(CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_Actual, 99);
            mgr.GetCurrentDefaultSettings();
            Assert.Equal(CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_Actual, mgr.eDelayType);
            Assert.Equal(50u, mgr.dwConstantDelayInMs);
        }
    }
}
