using System;

namespace ZalnoBex.SBConV1
{
    /// <summary>Windows keyboard delay steps (SystemInformation.KeyboardDelay): 0 is about 250 ms, 3 about 1 s.</summary>
    public enum KeyboardDelayRange : uint
    {
        MINIMUM = 0,
        MAXIMUM = 3
    }

    /// <summary>Windows keyboard repeat speed steps (SystemInformation.KeyboardSpeed).</summary>
    public enum KeyboardRepeatRange : uint
    {
        MINIMUM = 0,
        MAXIMUM = 31
    }

    /// <summary>SystemParametersInfo fWinIni flags.</summary>
    [Flags]
    public enum SPIF : uint
    {
        UPDATEINIFILE = 0x01,
        SENDCHANGE = 0x02
    }

    /// <summary>Keyboard polling rates in Hz, the values the device takes.</summary>
    public enum PollingRate : uint
    {
        POLL_125_HZ = 125,
        POLL_250_HZ = 250,
        POLL_500_HZ = 500,
        POLL_1000_HZ = 1000
    }
}
