using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.CoreAudio.Interfaces
{
    /// <summary>
    /// mmdeviceapi.h IMMEndpoint: every IMMDevice also gives its data flow through this interface.
    /// </summary>
    [ComImport, Guid("1BE09788-6894-4089-8586-9A2A6C265AC5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMEndpoint
    {
        [PreserveSig]
        int GetDataFlow(out EDataFlow dataFlow);
    }
}
