/*
 * Interop struct with sequential layout and 4-byte packing that pairs an effect node type with an
 * integer support flag.
 */
using System.Runtime.InteropServices;

namespace EfxNodeInfo
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("996BD80A-2474-479D-87A0-0B4666106121", "EfxNodeInfo.__tagQUERY_EFFECT_STRUCT")]
    public struct __tagQUERY_EFFECT_STRUCT
    {
        public AUDIO_ARCH_NODE EffectNodeType;
        public int IsSupported;
    }
}
