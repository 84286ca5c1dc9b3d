using System.Runtime.InteropServices;

namespace EfxNodeInfo
{
    /// <summary>
    /// The effect-node query interface of the endpoint's effect processing component, created from
    /// the CLSID held in the endpoint's APO definition property. The IID is this wrapper's own.
    /// </summary>
    [ComImport, Guid("7FBF6210-DBE9-433C-AB3C-C2B71BE281EA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAPOInfo
    {
        void GetAPOArchitecture([MarshalAs(UnmanagedType.LPWStr)] string deviceId, out APOINFO_HW_IDENTIFIER apoInfoHwIdentifier);

        /// <summary>Fills IsSupported of count entries starting at effects.</summary>
        void QuerySupportedEffectList([MarshalAs(UnmanagedType.LPWStr)] string deviceId, uint configId, uint count, ref __tagQUERY_EFFECT_STRUCT effects);
    }
}
