using System.Runtime.InteropServices;

namespace EfxNodeInfo
{
    // This assembly's own copy of the effect-node interop types it uses (007 holds its own copy);
    // the layouts, the IID and the numbers are the same as there.

    [ComImport, Guid("7FBF6210-DBE9-433C-AB3C-C2B71BE281EA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAPOInfo
    {
        void GetAPOArchitecture([MarshalAs(UnmanagedType.LPWStr)] string deviceId, out int apoInfoHwIdentifier);

        /// <summary>Fills IsSupported of count entries starting at effects.</summary>
        void QuerySupportedEffectList([MarshalAs(UnmanagedType.LPWStr)] string deviceId, uint configId, uint count, ref __tagQUERY_EFFECT_STRUCT effects);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct __tagQUERY_EFFECT_STRUCT
    {
        public AUDIO_ARCH_NODE EffectNodeType;
        public int IsSupported;
    }

    public enum AUDIO_ARCH_NODE
    {
        /// <summary>The voice activity node (EFXNODE_VAD_AUTO_MUTE in 007's copy).</summary>
        NODE_VAD_AUD_CHID = 53
    }
}
