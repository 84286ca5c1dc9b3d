/*
 * Defines five daisy chain property keys, each built from its own GUID with property id 0, so the
 * keys differ only in their GUID. The GUIDs are also kept as separate public fields.
 * PropertyKeyFinder reads this class when it maps a key value back to a field name.
 */
using Talrerio.Platform.CoreAudio.Externals;
using System;

namespace Talrerio.Platform.Devices.Features.PropKeys
{
    /// <summary>
    /// Property keys used by the daisy chain wrapper feature (UI, LFX, GFX, up/down mix).
    /// </summary>
    public static class DaisyWrpPropKeys
    {
        /// <summary>
        /// Each Guid field sits directly above the key built from it. Static initializers run in
        /// textual order, so moving a key above its Guid would build the key before that Guid field
        /// is set.
        /// </summary>
        public static readonly Guid CTPKEY_Chain_UI_Id_Guid = new Guid(0x9a708e6f, 0xa639, 0x4f1c, 0x92, 0x06, 0x62, 0xb7, 0x01, 0x88, 0x53, 0xa4);
        public static readonly PROPERTYKEY CTPKEY_Chain_UI_Id = new PROPERTYKEY(CTPKEY_Chain_UI_Id_Guid, 0);

        public static readonly Guid CTPKEY_Chain_LFX_Id_Guid = new Guid(0x3a418faa, 0x93d7, 0x4bd8, 0xa0, 0xd3, 0xc7, 0x84, 0xad, 0x25, 0x47, 0x6a);
        public static readonly PROPERTYKEY CTPKEY_Chain_LFX_Id = new PROPERTYKEY(CTPKEY_Chain_LFX_Id_Guid, 0);

        public static readonly Guid CTPKEY_Chain_GFX_Id_Guid = new Guid(0xe1032fc5, 0xddab, 0x4c4b, 0x99, 0x40, 0x8a, 0x6b, 0xe7, 0x8a, 0x4d, 0xb6);
        public static readonly PROPERTYKEY CTPKEY_Chain_GFX_Id = new PROPERTYKEY(CTPKEY_Chain_GFX_Id_Guid, 0);

        public static readonly Guid CTPKEY_Chain_UpDownMix_Id_Guid = new Guid(0x96e306d0, 0xc3fe, 0x4746, 0xaf, 0x60, 0xc1, 0x31, 0xf0, 0x6a, 0x87, 0x9e);
        public static readonly PROPERTYKEY CTPKEY_Chain_UpDownMix_Id = new PROPERTYKEY(CTPKEY_Chain_UpDownMix_Id_Guid, 0);

        public static readonly Guid CTPKEY_Chain_UI_Num_Guid = new Guid(0xd46c4dfd, 0x28b8, 0x4ab8, 0xa4, 0x5d, 0x70, 0x39, 0x99, 0x58, 0xef, 0x26);
        public static readonly PROPERTYKEY CTPKEY_Chain_UI_Num = new PROPERTYKEY(CTPKEY_Chain_UI_Num_Guid, 0);
    }
}
