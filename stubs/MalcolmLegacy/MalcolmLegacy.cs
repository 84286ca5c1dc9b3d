// Stand-in for the device SDK's legacy audio-endpoint library (MalLgcy.dll wrapper): no sound
// system is reached. Endpoint mute controls, their change callbacks and monitor loopbacks are
// kept as handles in this process; no default endpoint is known here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class MalcolmLegacy
{
    public const string CTAUDENCODING_Default = "00000000-0000-0000-0000-000000000000";

    public enum CTAUDENDPOINTRESULT : uint { CT_RESULT_SUCCEED = 0, CT_RESULT_FAILED = 1, CT_RESULT_NOTFOUND = 2, CT_RESULT_INVALIDPARAM = 3 }
    public enum CTAUDENDPOINTDATAFLOW : uint { CT_AUDENDPOINTFLOW_RENDER = 0, CT_AUDENDPOINTFLOW_CAPTURE = 1 }
    public enum CTAUDENDPOINTROLE : uint { CT_AUDENDPOINTROLE_CONSOLE = 0, CT_AUDENDPOINTROLE_MULTIMEDIA = 1, CT_AUDENDPOINTROLE_COMMUNICATIONS = 2 }
    public enum CTAUDOUTPUTMONITORINGFLAG : uint { CT_AUDOUTPUTMONITORINGFLAG_DEFAULT = 0 }
    public enum CTPARTSUBTYPE : uint { CT_PART_SUBTYPE_VOLUME = 0, CT_PART_SUBTYPE_MUTE = 1 }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTPRODUCTUSBINFO { public uint dwVendorID; public uint dwProductID; }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTPRODUCTINFO { public CTPRODUCTUSBINFO infoProductUSB; }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTPRODUCTIDINFO { public CTPRODUCTINFO infoProduct; }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CTAUDENDPOINT { public uint dwSize; public string lpwszID; }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTAUDENCODING { public uint dwSize; public Guid guidCTAudEncoding; }

    [StructLayout(LayoutKind.Sequential)]
    public struct CTREGISTERCONTROLCHANGEPROC_DATA { public CTPARTSUBTYPE subtypePart; public Guid guidEventContext; }

    public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData);

    class MuteControl { public string Id; public bool Mute; }
    class Registration { public string Id; public CTPARTSUBTYPE Part; public PFNCTREGISTERCONTROLCHANGEPROC Proc; public IntPtr User; }

    static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
    static long nextHandle = 0;

    static IntPtr Add(object o) { lock (handles) { var h = new IntPtr(++nextHandle); handles[h] = o; return h; } }
    static T Get<T>(IntPtr h) where T : class { lock (handles) { return handles.TryGetValue(h, out var o) ? o as T : null; } }
    static CTAUDENDPOINTRESULT Remove<T>(IntPtr h) where T : class
    {
        lock (handles) { return Get<T>(h) != null && handles.Remove(h) ? CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED : CTAUDENDPOINTRESULT.CT_RESULT_INVALIDPARAM; }
    }

    public static CTAUDENDPOINTRESULT CSCTOpenMuteForTheOutputVolumeOfAudioInputEndpoint(string lpwszID, ref IntPtr handle)
    {
        if (string.IsNullOrEmpty(lpwszID)) return CTAUDENDPOINTRESULT.CT_RESULT_INVALIDPARAM;
        handle = Add(new MuteControl { Id = lpwszID });
        return CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
    }

    public static CTAUDENDPOINTRESULT CSCTCloseMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr handle) { return Remove<MuteControl>(handle); }

    public static CTAUDENDPOINTRESULT CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr handle, ref bool bMute)
    {
        var c = Get<MuteControl>(handle);
        if (c == null) return CTAUDENDPOINTRESULT.CT_RESULT_INVALIDPARAM;
        bMute = c.Mute;
        return CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
    }

    /// <summary>Sets the mute and calls every mute callback registered for the same endpoint.</summary>
    public static CTAUDENDPOINTRESULT CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr handle, bool bMute, ref Guid guidEventContext)
    {
        var c = Get<MuteControl>(handle);
        if (c == null) return CTAUDENDPOINTRESULT.CT_RESULT_INVALIDPARAM;
        c.Mute = bMute;
        List<Registration> regs;
        lock (handles) { regs = new List<Registration>(); foreach (var o in handles.Values) if (o is Registration r && r.Id == c.Id && r.Part == CTPARTSUBTYPE.CT_PART_SUBTYPE_MUTE) regs.Add(r); }
        var data = new CTREGISTERCONTROLCHANGEPROC_DATA { subtypePart = CTPARTSUBTYPE.CT_PART_SUBTYPE_MUTE, guidEventContext = guidEventContext };
        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(data));
        try { Marshal.StructureToPtr(data, p, false); foreach (var r in regs) r.Proc(p, r.User); }
        finally { Marshal.FreeHGlobal(p); }
        return CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
    }

    public static CTAUDENDPOINTRESULT CSCTRegisterControlChangeCallback(string lpwszID, CTPARTSUBTYPE part, PFNCTREGISTERCONTROLCHANGEPROC proc, long lparamUserData, ref IntPtr handle)
    {
        if (string.IsNullOrEmpty(lpwszID) || proc == null) return CTAUDENDPOINTRESULT.CT_RESULT_INVALIDPARAM;
        handle = Add(new Registration { Id = lpwszID, Part = part, Proc = proc, User = new IntPtr(lparamUserData) });
        return CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
    }

    public static CTAUDENDPOINTRESULT CSCTUnregisterControlChangeCallback(IntPtr handle) { return Remove<Registration>(handle); }

    /// <summary>No sound system is known to the stand-in, so there is no default endpoint.</summary>
    public static CTAUDENDPOINTRESULT CSCTGetDefaultAudioEndpointEx(CTAUDENDPOINTDATAFLOW flow, CTAUDENDPOINTROLE role, uint dwStateMask, ref CTAUDENDPOINT endpoint)
    {
        return CTAUDENDPOINTRESULT.CT_RESULT_NOTFOUND;
    }

    public static CTAUDENDPOINTRESULT CSCTReleaseAudioEndpoint(ref CTAUDENDPOINT endpoint)
    {
        endpoint.lpwszID = null;
        return CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
    }

    class Monitor { public string Input, Output; public float Volume; }

    public static CTAUDENDPOINTRESULT CSCTStartMonitorAudioInputEndpointEx2(string lpwszInputID, string lpwszOutputID, uint dwSampleRate, uint dwChannels,
        CTAUDOUTPUTMONITORINGFLAG flag, CTAUDENCODING encoding, IntPtr reserved, float flOutputVolume, ref IntPtr handle)
    {
        if (string.IsNullOrEmpty(lpwszInputID) || string.IsNullOrEmpty(lpwszOutputID)) return CTAUDENDPOINTRESULT.CT_RESULT_INVALIDPARAM;
        handle = Add(new Monitor { Input = lpwszInputID, Output = lpwszOutputID, Volume = flOutputVolume });
        return CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
    }

    public static CTAUDENDPOINTRESULT CSCTStopMonitorAudioInputEndpoint(IntPtr handle) { return Remove<Monitor>(handle); }
}
