using System.Runtime.InteropServices;

namespace Talrerio.Platform.CoreAudio.Interfaces
{
    /// <summary>
    /// endpointvolume.h IAudioMeterInformation, first method only.
    /// </summary>
    [ComImport, Guid("C02216F6-8C67-4B5B-9D00-D008E73E0064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudioMeterInformation
    {
        [PreserveSig]
        int GetPeakValue(out float peak);
    }
}
