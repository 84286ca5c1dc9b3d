/*
 * Declares a COM-interop struct that carries one unsigned preset id, laid out sequentially with
 * four-byte packing.
 */
using System.Runtime.InteropServices;

namespace VellaZa
{

    [StructLayout(
        LayoutKind.Sequential,
        Pack = 4)]
    [global::System.Runtime.InteropServices.TypeIdentifier("6712A0A7-C487-4A22-BB44-8A57D03265D8", "VellaZa._stPresetData")]
    public struct _stPresetData
    {
        public uint presetId;
    }
}
