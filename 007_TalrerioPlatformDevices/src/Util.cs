using System.Diagnostics;

/// <summary>
/// Debug trace used by the device wrappers.
/// </summary>
public static class Util
{
    public static void PrintDebug(string message)
    {
        Debug.WriteLine(message);
    }

    /// <summary>USB-style device id text, e.g. VID_041E&amp;PID_3126.</summary>
    public static string GetDeviceID(uint vendorId, uint productId)
    {
        return string.Format("VID_{0:X4}&PID_{1:X4}", vendorId, productId);
    }
}
