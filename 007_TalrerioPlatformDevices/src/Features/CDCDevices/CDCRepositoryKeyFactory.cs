/*
 * Builds a per-instance catalogue that maps string feature ids to device repository keys. Each key
 * pairs a getter, whose lambdas fill a native command parameter struct and turn the filled struct
 * back into a value, with a setter, whose lambdas turn a value into such a struct. A second
 * catalogue maps device notifications to the feature ids they affect. Callers fetch keys through
 * GetKey or list them with GetAllFeatureIds, and InitializeGameVoiceIndices must run before the
 * game and voice level ids exist. Incoming notifications go through CallbackFields, whose static
 * parsers marshal the native payload into a CallbackArgs holding a message, an Id and a State, and
 * GetCallbackFeatures turns that message and Id into the feature ids to refresh. The game and
 * voice indices are static, so every instance shares them and the passthrough parser reads them.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using static CTCDCLibrary;
using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.Devices.Features.Apo;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using Talrerio.Platform.Devices.PropStore;


using SuperXFiRoomResMetadata = System.Collections.Generic.KeyValuePair<uint, byte>;

#endregion

namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    /// <summary>
    /// Entries take three shapes. CDCGetKey and CDCSetKey pairs use lambdas that fill a
    /// CTCDCCMDPARAM struct and convert it back. CDCRawGetKey and CDCRawSetKey pairs are built from
    /// a CDCRawCommand and a prebuilt request struct. PropStoreDeviceRepositoryKey wraps three
    /// property-store attributes. Each raw feature-control getter names a CDCRawCtrlMask bit, and
    /// its matching setter passes that same bit's position from GetBitPos, so both halves must name
    /// the same control. Every other raw getter passes uint.MaxValue in that slot.
    /// </summary>
    internal class CDCRepositoryKeyFactory : IDeviceRepositoryKeyFactory
    {
        /// <summary>
        /// Keys are the feature ids callers pass to GetKey. Values wrap a getter, a setter or both,
        /// and T is the value type the feature exposes. An entry that names only getKey or only
        /// setKey is read-only or write-only. The collection initializer throws at construction on
        /// a duplicate id, so each literal must be unique; InitializeGameVoiceIndices later adds
        /// two more ids through the indexer. The two DeviceEQInfo ids both use the Device profile
        /// type and differ only in the get option they send, MalProfileInfo versus MalProfile.
        /// </summary>
        private Dictionary<string, IDeviceRepositoryKey> cdcRepositoryKeys =
            new Dictionary<string, IDeviceRepositoryKey>
            {
                
                {
                    "GraphicEqFeatureId",
                    new CDCRepositoryKey<bool>(
                        new CDCGetKey<bool, CTCDCCMDPARAM_GetMalcolmEffectValue>(
                            CTCDCCMD.CTCDCCMD_GetMalcolmEffectValue,
                            c =>
                            {
                                // Selects the graphic EQ enable parameter; the same paramType
                                // value keys GraphicEqFeatureId in the passthrough part of
                                // cdcCallbackKeys. The reader below converts the float reply with
                                // Convert.ToBoolean, so 0.0 reads as false and any other value,
                                // such as 0.5 or -1, reads as true.
                                c.paramType =
                                    CTCDCMALCOLMEFFECT_ParamType
                                        .CTCDCMALCOLMEFFECT_ParamType_GraphicEQEnable;
                                // Every effect-value builder in this table, get or set, uses the
                                // NotApplicable source, so a new effect entry keeps get and set on
                                // the same srcID.
                                c.srcID =
                                    CTCDCMALCOLMEFFECT_SourceID
                                        .CTCDCMALCOLMEFFECT_SourceID_NotApplicable;
                                return c;
                            },
                            c => { return System.Convert.ToBoolean(c.flValue); }
                        ),
                        new CDCSetKey<bool, CTCDCCMDPARAM_SetMalcolmEffectValue>(
                            CTCDCCMD.CTCDCCMD_SetMalcolmEffectValue,
                            (c, v) =>
                            {
                                // Writes the same enable parameter the getter reads, so both
                                // halves of the key stay on one paramType.
                                c.paramType =
                                    CTCDCMALCOLMEFFECT_ParamType
                                        .CTCDCMALCOLMEFFECT_ParamType_GraphicEQEnable;
                                c.srcID =
                                    CTCDCMALCOLMEFFECT_SourceID
                                        .CTCDCMALCOLMEFFECT_SourceID_NotApplicable;
                                // The bool passes through decimal, so true is sent as 1.0f and
                                // false as 0.0f, which the getter's nonzero test reads back
                                // unchanged.
                                c.flValue = (float)System.Convert.ToDecimal(v);
                                return c;
                            },
                            null,
                            null,
                            true
                        )
                    )
                },
                {
                    "GraphicEqBandLevelEffectParameterId",
                    new CDCRepositoryKey<float>(
                        new CDCGetKey<float, CTCDCCMDPARAM_GetMalcolmEffectValue>(
                            CTCDCCMD.CTCDCCMD_GetMalcolmEffectValue,
                            c =>
                            {
                                // Starts from band 0. The index lambda below shifts paramType by
                                // the requested band, so one key serves every band.
                                c.paramType =
                                    CTCDCMALCOLMEFFECT_ParamType
                                        .CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand0Gain;
                                c.srcID =
                                    CTCDCMALCOLMEFFECT_SourceID
                                        .CTCDCMALCOLMEFFECT_SourceID_NotApplicable;
                                return c;
                            },
                            c => { return c.flValue; },
                            null,
                            (c, i) =>
                            {
                                // Offsets the enum numerically: index i turns Band0Gain into the
                                // value i steps above it, so index 3 gives (uint)Band0Gain + 3.
                                // There is no range check here, so an index past the last band
                                // yields whatever enum value lies at that offset.
                                c.paramType =
                                    (CTCDCMALCOLMEFFECT_ParamType)((uint)c.paramType + i);
                                return c;
                            }
                        ),
                        new
                            CDCSetKey<float, CTCDCCMDPARAM_SetMalcolmEffectValue
                            >(CTCDCCMD.CTCDCCMD_SetMalcolmEffectValue,
                            (c, v) =>
                            {
                                // The set side also starts at band 0 and relies on its own index
                                // lambda for the same offset as the getter, so a read and a write
                                // at one index address the same parameter.
                                c.paramType =
                                    CTCDCMALCOLMEFFECT_ParamType
                                        .CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand0Gain;
                                c.srcID =
                                    CTCDCMALCOLMEFFECT_SourceID
                                        .CTCDCMALCOLMEFFECT_SourceID_NotApplicable;
                                // The gain is passed through as given; this layer does no clamping
                                // or unit conversion.
                                c.flValue = v;
                                return c;
                            },
                            null,
                            (c, i) =>
                            {
                                // Must stay identical to the getter's offset lambda; if the two
                                // differed, a band written at index i would be read back from a
                                // different parameter.
                                c.paramType =
                                    (CTCDCMALCOLMEFFECT_ParamType)((uint)c.paramType + i);
                                return c;
                            },
                            true)
                    )
                },

                {
                    "GraphicPreAmpEffectParameterId",
                    new CDCRepositoryKey<float>(
                        new CDCGetKey<float, CTCDCCMDPARAM_GetMalcolmEffectValue>(
                            CTCDCCMD.CTCDCCMD_GetMalcolmEffectValue,
                            c =>
                            {
                                // Preamp gain is a single parameter, so unlike the band key no
                                // offset lambda is supplied, and the reader returns the float
                                // reply as is.
                                c.paramType =
                                    CTCDCMALCOLMEFFECT_ParamType
                                        .CTCDCMALCOLMEFFECT_ParamType_GraphicEQPreampGain;
                                c.srcID =
                                    CTCDCMALCOLMEFFECT_SourceID
                                        .CTCDCMALCOLMEFFECT_SourceID_NotApplicable;
                                return c;
                            },
                            c => { return c.flValue; }
                        ),
                        new CDCSetKey<float, CTCDCCMDPARAM_SetMalcolmEffectValue>(
                            CTCDCCMD.CTCDCCMD_SetMalcolmEffectValue,
                            (c, v) =>
                            {
                                // Writes the same preamp parameter the getter reads; that
                                // paramType value also keys GraphicPreAmpEffectParameterId in the
                                // passthrough callback map.
                                c.paramType = CTCDCMALCOLMEFFECT_ParamType
                                    .CTCDCMALCOLMEFFECT_ParamType_GraphicEQPreampGain;
                                c.srcID =
                                    CTCDCMALCOLMEFFECT_SourceID
                                        .CTCDCMALCOLMEFFECT_SourceID_NotApplicable;
                                c.flValue = v;
                                return c;
                            },
                            null,
                            null,
                            true
                        )
                    )
                },
                {
                    "SuperXFiFeatureId",
                    new CDCRepositoryKey<bool>(
                        new
                            CDCGetKey<bool
                            , CTCDCCMDPARAM_GetButtonState>(CTCDCCMD.CTCDCCMD_GetButtonState,
                            c =>
                            {
                                // Asks for the state of one button. The reader treats only the On
                                // state as true, so any other state, not just Off, reads as false.
                                c.id = CTCDCBUTTON_ID.CTCDCBUTTON_ID_SuperXFi;
                                return c;
                            },
                            c => { return c.state == CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_On; }
                        ),
                        new CDCSetKey<bool, CTCDCCMDPARAM_SetButtonState>(
                            CTCDCCMD.CTCDCCMD_SetButtonState,
                            (c, v) =>
                            {
                                // Uses the same button id as the getter and as the ButtonState
                                // entry in cdcCallbackKeys, which is how a button notification
                                // maps back to this feature.
                                c.id = CTCDCBUTTON_ID.CTCDCBUTTON_ID_SuperXFi;
                                // true sends On and false sends Off; this key can write no other
                                // state.
                                c.state = v
                                    ? CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_On
                                    : CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_Off;
                                return c;
                            },
                            null,
                            null,
                            true
                        )
                    )
                },
                {
                    "SuperXFiRoomResponseParameterId",
                    new CDCRepositoryKey<byte[]>(
                        setKey:
                        new CDCSetKey<byte[], CTCDCCMDPARAM_UploadRawData>(
                            CTCDCCMD.CTCDCCMD_UploadRawData,
                            (c, v) =>
                            {
                                // Write-only key. The bytes are copied into a new unmanaged buffer
                                // of exactly v.Length bytes, described by lpvBuf and dwSize. The
                                // lambda after this builder frees lpvBuf with FreeHGlobal, and
                                // that lambda is the only release of this allocation in this file.
                                // An empty array gives a zero-length allocation and a dwSize of 0.
                                c.type = CTCDCRAWDATA_Type.CTCDCRAWDATA_Type_RoomResponse;
                                IntPtr bufPtr = Marshal.AllocHGlobal(v.Length);
                                // The whole array is copied before the pointer is stored, and the
                                // builder keeps no reference to v, so the caller's array is not
                                // tied to the command buffer.
                                Marshal.Copy(v, 0, bufPtr, v.Length);
                                c.lpvBuf = bufPtr;
                                c.dwSize = (uint)v.Length;
                                return c;
                            },
                            c => { Marshal.FreeHGlobal(c.lpvBuf); },
                            null,
                            false)
                    )
                },
                {
                    "SuperXFiUserProfileParameterId",
                    new
                        CDCRepositoryKey<byte[]>(
                                getKey:
                                new CDCGetKey<byte[], CTCDCCMDPARAM_DownloadRawData>(
                                    CTCDCCMD.CTCDCCMD_DownloadRawData,
                                    c =>
                                    {
                                        // The getter allocates a fixed 4096-byte unmanaged buffer
                                        // and records that capacity in dwBufSize. The reader
                                        // copies dwActualRawDataSize bytes into a new managed
                                        // array, and the third lambda frees the buffer. A reply of
                                        // zero bytes gives an empty array.
                                        c.type = CTCDCRAWDATA_Type
                                            .CTCDCRAWDATA_Type_UserProfile;
                                        // 4096 is the capacity written into the request. The
                                        // reader sizes its result from the reported actual size,
                                        // not from this figure.
                                        c.dwBufSize = 4096;
                                        c.lpvBuf =
                                            Marshal
                                                .AllocHGlobal(
                                                    (int)c
                                                        .dwBufSize);
                                        return c;
                                    },
                                    c =>
                                    {
                                        // For example, a 1500-byte profile yields a 1500-byte
                                        // array even though 4096 bytes were allocated.
                                        var buffer = new byte[c.dwActualRawDataSize];
                                        Marshal.Copy(c.lpvBuf, buffer, 0,
                                            buffer.Length);
                                        return buffer;
                                    },
                                    c => { Marshal.FreeHGlobal(c.lpvBuf); }
                                ),
                                setKey:
                                new CDCSetKey<byte[], CTCDCCMDPARAM_UploadRawData>(
                                    CTCDCCMD.CTCDCCMD_UploadRawData,
                                    (c, v) =>
                                    {
                                        // Uploads the same raw data type that the getter
                                        // downloads, so a profile that was read can be written
                                        // back unchanged. It allocates and frees the buffer in the
                                        // same way as the room response upload.
                                        c.type = CTCDCRAWDATA_Type
                                            .CTCDCRAWDATA_Type_UserProfile;
                                        var bufPtr = Marshal.AllocHGlobal(v.Length);
                                        Marshal.Copy(v, 0, bufPtr, v.Length);
                                        c.lpvBuf = bufPtr;
                                        c.dwSize = (uint)v.Length;
                                        return c;
                                    },
                                    c => { Marshal.FreeHGlobal(c.lpvBuf); },
                                    null,
                                    false
                                )
                            )
                    },
                {
                    "SuperXFiRRStoreOnlyParameterId",
                    new
                        CDCRepositoryKey<byte[]>(
                            setKey:
                            new CDCSetKey<byte[], CTCDCCMDPARAM_UploadRawData>(
                                CTCDCCMD.CTCDCCMD_UploadRawData,
                                (c, v) =>
                                {
                                    // Same upload as SuperXFiRoomResponseParameterId, except that
                                    // fDoNotSetActive is set. No other builder in this table sets
                                    // that flag, and buffer ownership follows the same
                                    // allocate-copy-free pattern.
                                    c.type = CTCDCRAWDATA_Type.CTCDCRAWDATA_Type_RoomResponse;
                                    IntPtr bufPtr = Marshal
                                        .AllocHGlobal(v.Length);
                                    Marshal.Copy(v, 0, bufPtr, v.Length);
                                    c.lpvBuf = bufPtr;
                                    // This flag is the only field that separates this id from the
                                    // room response key, which sends the same raw data type
                                    // without it.
                                    c.fDoNotSetActive = true;                                     
                                    c.dwSize = (uint)v.Length;
                                    return c;
                                },
                                c => { Marshal.FreeHGlobal(c.lpvBuf); },
                                null,
                                false
                            )
                        )
                },
                {
                    "SuperXFiHeadphoneCompensationParameterId",
                    new
                        CDCRepositoryKey<byte[]>(
                            setKey:
                            new CDCSetKey<byte[], CTCDCCMDPARAM_UploadRawData>(
                                CTCDCCMD.CTCDCCMD_UploadRawData,
                                (c, v) =>
                                {
                                    // Write-only raw upload that differs from the other uploads
                                    // only in its raw data type; the buffer is allocated from v
                                    // and released by the lambda that follows, as elsewhere.
                                    c.type = CTCDCRAWDATA_Type
                                        .CTCDCRAWDATA_Type_HeadphoneCompensation;
                                    var bufPtr = Marshal.AllocHGlobal(v.Length);
                                    Marshal.Copy(v, 0, bufPtr, v.Length);
                                    c.lpvBuf = bufPtr;
                                    c.dwSize = (uint)v.Length;
                                    return c;
                                },
                                c => { Marshal.FreeHGlobal(c.lpvBuf); },
                                null,
                                false
                            )
                        )
                },
                {
                    "SuperXFiProductAuthIdParameterId",
                    new
                        CDCRepositoryKey<byte[]>(
                            getKey:
                            new
                                CDCGetKey<byte[], CTCDCCMDPARAM_GetProductAuthenticationID>(
                                    CTCDCCMD.CTCDCCMD_GetProductAuthenticationID,
                                    c =>
                                    {
                                        // A 64-byte array is preallocated in the request, and the
                                        // reader returns that same array, so callers receive 64
                                        // bytes whatever part of them the device fills.
                                        c.bIdBufArray = new byte[64];
                                        return c;
                                    },
                                    c => { return c.bIdBufArray; }
                                )
                        )
                },
                {
                    "SuperXFiSupportedChannelParameterId",
                    new
                        CDCRepositoryKey<SuperXFiRoomResMetadata
                        >(new
                            CDCGetKey<SuperXFiRoomResMetadata,
                                CTCDCCMDPARAM_QuerySuperXFiCapabilities
                            >(CTCDCCMD.CTCDCCMD_QuerySuperXFiCapabilities,
                                c => { return c; },
                                c =>
                                {
                                    // The builder sends the struct unchanged because this query
                                    // takes no input fields. The reader packs the supported
                                    // channel mask as the pair's Key and the metadata version as
                                    // its Value, using the KeyValuePair<uint, byte> alias declared
                                    // at the top.
                                    return new
                                        SuperXFiRoomResMetadata(
                                            c.dwBitwiseMaskOfSupportedChannelTypeForRoomResponse,
                                            c.bVersionOfRoomResponseMetadata);
                                }
                            ))
                },
                {
                    "SuperXFiHeadphoneCompensationFormatParameterId",
                    new
                        CDCRepositoryKey<SuperXFiRoomResMetadata>(new
                            CDCGetKey<SuperXFiRoomResMetadata,
                                CTCDCCMDPARAM_QuerySuperXFiCapabilities
                            >(CTCDCCMD.CTCDCCMD_QuerySuperXFiCapabilities,
                                c => { return c; },
                                c =>
                                {
                                    // Runs the same capability query as the previous entry but
                                    // returns the headphone compensation format mask and version,
                                    // so two ids share one command and read different fields of
                                    // the reply.
                                    return new
                                        SuperXFiRoomResMetadata(
                                            c.dwBitwiseMaskOfSupportedFormatTypeForHeadphoneCompensation,
                                            c.bVersionOfHeadphoneCompensationMetadata);
                                }
                            ))
                },
                {
                    "SuperXFiMultiModeRRSupportParameterId",
                    new
                        CDCRepositoryKey<bool>(new
                            CDCGetKey<bool,
                                CTCDCCMDPARAM_QuerySuperXFiCapabilitiesEx
                            >(CTCDCCMD.CTCDCCMD_QuerySuperXFiCapabilitiesEx,
                                c => { return c; },
                                c =>
                                {
                                    // Uses the Ex capability query and tests one bit. The result
                                    // is true when the MultiMode channel type bit is set in the
                                    // room response channel mask, even if other bits are also set,
                                    // and false for a mask of 0.
                                    return
                                        0 !=
                                        (c.dwBitwiseMaskOfSupportedChannelTypeForRoomResponse & (uint)CTCDCRAWDATA_ChannelType.CTCDCRAWDATA_ChannelType_MultiMode);
                                }
                            ))
                },
                {
                    "SuperXFiRRMetadataVersionParameterId",
                    new
                        CDCRepositoryKey<byte>(new
                            CDCGetKey<byte,
                                CTCDCCMDPARAM_QuerySuperXFiCapabilitiesEx
                            >(CTCDCCMD.CTCDCCMD_QuerySuperXFiCapabilitiesEx,
                                c => { return c; },
                                c => { return c.bVersionOfRoomResponseMetadata; }
                            ))
                },
                {
                    "SuperXFiEnabledMultiModeRRModeParameterId",
                    new
                        CDCRepositoryKey<string[]
                        >(new
                            CDCGetKey<string[],
                                CTCDCCMDPARAM_GetEnabledMultiModeRoomResponseMode
                            >(CTCDCCMD.CTCDCCMD_GetEnabledMultiModeRoomResponseMode,
                                c =>
                                {
                                    // Reserves MAX_SUPPORTED_MODES slots of 4 bytes each, the same
                                    // width the reader below splits on.
                                    c.arrayModes = new byte[CTCDCMACRO.MAX_SUPPORTED_MODES * 4];
                                    return c;
                                },
                                c =>
                                {
                                    // Splits the bytes into consecutive 4-byte groups by
                                    // integer-dividing each index by 4, then turns each byte into
                                    // one char with no text decoding. For bytes A, B, C, 0
                                    // followed by four zero bytes, the groups are ABC plus a zero
                                    // char, and four zero chars.
                                    IEnumerable<char[]> desc = c.arrayModes
                                        .Select((i, idx) => new
                                        {
                                            Item = i,
                                            Index = idx
                                        })
                                        .GroupBy(x => x.Index / ( 4 ))
                                        .Select(g => g.Select(x => (char)x.Item).ToArray());
                                    // Drops any group that is empty once its zero chars are
                                    // removed, so unused slots disappear. Kept names still carry
                                    // their trailing zero chars: the example above yields one
                                    // entry of length 4, ABC followed by a zero char.
                                    return
                                        desc.Select(e => new string(e)).Where(
                                                e => !string.IsNullOrEmpty( e.Replace("\0","") ) )
                                            .ToArray();
                                }
                            ),
                            new CDCSetKey<string[], CTCDCCMDPARAM_SetEnabledMultiModeRoomResponseMode
                            >(
                                CTCDCCMD.CTCDCCMD_SetEnabledMultiModeRoomResponseMode,
                                (c, v) =>
                                {
                                    // bCount records how many names were passed; their characters
                                    // travel separately in arrayModes.
                                    c.bCount = (byte)v.Length;
                                    // A fixed buffer of the same MAX_SUPPORTED_MODES * 4 bytes the
                                    // getter reads; bytes past the copied names stay zero.
                                    var ba = new byte[CTCDCMACRO.MAX_SUPPORTED_MODES * 4];
                                    // Flattens every name by truncating each char to its low byte
                                    // and concatenating them with no separator or padding. Names
                                    // fall on the getter's 4-byte boundaries only when each is
                                    // exactly 4 chars: for AB and CDEF the bytes are A, B, C, D,
                                    // E, F, which the getter would read back as ABCD and EF.
                                    var bArray = v.Select(s => s.ToCharArray())
                                        .Select(ca => ca.Select(e => (byte)e))
                                        .SelectMany(x => x)
                                        .ToArray();
                                    // CopyTo throws ArgumentException when the flattened names are
                                    // longer than the buffer, so at most MAX_SUPPORTED_MODES * 4
                                    // characters in total can be sent.
                                    bArray.CopyTo(ba, 0);
                                    c.arrayModes = ba;
                                    return c;
                                },
                                null,
                                null,
                                false
                            ))
                },
                {
                    "SuperXFiActiveMultiModeRoomResponseModeChannel",
                    new
                        CDCRepositoryKey<string
                        >(new
                            CDCGetKey<string,
                                CTCDCCMDPARAM_GetActiveMultiModeRoomResponseModeChannel>(
                                CTCDCCMD.CTCDCCMD_GetActiveMultiModeRoomResponseModeChannel,
                                c =>

                                {
                                    // The buffer is sized to MAX_CHARS_MULTIMODE_NAME_CHANNEL
                                    // bytes for the device to fill with the active mode-channel
                                    // name.
                                    c.modeChannel = new byte[CTCDCMACRO
                                        .MAX_CHARS_MULTIMODE_NAME_CHANNEL];
                                    return c;
                                },
                                c =>
                                {
                                    // Each byte becomes one char and nothing is trimmed, so any
                                    // zero padding in the buffer stays in the string. The
                                    // ActiveMultiModeRoomResponseModeChannel notification parser
                                    // builds its State the same way.
                                    var st = new string(c.modeChannel.Select(b => (char)b)
                                        .ToArray());
                                    return st;
                                }
                            ),
                            new CDCSetKey<string, CTCDCCMDPARAM_SetActiveMultiModeRoomResponseMode
                            >(CTCDCCMD.CTCDCCMD_SetActiveMultiModeRoomResponseMode,
                                (c, v) =>
                                {
                                    // The setter uses a different command from the getter,
                                    // SetActiveMultiModeRoomResponseMode, and sends only the mode
                                    // bytes. Each char is truncated to its low byte, and the array
                                    // is as long as the string.
                                    c.mode = v.ToCharArray().Select(ch => (byte)ch).ToArray();
                                    return c;
                                },
                                null,
                                null,
                                false
                            )
                        )
                },
                {
                    "SuperXFiSupportedMultiModeRRModeChannelParameterId",
                    new
                        CDCRepositoryKey<string[]
                        >(new
                            CDCGetKey<string[],
                                CTCDCCMDPARAM_GetSupportedMultiModeRoomResponseModeChannel
                            >(CTCDCCMD.CTCDCCMD_GetSupportedMultiModeRoomResponseModeChannel,
                                c =>
                                {
                                    // Capacity is MAX_SUPPORTED_MODES entries of
                                    // MAX_CHARS_MULTIMODE_NAME_CHANNEL bytes each, matching the
                                    // group width the reader uses.
                                    c.arrayModeChannels = new byte[CTCDCMACRO
                                        .MAX_SUPPORTED_MODES * CTCDCMACRO
                                        .MAX_CHARS_MULTIMODE_NAME_CHANNEL];
                                    return c;
                                },
                                c =>
                                {
                                    // Same grouping as the enabled-modes reader, but each group is
                                    // MAX_CHARS_MULTIMODE_NAME_CHANNEL bytes wide instead of 4. If
                                    // that width were 8, bytes 0 to 7 would form the first name
                                    // and bytes 8 to 15 the second.
                                    IEnumerable<char[]> desc = c.arrayModeChannels
                                        .Select((i, idx) => new
                                        {
                                            Item = i,
                                            Index = idx
                                        })
                                        .GroupBy(
                                            x => x.Index / ( CTCDCMACRO
                                                .MAX_CHARS_MULTIMODE_NAME_CHANNEL )).Select(
                                            g => g.Select(x => (char)x.Item).ToArray());
                                    // Empty slots are filtered out by the same all-zero test as
                                    // before, and the names that remain keep their zero padding.
                                    return
                                        desc.Select(e => new string(e.ToArray())).Where(
                                                e => !string.IsNullOrEmpty( e.Replace("\0","") ) )
                                            .ToArray();
                                }
                            )
                        )
                },
                {
                    "FirmwareVersionParameterId",
                    new
                        CDCRepositoryKey<string>(new
                            CDCGetKey<string,
                                CTCDCCMDPARAM_GetFirmwareVersionString
                            >(CTCDCCMD.CTCDCCMD_GetFirmwareVersionString,
                                c =>
                                {
                                    // The char buffer is sized to
                                    // MAX_CHARS_FIRMWARE_VERSION_STRING for the device to fill.
                                    c.szFirmwareVersionString = new char[CTCDCMACRO
                                        .MAX_CHARS_FIRMWARE_VERSION_STRING];
                                    return c;
                                },
                                c =>
                                {
                                    var s =
                                        new string(c.szFirmwareVersionString
                                            .ToArray());
                                    // The cut is at the first zero char, so anything after it is
                                    // dropped even if it is nonzero; a buffer holding 1.0.3
                                    // followed by zeros yields 1.0.3.
                                    s = s.Substring(0, s.IndexOf( '\0' ));// trim null chars at the end of string
                                    return s;
                                }
                            ))
                },
                {
                    "FirmwareUpdateParameterId",
                    new
                        CDCRepositoryKey<byte[]>(
                            setKey:
                            new CDCSetKey<byte[], CTCDCCMDPARAM_UploadRawData>(
                                CTCDCCMD.CTCDCCMD_UploadRawData,
                                (c, v) =>
                                {
                                    // Firmware images use the same allocate-copy-free upload as
                                    // the other raw data keys. The UploadRawData entry in
                                    // cdcCallbackKeys names this id.
                                    c.type = CTCDCRAWDATA_Type.CTCDCRAWDATA_Type_Firmware;
                                    var bufPtr = Marshal.AllocHGlobal(v.Length);
                                    Marshal.Copy(v, 0, bufPtr, v.Length);
                                    c.lpvBuf = bufPtr;
                                    c.dwSize = (uint)v.Length;
                                    return c;
                                },
                                c => { Marshal.FreeHGlobal(c.lpvBuf); },
                                null,
                                false
                            )
                        )
                },
                {
                    "FirmwareUpdateStartParameterId",
                    new
                        CDCRepositoryKey<byte>(setKey:
                            new CDCRawSetKey<byte, RawCmdUpgradeSet>(
                                CDCRawCommand.Upgrade,
                                new RawCmdUpgradeSet(0, 0)
                            )
                        )
                },
                {
                    "FirmwareFactoryResetParameterId",
                    new
                        CDCRepositoryKey<bool>(new
                            CDCGetKey<bool,
                                CTCDCCMDPARAM_FactoryReset
                            >(CTCDCCMD.CTCDCCMD_FactoryReset,
                                c =>
                                {
                                    // Reading this id builds a factory reset request of the
                                    // General type. The reader ignores the reply struct and
                                    // returns true, so the value carries no device state.
                                    c.type = CTCDCFACTORYRESET_Type
                                        .CTCDCFACTORYRESET_Type_General;
                                    return c;
                                },
                                c => { return true; }
                            ))
                },
                {
                    "LightingFeatureId",
                    new
                        CDCRepositoryKey<bool>(getKey:
                                new
                                    CDCGetKey<bool,
                                        CTCDCCMDPARAM_GetLetState
                                    >(CTCDCCMD.CTCDCCMD_GetLedState,
                                        c => { return c; },
                                        c => { return c.state == CTCDCLED_STATE.CTCDCLED_STATE_On; }
                                    ),
                            setKey:
                            new
                                CDCSetKey<bool,
                                    CTCDCCMDPARAM_SetLedState
                                >(CTCDCCMD.CTCDCCMD_SetLedState,
                                    (c, v) =>
                                    {
                                        // Maps true to On and false to Off, while the getter above
                                        // treats only On as true.
                                        c.state = v
                                            ? CTCDCLED_STATE.CTCDCLED_STATE_On
                                            : CTCDCLED_STATE.CTCDCLED_STATE_Off;
                                        return c;
                                    },
                                    null,
                                    null,
                                    false
                                )
                        )
                },
                {
                    "LightingSingleColorParameterId",
                    new
                        CDCRepositoryKey<Color>(new
                            CDCGetKey<Color,
                                CTCDCCMDPARAM_GetLedColourStatic
                            >(CTCDCCMD.CTCDCCMD_GetLedColourStatic,
                                c =>
                                {
                                    // The read request sets fPersistent to true, just as the write
                                    // below does.
                                    c.fPersistent = true;
                                    return c;
                                },
                                c =>
                                {
                                    // Channels are copied byte for byte between CTColour and
                                    // System.Windows.Media.Color with no scaling. A colour with
                                    // alpha 255, red 10, green 20 and blue 30 reads back as those
                                    // same four bytes.
                                    return new Color
                                    {
                                        A = c.colour.bAlpha,
                                        B = c.colour.bBlue,
                                        G = c.colour.bGreen,
                                        R = c.colour.bRed
                                    };
                                }
                            ),
                            new
                                CDCSetKey<Color,
                                    CTCDCCMDPARAM_SetLedColourStatic
                                >(CTCDCCMD.CTCDCCMD_SetLedColourStatic,
                                    (c, v) =>
                                    {
                                        // The exact inverse of the getter's channel mapping, so a
                                        // Color written here is described by the same four bytes
                                        // the getter reads.
                                        c.colour = new CTColour
                                        {
                                            bAlpha = v.A,
                                            bBlue = v.B,
                                            bGreen = v.G,
                                            bRed = v.R
                                        };
                                        // Kept true to match the read request's fPersistent.
                                        c.fPersistent = true;
                                        return c;
                                    },
                                    null,
                                    null,
                                    false
                                )
                        )
                },
                {
                    "BatteryLevelParameterId",
                    new
                        CDCRepositoryKey<uint>(new
                            CDCGetKey<uint,
                                CTCDCCMDPARAM_GetBatteryLevel
                            >(CTCDCCMD.CTCDCCMD_GetBatteryLevel,
                                c => { return c; },
                                c => { return c.dwBatteryLevel; }
                            ))
                },
                {
                    "BatteryStatusChargingParameterId",
                    new
                        CDCRepositoryKey<bool>(new
                            CDCGetKey<bool,
                                CTCDCCMDPARAM_GetBatteryStatus
                            >(CTCDCCMD.CTCDCCMD_GetBatteryStatus,
                                c => { return c; },
                                c =>
                                {
                                    // Charging is one bit of the status mask. The same mask
                                    // constant keys this id in the BatteryStatus callback map, so
                                    // a notification and a read refer to the same bit.
                                    return 0 !=
                                           ( c.dwBitwiseMaskOfBatteryStatus &
                                             CTCDCMACRO.BITWISE_BATTERY_CHARGING_STATUS_MASK );
                                }
                            ))
                },
                {
                    "BatteryStatusLowBatteryParameterId",
                    new
                        CDCRepositoryKey<bool>(new
                            CDCGetKey<bool,
                                CTCDCCMDPARAM_GetBatteryStatus
                            >(CTCDCCMD.CTCDCCMD_GetBatteryStatus,
                                c => { return c; },
                                c =>
                                {
                                    // Low battery is tested separately from charging, so both ids
                                    // can be true for the same status word.
                                    return 0 !=
                                           ( c.dwBitwiseMaskOfBatteryStatus &
                                             CTCDCMACRO.BITWISE_LOW_BATTERY_MASK );
                                }
                            ))
                },
                {
                    "ChannelMaskAttributeId",
                    new PropStoreDeviceRepositoryKey(PropStoreHelper.ChannelMaskPropKey)
                },
                {
                    "FullRangeSpeakerAttributeId",
                    new PropStoreDeviceRepositoryKey(PropStoreHelper.FullRangeSpeakersPropKey)
                },
                {
                    "DeviceFormatAttributeId",
                    new PropStoreDeviceRepositoryKey(PropStoreHelper.DeviceFormatPropKey)
                },
                {
                    "StereoDirectParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.StereoDirect
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                CDCRawCommand.FeatureControl,
                                new RawCmdFeatureControlSet(0,
                                    (byte)CDCRawCtrlMask.StereoDirect.GetBitPos(), 0)
                            )
                        )
                },
                {
                    "DeviceConnectionModeParameterId",
                    new
                        CDCRepositoryKey<uint>(new
                            CDCGetKey<uint,
                                CTCDCCMDPARAM_GetTransmitterReceiverConnectionStatus
                            >(CTCDCCMD.CTCDCCMD_GetTransmitterReceiverConnectionStatus,
                                c => { return c; },
                                c => { return (uint)c.dwStatus; }
                            ))
                },
                {
                    "MultiplexOutputParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResSpkrOutputTargetGet>(
                                    CDCRawCommand.SpeakerOutputTargetSelectionControl,
                                    1,
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdSpkrOutputTargetSet>(
                                CDCRawCommand.SpeakerOutputTargetSelectionControl,
                                new RawCmdSpkrOutputTargetSet(0, 0)
                            )
                        )
                },
                {
                    "SpeakerConfigFirmwareParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResSpkrConfigGet>(
                                    CDCRawCommand.SpeakerConfiguration,
                                    1,
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdSpkrConfigSet>(
                                CDCRawCommand.SpeakerConfiguration,
                                new RawCmdSpkrConfigSet(0, 0),false
                            )
                        )
                },
                {
                    "HeadphoneGainParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.HpGain
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                CDCRawCommand.FeatureControl,
                                new RawCmdFeatureControlSet(0,
                                    (byte)CDCRawCtrlMask.HpGain.GetBitPos(), 0),false
                            )
                        )
                },
                {
                    "DACFilterEnumerableFeatureId",
                    new CDCRepositoryKey<ushort[]>(getKey: new
                        CDCRawGetKey<ushort[], byte, RawResFilterSupport>(
                            CDCRawCommand.AudioFilter,
                            2,
                            uint.MaxValue))
                },
                {
                    "DACFilterEnumerableParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey: new
                            CDCRawGetKey<uint, byte, RawResFilterGet>(
                                CDCRawCommand.AudioFilter,
                                1,
                                uint.MaxValue
                            ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFilterSet>(
                                CDCRawCommand.AudioFilter,
                                new RawCmdFilterSet(0, 0),false
                            ))
                },
                {
                    "DeviceEQInfoSpeakerParameterId",
                    new
                        CDCRepositoryKey<DeviceProfileDataFormat>(getKey:
                                new CDCRawGetKey<DeviceProfileDataFormat,
                                    RawCmdMalcolmProfileGet, RawResMalcolmProfileGet>(
                                    CDCRawCommand.MalcolmProfileData,
                                    new RawCmdMalcolmProfileGet(
                                        1,
                                        MalcolmProfileType.Device,
                                        0,
                                        (byte)RawCmdMalcolmProfileGet.GetOptions.MalProfileInfo
                                    ),
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<DeviceProfileDataFormat, RawCmdMalcolmProfileSet>(
                                CDCRawCommand.MalcolmProfileData,
                                new RawCmdMalcolmProfileSet(0,
                                    MalcolmProfileType.Device, 0,
                                    0)
                            )
                        )
                },
                {
                    "DeviceEQInfoHeadphoneParameterId",
                    new
                        CDCRepositoryKey<DeviceProfileDataFormat>(
                            getKey:
                            new
                                CDCRawGetKey<DeviceProfileDataFormat,
                                    RawCmdMalcolmProfileGet, RawResMalcolmProfileGet>(
                                    CDCRawCommand.MalcolmProfileData,
                                    new RawCmdMalcolmProfileGet(
                                        1,
                                        MalcolmProfileType.Device,
                                        0,
                                        (byte)RawCmdMalcolmProfileGet.GetOptions.MalProfile
                                    ),
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<DeviceProfileDataFormat, RawCmdMalcolmProfileSet>(
                                CDCRawCommand.MalcolmProfileData,
                                new RawCmdMalcolmProfileSet(0,
                                    MalcolmProfileType.Device, 0,
                                    (byte)RawCmdMalcolmProfileGet.GetOptions.MalProfile)
                            )
                        )
                },
                {
                    "DeviceEQParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, RawCmdActiveMalcolmProfileGetSet,
                                    RawResActiveMalcolmProfileGet>(
                                    CDCRawCommand.ActiveMalcolmProfile,
                                    new RawCmdActiveMalcolmProfileGetSet(1,
                                        MalcolmProfileType.Device, 0),
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdActiveMalcolmProfileGetSet>(
                                CDCRawCommand.ActiveMalcolmProfile,
                                new RawCmdActiveMalcolmProfileGetSet(0,
                                    MalcolmProfileType.Device, 0)
                            )
                        )
                },
                {
                    "DeviceEQCountParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, RawCmdMalcolmProfileTypeGet,
                                    RawResMalcolmProfileTypeGet>(
                                    CDCRawCommand.MalcolmProfileInformation,
                                    new RawCmdMalcolmProfileTypeGet(1,
                                        MalcolmProfileType.Device, 0),
                                    uint.MaxValue
                                )
                        )
                },
                {
                    "FirmwareSerialParameterId",
                    new
                        CDCRepositoryKey<string>(new
                            CDCRawGetKey<string, byte, RawResSerialString>(
                                CDCRawCommand.DeviceInformationV2,
                                RawCmdDeviceInformation.SERIAL_NUMBER,
                                uint.MaxValue
                            ))
                },
                {
                    "HeadphoneGainSaveParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.HpGainSave
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                CDCRawCommand.FeatureControl,
                                new RawCmdFeatureControlSet(0,
                                    (byte)CDCRawCtrlMask.HpGainSave.GetBitPos(), 0), false)
                        )
                },
                {
                    "HeadphoneOutputAttributeId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.HpSwitch
                                ),
                            setKey:
                                new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                    CDCRawCommand.FeatureControl,
                                    new RawCmdFeatureControlSet(0,
                                        (byte)CDCRawCtrlMask.HpSwitch.GetBitPos(), 0))
                        )
                },
                {
                    "AudioPromptParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.AudioPromptSwitch
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                CDCRawCommand.FeatureControl,
                                new RawCmdFeatureControlSet(0,
                                    (byte)CDCRawCtrlMask.AudioPromptSwitch.GetBitPos(), 0), false)
                        )
                },
                {
                    "StereoMicParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.StereoMicSwitch
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                CDCRawCommand.FeatureControl,
                                new RawCmdFeatureControlSet(0,
                                    (byte)CDCRawCtrlMask.StereoMicSwitch.GetBitPos(), 0), false)
                        )
                },
                {
                    "SuperXFiActiveHpInfoParameterId",
                    new CDCRepositoryKey<KeyValuePair<string, string>>(new
                        CDCRawGetKey<KeyValuePair<string, string>, byte, RawResHPInfo>(
                            CDCRawCommand.SuperXFi,
                            RawCmdFeatureModeGet.ACTIVE_HP_INFO,
                            uint.MaxValue))
                },
                {
                    "UAC2AttributeId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint, byte, RawResFeatureControlGet>(
                                    CDCRawCommand.FeatureControl,
                                    1,
                                    (uint)CDCRawCtrlMask.UAC2
                                ),
                            setKey:
                            new CDCRawSetKey<uint, RawCmdFeatureControlSet>(
                                CDCRawCommand.FeatureControl,
                                new RawCmdFeatureControlSet(0,
                                    (byte)CDCRawCtrlMask.UAC2.GetBitPos(), 0)
                            )
                        )
                },
                {
                    "MusicCallDeviceModeParameterId",
                    new
                        CDCRepositoryKey<uint>(getKey:
                                new CDCRawGetKey<uint,
                                    RawCmdOperation, RawResDeviceModeGet>(
                                    CDCRawCommand.DeviceModeControl,
                                    new RawCmdOperation(StandardOperationId.Get),
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<uint,RawCmdDeviceModeSet>(
                                (CDCRawCommand)156,
                                new RawCmdDeviceModeSet(0,new DeviceModeSet())))
                },
                {
                    "MusicCallFeatureModeParameterId",
                    new
                        CDCRepositoryKey<string>(getKey:
                                new CDCRawGetKey<string,
                                    RawCmdFeatureModeGet, RawResFeatureModeGet>(
                                    CDCRawCommand.SuperXFi,
                                    new RawCmdFeatureModeGet(
                                        RawCmdFeatureModeGet.MUSIC_CALL_DEVICE_MODE,
                                        new[] { 'M', 'C', ' ' }),
                                    uint.MaxValue
                                ),
                            setKey:
                            new CDCRawSetKey<string, RawCmdFeatureModeSet>(
                                CDCRawCommand.SuperXFi,
                                new RawCmdFeatureModeSet(20, new char[7], 1))
                        )
                }
            };




        /// <summary>
        /// The audio control index used by the game level key's requests and by OnPassthroughData
        /// to recognise a game volume packet. Because it is static, a call to
        /// InitializeGameVoiceIndices on any instance changes matching for all instances. It stays
        /// 0 until that call.
        /// </summary>
        private static byte gameIndex;
        /// <summary>
        /// The voice counterpart. If it equals gameIndex, including when both are left at 0,
        /// AudioLevel packets always resolve to game volume, because that test runs first.
        /// </summary>
        private static byte voiceIndex;

        /// <summary>
        /// Must run before the game and voice level ids can be used: until then GetKey returns null
        /// for them and GetAllFeatureIds omits them. It stores the static indices first and then
        /// builds both keys from them, so the requests carry the new values. A second call replaces
        /// the two entries through the indexer instead of throwing on a duplicate.
        /// </summary>
        public void InitializeGameVoiceIndices(byte gameIdx, byte voiceIdx)
        {
            gameIndex = gameIdx;
            voiceIndex  = voiceIdx;
            // With gameIdx 2 and voiceIdx 5, both the get and set requests of this key name index
            // 2. A later AudioLevel packet for index 2 surfaces as GameVolume, which
            // cdcCallbackKeys maps back to this id.
            cdcRepositoryKeys["GameLevelParameterId"] = new CDCRepositoryKey<uint>(
                getKey:
                    new
                        CDCRawGetKey<uint,
                            RawCmdAudioLevelGet, RawResAudioLevelGet>(
                            CDCRawCommand.AudioLevel,
                            new RawCmdAudioLevelGet(1, gameIndex),
                            uint.MaxValue
                        ),
                setKey:
                new CDCRawSetKey<uint, RawCmdAudioLevelSet>(
                    CDCRawCommand.AudioLevel,
                    new RawCmdAudioLevelSet(0, gameIndex, 0), true)
            );
            // Built exactly like the game level key except for the index, so the two ids differ
            // only in which audio control they address.
            cdcRepositoryKeys["VoiceLevelParameterId"] = new CDCRepositoryKey<uint>(
                getKey:
                    new
                        CDCRawGetKey<uint,
                            RawCmdAudioLevelGet, RawResAudioLevelGet>(
                            CDCRawCommand.AudioLevel,
                            new RawCmdAudioLevelGet(1, voiceIndex),
                            uint.MaxValue
                        ),
                setKey:
                new CDCRawSetKey<uint, RawCmdAudioLevelSet>(
                    CDCRawCommand.AudioLevel,
                    new RawCmdAudioLevelSet(0, voiceIndex, 0), true)
            );
        }

        /// <summary>
        /// A two-level map from a notification message, and the Id its parser produces, to the
        /// feature id that notification changes. Inner keys mix several enums as plain uints, such
        /// as button ids, battery masks, CDCDataId values and effect parameter types, so under one
        /// message they must all be numerically distinct or construction throws. A feature may
        /// appear under several messages, as LightingFeatureId does under both button and LED
        /// notifications.
        /// </summary>
        private Dictionary<CTCDCNOTIFYPROCMSG, Dictionary<uint, string>> cdcCallbackKeys =
            new Dictionary<CTCDCNOTIFYPROCMSG, Dictionary<uint, string>>
            {
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState,
                    new Dictionary<uint, string>
                    {
                        { (uint)CTCDCBUTTON_ID.CTCDCBUTTON_ID_SuperXFi, "SuperXFiFeatureId" },
                        { (uint)CTCDCBUTTON_ID.CTCDCBUTTON_ID_Led, "LightingFeatureId" }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_BatteryLevel,
                    new Dictionary<uint, string>
                    {
                        { 0, "BatteryLevelParameterId" }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_BatteryStatus,
                    new Dictionary<uint, string>
                    {
                        {
                            CTCDCMACRO.BITWISE_BATTERY_CHARGING_STATUS_MASK,
                            "BatteryStatusChargingParameterId"
                        },
                        {
                            CTCDCMACRO.BITWISE_LOW_BATTERY_MASK,
                            "BatteryStatusLowBatteryParameterId"
                        }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_TransmitterReceiverConnectionStatus,
                    new Dictionary<uint, string>
                    {
                        { 0, "DeviceConnectionModeParameterId" }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_LedState,
                    new Dictionary<uint, string>
                    {
                        { 0, "LightingFeatureId" }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ActiveMultiModeRoomResponseModeChannel,
                    new Dictionary<uint, string>
                    {
                        { 0, "SuperXFiActiveMultiModeRoomResponseModeChannel" }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_UploadRawData,
                    new Dictionary<uint, string>
                    {
                        { 0, "FirmwareUpdateParameterId" }
                    }
                },
                {
                    CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    new Dictionary<uint, string>
                    {
                        { (uint)CDCDataId.MultiplexOutput, "MultiplexOutputParameterId" },
                        { (uint)CDCDataId.Stereo, "StereoDirectParameterId" },
                        { (uint)CDCDataId.DeviceEQ, "DeviceEQParameterId" },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQEnable ,
                            "GraphicEqFeatureId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQPreampGain,
                            "GraphicPreAmpEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand0Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand1Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand2Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand3Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand4Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand5Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand6Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand7Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand8Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        {
                            (uint)CTCDCMALCOLMEFFECT_ParamType.CTCDCMALCOLMEFFECT_ParamType_GraphicEQBand9Gain,
                            "GraphicEqBandLevelEffectParameterId"
                        },
                        { (uint)CDCDataId.GameVolume, "GameLevelParameterId" },
                        { (uint)CDCDataId.VoiceVolume, "VoiceLevelParameterId" },
                        { (uint)CDCDataId.DeviceModeControl, "MusicCallDeviceModeParameterId" },
                        { (uint)CDCDataId.FeatureModeSuperXFi, "MusicCallFeatureModeParameterId" }
                    }
                }
            };

        /// <summary>
        /// Marshals the native ButtonState payload and reports the button id as Id and its state as
        /// State. Because Id is set, GetCallbackFeatures resolves it to a single feature; for
        /// example, the SuperXFi button id maps to SuperXFiFeatureId.
        /// </summary>
        private static CallbackArgs OnButtonState(System.IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_ButtonState buttonState =
                (CTCDCNOTIFYPROCMSGPARAM_ButtonState)Marshal.PtrToStructure(
                    args,
                    typeof(CTCDCNOTIFYPROCMSGPARAM_ButtonState)
                );

            // Both enums are converted to uint so they can be compared with the uint keys in
            // cdcCallbackKeys. A button id not listed there makes GetCallbackFeatures return null.
            uint? id = (uint)buttonState.id;
            uint? state = (uint)buttonState.state;

            // This is the only parser in this table that returns the ButtonCallbackArgs subtype;
            // the rest return plain CallbackArgs.
            CallbackArgs callbackArgs = new ButtonCallbackArgs { Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState };
            callbackArgs.Id = id;
            callbackArgs.State = state;
            return callbackArgs;
        }

        /// <summary>
        /// Id is fixed at 0 to match the single 0 entry under BatteryLevel, and State carries
        /// dwBatteryLevel unchanged.
        /// </summary>
        private static CallbackArgs OnBatteryLevel(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_BatteryLevel batteryLevel =
                (CTCDCNOTIFYPROCMSGPARAM_BatteryLevel)Marshal.PtrToStructure(
                    args,
                    typeof(CTCDCNOTIFYPROCMSGPARAM_BatteryLevel)
                );

            uint? id = 0;
            uint? state = batteryLevel.dwBatteryLevel;

            return new CallbackArgs
            {
                Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_BatteryLevel,
                Id = id,
                State = state
            };
        }

        /// <summary>
        /// Id is null, so GetCallbackFeatures returns every battery status feature. State holds the
        /// whole bit mask and each consumer tests its own bit, so a mask with both the charging and
        /// low-battery bits set makes both features true.
        /// </summary>
        private static CallbackArgs OnBatteryStatus(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_BatteryStatus batteryStatus =
                (CTCDCNOTIFYPROCMSGPARAM_BatteryStatus)Marshal.PtrToStructure(
                    args,
                    typeof(CTCDCNOTIFYPROCMSGPARAM_BatteryStatus)
                );

            uint? id = null;
            uint? state = batteryStatus.dwBitwiseMaskOfBatteryStatus;

            return new CallbackArgs
            {
                Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_BatteryStatus,
                Id = id,
                State = state
            };
        }

        /// <summary>
        /// Id is null and this message has a single entry, so the lookup yields only
        /// DeviceConnectionModeParameterId. State keeps the status in its enum type, while that
        /// key's reader casts it to uint.
        /// </summary>
        private static CallbackArgs OnTransmitterReceiverConnectionStatus(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_TransmitterReceiverConnectionStatus connectionStatus =
                (CTCDCNOTIFYPROCMSGPARAM_TransmitterReceiverConnectionStatus)Marshal
                    .PtrToStructure(
                        args,
                        typeof(CTCDCNOTIFYPROCMSGPARAM_TransmitterReceiverConnectionStatus)
                    );

            uint? id = null;
            CTCDCTRANSMITTERRECEIVERCONNECTION_STATUS state = connectionStatus.dwStatus;

            return new CallbackArgs
            {
                Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_TransmitterReceiverConnectionStatus,
                Id = id,
                State = state
            };
        }

        /// <summary>
        /// With Id null, the lookup yields the single feature registered for this message. State is
        /// built one char per byte with no trimming, the same conversion the active mode-channel
        /// key's reader uses, so a notified value and a read value compare equal for the same
        /// bytes.
        /// </summary>
        private static CallbackArgs OnActiveMultiModeRoomResponseModeChannel(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_ActiveMultiModeRoomResponseModeChannel
                activeMultiModeRoomResponseModeChannel = (CTCDCNOTIFYPROCMSGPARAM_ActiveMultiModeRoomResponseModeChannel)
                    Marshal.PtrToStructure(
                        args,
                        typeof(CTCDCNOTIFYPROCMSGPARAM_ActiveMultiModeRoomResponseModeChannel)
                    );

            uint? id = null;
            string state = new String(activeMultiModeRoomResponseModeChannel.modeChannel
                .Select(b => (char)b).ToArray());

            return new CallbackArgs
            {
                Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ActiveMultiModeRoomResponseModeChannel,
                Id = id,
                State = state
            };
        }

        /// <summary>
        /// State is the LED state enum. With Id null, the lookup returns LightingFeatureId, the
        /// only entry under LedState.
        /// </summary>
        private static CallbackArgs OnLedState(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_LedState ledState =
                (CTCDCNOTIFYPROCMSGPARAM_LedState)Marshal.PtrToStructure(
                    args,
                    typeof(CTCDCNOTIFYPROCMSGPARAM_LedState)
                );

            uint? id = null;
            CTCDCLED_STATE state = ledState.state;

            return new CallbackArgs
            {
                Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_LedState,
                Id = id,
                State = state
            };
        }

        /// <summary>
        /// Id is the raw data type of the upload and State is its status. The UploadRawData map has
        /// a single key, 0, so GetCallbackFeatures names FirmwareUpdateParameterId only when the
        /// type's numeric value is 0 and returns null for any other type.
        /// </summary>
        private static CallbackArgs OnUploadRawData(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_UploadRawData uploadRawData =
                (CTCDCNOTIFYPROCMSGPARAM_UploadRawData)Marshal.PtrToStructure(
                    args,
                    typeof(CTCDCNOTIFYPROCMSGPARAM_UploadRawData)
                );

            uint? id = (uint?)uploadRawData.type;
            CTCDCRAWDATA_Status state = uploadRawData.status;

            return new CallbackArgs
            {
                Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_UploadRawData,
                Id = id,
                State = state
            };
        }

        /// <summary>
        /// Decodes a raw passthrough packet. The command id is the byte at offset 1 of lpvBuf, and
        /// the response struct that command selects is marshalled from offset 3. Each matched
        /// branch returns a CallbackArgs whose Id is a CDCDataId value. Commands with no branch,
        /// AudioLevel packets for an unknown index, and sub-operations that are not recognised all
        /// return null. Every branch relies on these fixed offsets, so a change to the header
        /// length would move all of them.
        /// </summary>
        private static CallbackArgs OnPassthroughData(IntPtr args)
        {
            CTCDCNOTIFYPROCMSGPARAM_PassthroughData pt =
                (CTCDCNOTIFYPROCMSGPARAM_PassthroughData)Marshal.PtrToStructure(
                    args,
                    typeof(CTCDCNOTIFYPROCMSGPARAM_PassthroughData)
                );

            // The header bytes are read one by one; only the command id and the byte at offset 3
            // decide the branches below.
            byte headerCtrlType = Marshal.ReadByte(pt.lpvBuf);
            // The byte is cast straight to CDCRawCommand, so a value with no branch below simply
            // ends in the final null.
            var id = (CDCRawCommand)Marshal.ReadByte(pt.lpvBuf + 1);
            byte unk1 = Marshal.ReadByte(pt.lpvBuf + 2);
            // unk2 sits at the same offset where the response structs start, so the SuperXFi and
            // DeviceModeControl branches test the first byte of the response before marshalling
            // it.
            byte unk2 = Marshal.ReadByte(pt.lpvBuf + 3);

            // A speaker output target packet is reported under MultiplexOutput with the struct's
            // decoded value as State.
            if (id == CDCRawCommand.SpeakerOutputTargetSelectionControl)
            {
                RawResSpkrOutputTargetGet outputTarget = (RawResSpkrOutputTargetGet)Marshal.PtrToStructure(
                    pt.lpvBuf + 3,
                    typeof(RawResSpkrOutputTargetGet)
                );

                return new CallbackArgs
                {
                    Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    Id = (uint)CDCDataId.MultiplexOutput,
                    State = outputTarget.GetValue()
                };
            }
            // Every FeatureControl packet is reported under the Stereo id, with State reduced to 1
            // or 0 by testing the StereoDirect bit; a value with only some other control bit set
            // gives State 0.
            if (id == CDCRawCommand.FeatureControl)
            {
                RawResFeatureControlGet ctrlVal =
                    (RawResFeatureControlGet)Marshal.PtrToStructure( pt.lpvBuf + 3,
                        typeof(RawResFeatureControlGet) );

                return new CallbackArgs
                {
                    Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    Id = (uint)CDCDataId.Stereo,
                    State = (ctrlVal.GetValue() & (uint)CDCRawCtrlMask.StereoDirect) != 0 ? 1 : 0
                };
            }
            // Active profile packets map to DeviceEQ, which cdcCallbackKeys routes to
            // DeviceEQParameterId.
            if (id == CDCRawCommand.ActiveMalcolmProfile)
            {
                RawResActiveMalcolmProfileGet ctrlVal =
                    (RawResActiveMalcolmProfileGet)Marshal.PtrToStructure( pt.lpvBuf + 3,
                        typeof(RawResActiveMalcolmProfileGet));

                return new CallbackArgs
                {
                    Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    Id = (uint)CDCDataId.DeviceEQ,
                    State = ctrlVal.GetValue()
                };
            }

            // Parameter-list packet: the count is the byte at offset 3, and entries are packed
            // back to back from offset 5 with the marshalled size of DeviceProfileDataParameter as
            // the stride. If that size were 12 and the count 2, entries would be read at offsets 5
            // and 17. A count of 0 gives an empty list, and State is the list itself.
            if (id == CDCRawCommand.GetMalcolmParameter)
            {
                byte paramCount = Marshal.ReadByte( pt.lpvBuf + 3 );
                // Byte 4 is skipped; the first entry begins at offset 5.
                int offset = 5;
                var paramList = new List<DeviceProfileDataParameter>();
                int size = Marshal.SizeOf(typeof(DeviceProfileDataParameter));
                for (int i = 0; i < paramCount; i++)
                {
                    var param =
                        ( DeviceProfileDataParameter )Marshal.PtrToStructure(
                            pt.lpvBuf + offset, typeof( DeviceProfileDataParameter ) );
                    paramList.Add( param );
                    // Marshal.SizeOf gives the unmanaged size, so the stride follows the struct's
                    // marshalled layout and not its managed one.
                    offset += size;
                }

                return new CallbackArgs
                {
                    Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    Id = ( uint )CDCDataId.DeviceEQParamCount,
                    State = paramList
                };
            }

            // The same AudioLevel response serves both the game and voice controls, so the control
            // index in the reply decides the Id. With gameIndex 2 and voiceIndex 5, index 5 gives
            // VoiceVolume and index 7 gives null.
            if (id == CDCRawCommand.AudioLevel)
            {
                RawResAudioLevelGet ctrlVal =
                    (RawResAudioLevelGet)Marshal.PtrToStructure( pt.lpvBuf + 3,
                        typeof(RawResAudioLevelGet) );
                // Game is tested first, so when the two indices are equal the packet always
                // reports GameVolume.
                if (ctrlVal.AudioControlIndex == gameIndex)
                {
                    return new CallbackArgs
                    {
                        Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                        Id = (uint)CDCDataId.GameVolume,
                        State = ctrlVal.GetValue()
                    };
                }
                if (ctrlVal.AudioControlIndex == voiceIndex)
                {
                    return new CallbackArgs
                    {
                        Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                        Id = (uint)CDCDataId.VoiceVolume,
                        State = ctrlVal.GetValue()
                    };
                }

                // An index that matches neither configured control produces no notification.
                return null;
            }

            // Hardware button packets are reported under HWBtn with the struct's decoded value.
            if (id == CDCRawCommand.HardwareButton)
            {
                RawResHardwareButtonGet ctrlVal =
                    (RawResHardwareButtonGet)Marshal.PtrToStructure( pt.lpvBuf + 3,
                        typeof(RawResHardwareButtonGet) );

                return new CallbackArgs
                {
                    Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    Id = (uint)CDCDataId.HWBtn,
                    State = ctrlVal.GetValue()
                };
            }

            // Among SuperXFi packets, only the music and call device mode sub-command is
            // recognised, identified by unk2; every other SuperXFi packet falls through to the
            // final null.
            if (id == CDCRawCommand.SuperXFi)
            {
                if (unk2 == RawCmdFeatureModeGet.MUSIC_CALL_DEVICE_MODE)
                {
                    // GetValue is called through IResponse<string>, so the string form of this
                    // response becomes the State.
                    var ctrlVal = (RawResFeatureModeGet)Marshal.PtrToStructure( pt.lpvBuf + 3,
                        typeof(RawResFeatureModeGet) );
                    return new CallbackArgs
                    {
                        Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                        Id = (uint)CDCDataId.FeatureModeSuperXFi,
                        State = ((IResponse<string>)ctrlVal).GetValue()
                    };
                }
            }
            else if (id == CDCRawCommand.DeviceModeControl)
            {
                // Only Get operation replies are decoded; any other operation id falls through to
                // null.
                if (unk2 == (byte)StandardOperationId.Get)
                {
                    var ctrlVal = ( RawResDeviceModeGet )Marshal.PtrToStructure( pt.lpvBuf + 3,
                        typeof( RawResDeviceModeGet ) ) ;

                    return new CallbackArgs
                    {
                        Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                        Id = ( uint ) CDCDataId.DeviceModeControl,
                        State = ((IResponse<uint>)ctrlVal).GetValue()
                    };
                }
            }

            // Reached for commands with no branch and for SuperXFi or DeviceModeControl packets
            // whose sub-byte did not match.
            return null;
        }

        /// <summary>
        /// A dispatch table from each notification message to the static parser that turns its
        /// native payload into CallbackArgs. It lists the same eight messages as cdcCallbackKeys,
        /// so every message it can parse has a feature map to look up.
        /// </summary>
        internal Dictionary<CTCDCNOTIFYPROCMSG, System.Func<System.IntPtr, CallbackArgs>>
            CallbackFields =
                new Dictionary<CTCDCNOTIFYPROCMSG, System.Func<System.IntPtr, CallbackArgs>>
                {
                    { CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState, OnButtonState },
                    { CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_BatteryLevel, OnBatteryLevel },
                    { CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_BatteryStatus, OnBatteryStatus },
                    {
                        CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_TransmitterReceiverConnectionStatus,
                        OnTransmitterReceiverConnectionStatus
                    },
                    {
                        CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ActiveMultiModeRoomResponseModeChannel,
                        OnActiveMultiModeRoomResponseModeChannel
                    },
                    { CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_LedState, OnLedState },
                    { CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_UploadRawData, OnUploadRawData },
                    { CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData, OnPassthroughData }
                };

        /// <summary>
        /// Nothing to set up here: field initializers fill both dictionaries, and the game and
        /// voice keys wait for InitializeGameVoiceIndices.
        /// </summary>
        internal CDCRepositoryKeyFactory()
        {
        }

        /// <summary>
        /// Returns the key registered for featureId, or null when the id is unknown. The endpoint
        /// and key type parameters are never read, so the same key comes back whatever values are
        /// passed.
        /// </summary>
        public IDeviceRepositoryKey GetKey(string featureId,
            DeviceEndpointType deviceEndpointType = DeviceEndpointType.CDC,
            DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            // Checking ContainsKey first avoids the KeyNotFoundException the indexer throws for an
            // unknown id. A null featureId still throws ArgumentNullException from ContainsKey.
            if (!cdcRepositoryKeys.ContainsKey(featureId))
            {
                return null;
            }

            return cdcRepositoryKeys[featureId];
        }

        /// <summary>
        /// Returns a new list copied from the current keys, so a later InitializeGameVoiceIndices
        /// call does not change a list already returned.
        /// </summary>
        public List<string> GetAllFeatureIds()
        {
            return cdcRepositoryKeys.Keys.ToList();
        }

        /// <summary>
        /// Maps a parsed notification back to feature ids. An unknown message returns null; a null
        /// id returns every feature listed under that message; a non-null id returns a one-element
        /// list when it is listed and null otherwise. For example, BatteryStatus with a null id
        /// gives both battery status ids, and PassthroughData with the DeviceEQ id gives
        /// DeviceEQParameterId.
        /// </summary>
        public List<string> GetCallbackFeatures(CTCDCNOTIFYPROCMSG callbackMsg, uint? id)
        {
            if (cdcCallbackKeys.ContainsKey(callbackMsg))
            {
                if (id != null)
                {
                    if (cdcCallbackKeys[callbackMsg].ContainsKey(id.Value))
                    {
                        return new List<string>
                        {
                            cdcCallbackKeys[callbackMsg][id.Value],
                        };
                    }
                }
                else
                {
                    // Values can repeat: PassthroughData with a null id would return
                    // GraphicEqBandLevelEffectParameterId ten times, once for each band entry.
                    // Each call builds a new list.
                    return cdcCallbackKeys[callbackMsg].Values.ToList();
                }
            }

            // Also reached when a non-null id is not listed under a known message, so callers get
            // null here rather than an empty list.
            return null;
        }
    }
}
