// Stand-in for the device SDK's macro recorder (CTMacroMgr.dll): no keyboard/mouse hook is
// installed (so no hook status is ever notified); CCTMacroMgr keeps the configuration, hook states and recorded steps set on it, and
// packs/unpacks them in its own 2048-byte raw macro format.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace CTMacroMgr
{
    public enum CTMACROMGR_INIT_TYPE : uint { CTMACROMGR_INIT_COMMON = 0 }

    public enum CTMACROMGRCMD : uint
    {
        CTMACROMGRCMD_GetMacroCfg, CTMACROMGRCMD_SetMacroCfg, CTMACROMGRCMD_SetHookState,
        CTMACROMGRCMD_GetMacroDataFromRecorder, CTMACROMGRCMD_GetMacroRawDataFromRecorder, CTMACROMGRCMD_SetMacroRawDataToRecorder,
        CTMACROMGRCMD_GetMacroNameFromRawData, CTMACROMGRCMD_SetMacroNameToRawData,
        CTMACROMGRCMD_GetMacroExecutionMethodFromRawData, CTMACROMGRCMD_SetMacroExecutionMethodToRawData,
        CTMACROMGRCMD_GetMacroNumOfLoopFromRawData, CTMACROMGRCMD_SetMacroNumOfLoopToRawData,
        CTMACROMGRCMD_MacroDataDeleteAll, CTMACROMGRCMD_MacroDataDelete, CTMACROMGRCMD_MacroDataEdit, CTMACROMGRCMD_MacroDataInsert,
        CTMACROMGRCMD_SetMacroLanguage
    }

    public enum CTMACROMGRNOTIFYPROCMSG : uint
    {
        CTMACROMGRNOTIFYPROCMSG_HookStatusChange, CTMACROMGRNOTIFYPROCMSG_MacroRecHookEvent, CTMACROMGRNOTIFYPROCMSG_MacroRecHookEventChanged
    }

    public enum CTMACROMGRHOOKTYPE
    {
        CTMACROMGRHOOKTYPE_NONE = -1,
        CTMACROMGRHOOKTYPE_Keyboard = 0, CTMACROMGRHOOKTYPE_KEYBOARD = 0, e_KeyboardMacroHook = 0,
        CTMACROMGRHOOKTYPE_Mouse = 1, CTMACROMGRHOOKTYPE_MOUSE = 1, e_MouseMacroHook = 1
    }

    public enum CTMACROMGRHOOKSTATE
    {
        CTMACROMGRHOOKSTATE_Uninstalled = 0,
        CTMACROMGRHOOKSTATE_Installed = 1, CTMACROMGRHOOKSTATE_UP = 1,
        CTMACROMGRHOOKSTATE_BufferFull = 2, CTMACROMGRHOOKSTATE_FULL = 2
    }

    public enum CTMACROMGREVENTACTION
    {
        CTMACROMGREVENTACTION_NONE = 0, CTMACROMGREVENTACTION_KEYBOARDKEY_DOWN, CTMACROMGREVENTACTION_KEYBOARDKEY_UP,
        CTMACROMGREVENTACTION_MOUSEBUTTON_LEFTDOWN, CTMACROMGREVENTACTION_MOUSEBUTTON_LEFTUP
    }

    public enum CTMACROMGREDITTYPE { CTMACROMGREDITTYPE_Delay = 0, CTMACROMGREDITTYPE_KEYBOARD_KEYINDEX, CTMACROMGREDITTYPE_MOUSE_EVENTACTIONCODE }

    public enum CTMACROMGRCFGDELAYTYPE
    {
        CTMACROMGRCFGDELAYTYPE_Actual = 0, CTMACROMGRCFGDELAYTYPE_ACTUAL = 0,
        CTMACROMGRCFGDELAYTYPE_Enforced = 1, CTMACROMGRCFGDELAYTYPE_CONSTANT = 1
    }

    public enum CTMACROMGRCFGEXECUTIONTYPE
    {
        CTMACROMGRCFGEXECUTIONTYPE_NORMAL = 0,
        CTMACROMGRCFG_EXECUTIONTYPE_LOOP = 1,
        CTMACROMGRCFGEXECUTIONTYPE_FOREVER = 2, CTMACROMGRCFG_EXECUTIONTYPE_INFINITE = 2, CT_SIMPLEPLAY_INFI = 2
    }

    [Flags]
    public enum CTMACROMGR_K1_MOD : uint
    {
        CTMACROMGR_K1_MOD_LCTRL = 0x01, CTMACROMGR_K1_MOD_LSHIFT = 0x02, CTMACROMGR_K1_MOD_LALT = 0x04, CTMACROMGR_K1_MOD_LGUI = 0x08,
        CTMACROMGR_K1_MOD_RALT = 0x40
    }

    public enum CTMACROMGR_K1_BUTTON : uint
    {
        CTMACROMGR_K1_BUTTON_LBUTTON = 1, CTMACROMGR_K1_BUTTON_RBUTTON, CTMACROMGR_K1_BUTTON_MBUTTON, CTMACROMGR_K1_BUTTON_4, CTMACROMGR_K1_BUTTON_5
    }

    public enum CTMACROMGR_K1_WHEEL : uint { CTMACROMGR_K1_WHEEL_UP = 1, CTMACROMGR_K1_WHEEL_DOWN }

    public delegate int PFNCTMACROMGRNOTIFYPROC(CTMACROMGRNOTIFYPROCMSG msg, IntPtr lparamData, IntPtr lparamUserData);

    [StructLayout(LayoutKind.Sequential)]
    public struct CTMACROMGRMACROCONFIGURATION
    {
        public CTMACROMGRCFGEXECUTIONTYPE eExecutionType;
        public CTMACROMGRCFGDELAYTYPE eDelayType;
        public uint dwConstantDelayInMs;
        public uint dwNumLoops;
        public uint dwMaxNumMacro;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTMACROMGRCMDPARAM
    {
        public uint dwData1;
        public uint dwData2;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTMACROMGREDITPARAM
    {
        public uint dwIndex;
        public CTMACROMGREDITTYPE eEditType;
        public uint dwEventCode;
        public uint dwDelayInMs;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTMACROMGRINSERTPARAM
    {
        public uint dwIndex;
        public CTMACROMGREVENTACTION eEventAction;
        public uint dwEventCode;
        public uint dwDelayInMs;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTMACROMGRMACROLANGDATA
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string szLanguage;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTMACROMGRMACRORAWDATA
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCTMacroMgr.MaxName)] public string szMacroName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCTMacroMgr.RawSize)] public byte[] buffer;
        public CTMACROMGRCFGEXECUTIONTYPE eExecutionType;
        public uint dwNumLoops;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTMACROMGRMACRORECEVENTDATA
    {
        public uint dwIndex;
        public CTMACROMGRHOOKTYPE eHookType;
        public CTMACROMGREVENTACTION eEventAction;
        public uint dwEventCode;
        public uint dwEventPreviousDelayMs;
        public uint dwEventDelayMs;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTMACROMGRMACRODATA
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCTMacroMgr.MaxName)] public string szMacroName;
        public uint dwNumMacroKeys;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = CCTMacroMgr.MaxSteps)] public CTMACROMGRMACRORECEVENTDATA[] stEventData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTMACROMGRHOOKSTATUS
    {
        public CTMACROMGRHOOKTYPE eDevice;
        public CTMACROMGRHOOKSTATE eState;
    }

    public interface ICTMacroMgr
    {
        uint Initialize(uint dwInitType, uint dwFlag);
        uint Shutdown(uint dwFlag);
        uint RegisterNotificationCallback(PFNCTMACROMGRNOTIFYPROC pfn, IntPtr lparamUserData, uint dwFlag);
        uint UnregisterNotificationCallback(uint dwFlag);
        uint Open(ushort wVendorID, ushort wProductID, string szSerial, uint dwFlag);
        uint Close(uint dwFlag);
        uint ExecuteCommand(CTMACROMGRCMD cmd, IntPtr lparamData, uint dwFlag);
    }

    /// <summary>The recorder. Raw format: exec type, loop count, step count (uint each), name
    /// (MaxName UTF-16 chars), then per step hook type, action, code, delay (uint each).</summary>
    public class CCTMacroMgr : ICTMacroMgr
    {
        public const int MaxName = 32, RawSize = 2048, MaxSteps = 100;
        const uint S_OK = 0, E_FAIL = 0x80004005;
        const int Header = 12 + MaxName * 2, Step = 16;

        CTMACROMGRMACROCONFIGURATION cfg = new CTMACROMGRMACROCONFIGURATION { dwNumLoops = 1, dwMaxNumMacro = MaxSteps };
        readonly List<CTMACROMGRMACRORECEVENTDATA> steps = new List<CTMACROMGRMACRORECEVENTDATA>();
        string name = "", language = "";
        readonly bool[] hooks = new bool[2];
        PFNCTMACROMGRNOTIFYPROC notify;
        bool initialized;

        public bool IsHookOn(CTMACROMGRHOOKTYPE t) { return hooks[(int)t]; }

        public uint Initialize(uint dwInitType, uint dwFlag) { initialized = true; return S_OK; }
        public uint Shutdown(uint dwFlag) { initialized = false; return S_OK; }
        public uint RegisterNotificationCallback(PFNCTMACROMGRNOTIFYPROC pfn, IntPtr u, uint f) { if (!initialized) return E_FAIL; notify = pfn; return S_OK; }
        public uint UnregisterNotificationCallback(uint f) { notify = null; return S_OK; }
        public uint Open(ushort v, ushort p, string s, uint f) { return initialized ? S_OK : E_FAIL; }
        public uint Close(uint f) { return S_OK; }

        public uint ExecuteCommand(CTMACROMGRCMD cmd, IntPtr p, uint dwFlag)
        {
            switch (cmd)
            {
                case CTMACROMGRCMD.CTMACROMGRCMD_GetMacroCfg: Marshal.StructureToPtr(cfg, p, false); break;
                case CTMACROMGRCMD.CTMACROMGRCMD_SetMacroCfg: cfg = Read<CTMACROMGRMACROCONFIGURATION>(p); break;
                case CTMACROMGRCMD.CTMACROMGRCMD_SetHookState:
                    {
                        var c = Read<CTMACROMGRCMDPARAM>(p);
                        if (c.dwData1 > 1) return E_FAIL;
                        hooks[c.dwData1] = c.dwData2 != 0;
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_GetMacroDataFromRecorder:
                    {
                        var d = new CTMACROMGRMACRODATA { szMacroName = name, dwNumMacroKeys = (uint)steps.Count, stEventData = new CTMACROMGRMACRORECEVENTDATA[MaxSteps] };
                        steps.CopyTo(d.stEventData);
                        Marshal.StructureToPtr(d, p, false);
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_GetMacroRawDataFromRecorder:
                    {
                        var r = Read<CTMACROMGRMACRORAWDATA>(p);
                        if (string.IsNullOrEmpty(r.szMacroName)) r.szMacroName = name;
                        r.eExecutionType = cfg.eExecutionType; r.dwNumLoops = cfg.dwNumLoops;
                        r.buffer = Pack(cfg.eExecutionType, cfg.dwNumLoops, r.szMacroName, steps);
                        Marshal.StructureToPtr(r, p, false);
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_SetMacroRawDataToRecorder:
                    {
                        var r = Read<CTMACROMGRMACRORAWDATA>(p);
                        if (!Unpack(r.buffer, out cfg.eExecutionType, out cfg.dwNumLoops, out name, steps)) return E_FAIL;
                        if (!string.IsNullOrEmpty(r.szMacroName)) name = r.szMacroName;
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_GetMacroNameFromRawData:
                case CTMACROMGRCMD.CTMACROMGRCMD_GetMacroExecutionMethodFromRawData:
                case CTMACROMGRCMD.CTMACROMGRCMD_GetMacroNumOfLoopFromRawData:
                case CTMACROMGRCMD.CTMACROMGRCMD_SetMacroNameToRawData:
                case CTMACROMGRCMD.CTMACROMGRCMD_SetMacroExecutionMethodToRawData:
                case CTMACROMGRCMD.CTMACROMGRCMD_SetMacroNumOfLoopToRawData:
                    {
                        var r = Read<CTMACROMGRMACRORAWDATA>(p);
                        var list = new List<CTMACROMGRMACRORECEVENTDATA>();
                        if (!Unpack(r.buffer, out var exec, out var loops, out var n, list)) return E_FAIL;
                        if (cmd == CTMACROMGRCMD.CTMACROMGRCMD_SetMacroNameToRawData) n = r.szMacroName ?? "";
                        if (cmd == CTMACROMGRCMD.CTMACROMGRCMD_SetMacroExecutionMethodToRawData) exec = r.eExecutionType;
                        if (cmd == CTMACROMGRCMD.CTMACROMGRCMD_SetMacroNumOfLoopToRawData) loops = r.dwNumLoops;
                        r.szMacroName = n; r.eExecutionType = exec; r.dwNumLoops = loops;
                        r.buffer = Pack(exec, loops, n, list);
                        Marshal.StructureToPtr(r, p, false);
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_MacroDataDeleteAll: steps.Clear(); break;
                case CTMACROMGRCMD.CTMACROMGRCMD_MacroDataDelete:
                    {
                        var c = Read<CTMACROMGRCMDPARAM>(p);
                        if (c.dwData1 >= steps.Count) return E_FAIL;
                        steps.RemoveAt((int)c.dwData1);
                        Renumber();
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_MacroDataEdit:
                    {
                        var e = Read<CTMACROMGREDITPARAM>(p);
                        if (e.dwIndex >= steps.Count) return E_FAIL;
                        var s = steps[(int)e.dwIndex];
                        if (e.eEditType == CTMACROMGREDITTYPE.CTMACROMGREDITTYPE_Delay) s.dwEventDelayMs = e.dwDelayInMs;
                        else s.dwEventCode = e.dwEventCode;
                        steps[(int)e.dwIndex] = s;
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_MacroDataInsert:
                    {
                        var e = Read<CTMACROMGRINSERTPARAM>(p);
                        if (e.dwIndex > steps.Count || steps.Count >= MaxSteps) return E_FAIL;
                        bool mouse = e.eEventAction >= CTMACROMGREVENTACTION.CTMACROMGREVENTACTION_MOUSEBUTTON_LEFTDOWN;
                        steps.Insert((int)e.dwIndex, new CTMACROMGRMACRORECEVENTDATA { eEventAction = e.eEventAction, dwEventCode = e.dwEventCode, dwEventDelayMs = e.dwDelayInMs,
                            eHookType = mouse ? CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Mouse : CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Keyboard });
                        Renumber();
                        break;
                    }
                case CTMACROMGRCMD.CTMACROMGRCMD_SetMacroLanguage: language = Read<CTMACROMGRMACROLANGDATA>(p).szLanguage; break;
                default: return E_FAIL;
            }
            return S_OK;
        }

        static T Read<T>(IntPtr p) { return (T)Marshal.PtrToStructure(p, typeof(T)); }

        void Renumber()
        {
            for (int i = 0; i < steps.Count; i++)
            {
                var s = steps[i];
                s.dwIndex = (uint)i;
                s.dwEventPreviousDelayMs = i > 0 ? steps[i - 1].dwEventDelayMs : 0;
                steps[i] = s;
            }
        }

        static byte[] Pack(CTMACROMGRCFGEXECUTIONTYPE exec, uint loops, string n, List<CTMACROMGRMACRORECEVENTDATA> list)
        {
            var b = new byte[RawSize];
            BitConverter.GetBytes((uint)exec).CopyTo(b, 0);
            BitConverter.GetBytes(loops).CopyTo(b, 4);
            BitConverter.GetBytes((uint)list.Count).CopyTo(b, 8);
            var nb = Encoding.Unicode.GetBytes(n ?? "");
            Array.Copy(nb, 0, b, 12, Math.Min(nb.Length, MaxName * 2));
            for (int i = 0; i < list.Count; i++)
            {
                int o = Header + i * Step;
                BitConverter.GetBytes((uint)list[i].eHookType).CopyTo(b, o);
                BitConverter.GetBytes((uint)list[i].eEventAction).CopyTo(b, o + 4);
                BitConverter.GetBytes(list[i].dwEventCode).CopyTo(b, o + 8);
                BitConverter.GetBytes(list[i].dwEventDelayMs).CopyTo(b, o + 12);
            }
            return b;
        }

        static bool Unpack(byte[] b, out CTMACROMGRCFGEXECUTIONTYPE exec, out uint loops, out string n, List<CTMACROMGRMACRORECEVENTDATA> list)
        {
            exec = 0; loops = 0; n = "";
            if (b == null || b.Length < Header) return false;
            uint count = BitConverter.ToUInt32(b, 8);
            if (count > MaxSteps || Header + count * Step > b.Length) return false;
            exec = (CTMACROMGRCFGEXECUTIONTYPE)BitConverter.ToUInt32(b, 0);
            loops = BitConverter.ToUInt32(b, 4);
            n = Encoding.Unicode.GetString(b, 12, MaxName * 2).TrimEnd('\0');
            list.Clear();
            uint prev = 0;
            for (int i = 0; i < count; i++)
            {
                int o = Header + i * Step;
                var s = new CTMACROMGRMACRORECEVENTDATA { dwIndex = (uint)i, eHookType = (CTMACROMGRHOOKTYPE)BitConverter.ToUInt32(b, o),
                    eEventAction = (CTMACROMGREVENTACTION)BitConverter.ToUInt32(b, o + 4), dwEventCode = BitConverter.ToUInt32(b, o + 8),
                    dwEventDelayMs = BitConverter.ToUInt32(b, o + 12), dwEventPreviousDelayMs = prev };
                prev = s.dwEventDelayMs;
                list.Add(s);
            }
            return true;
        }
    }
}
