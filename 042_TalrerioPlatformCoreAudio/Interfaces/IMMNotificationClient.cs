using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;

namespace Talrerio.Platform.CoreAudio.Interfaces
{
    /// <summary>
    /// mmdeviceapi.h IMMNotificationClient, implemented by the program and called by the enumerator.
    /// </summary>
    [ComImport, Guid("7991EEC9-7E89-4D85-8390-6C703CEC60C0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged([MarshalAs(UnmanagedType.LPWStr)] string deviceId, uint newState);

        void OnDeviceAdded([MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        void OnDeviceRemoved([MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, [MarshalAs(UnmanagedType.LPWStr)] string defaultDeviceId);

        void OnPropertyValueChanged([MarshalAs(UnmanagedType.LPWStr)] string deviceId, PROPERTYKEY propertyKey);
    }
}
