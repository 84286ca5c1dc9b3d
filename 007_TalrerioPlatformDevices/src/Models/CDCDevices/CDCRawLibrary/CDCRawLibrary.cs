/*
 * Defines the byte layouts for a raw CDC protocol: command and data-id enums, and structs packed
 * to one byte that are marshaled straight to and from packet bytes. Each request is wrapped in
 * RawCmd5A, whose Length is the marshaled size of its payload, and replies come back as RawRes5A
 * around a response struct. Set commands act as templates: GetInstance copies the fixed fields and
 * swaps in a new value. Responses expose their payload through IResponse, and a multi-packet
 * profile read is merged through RawResMalcolmProfileGet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary
{
    /// <summary>
    /// Raw passthrough packets: start byte 0x5A, command byte, payload length byte, then the payload
    /// (the structures below, packed to one byte).
    /// </summary>
    public enum CDCRawCommand : byte
    {
        Acknowledge = 0x02, DeviceInformationV2 = 0x05, Upgrade = 0x07, FeatureControl = 0x26, AudioFilter = 0x2C,
        SpeakerConfiguration = 0x2D, SpeakerOutputTargetSelectionControl = 0x2E, HardwareButton = 0x3A,
        HardwareButtonTriggered = 0x3B, AudioLevel = 0x3C, GetAudioControlInformation = 0x3D, GetAudioLevelRanges = 0x3E,
        MalcolmProfileInformation = 0x60, MalcolmProfileData = 0x61, ActiveMalcolmProfile = 0x62, GetMalcolmParameter = 0x63,
        SuperXFi = 0x9A, DeviceModeControl = 0x9B
    }

    /// <summary>
    /// Flag bits of the feature-control value; GetBitPos turns a flag into its bit position.
    /// </summary>
    [Flags]
    public enum CDCRawCtrlMask : uint
    {
        HpSwitch = 1 << 0, StereoDirect = 1 << 1, StereoMicSwitch = 1 << 2, HpGain = 1 << 3, HpGainSave = 1 << 4,
        AudioPromptSwitch = 1 << 5, UAC2 = 1 << 6
    }

    public static class CDCRawCtrlMaskExtensions
    {
        /// <summary>Position of the lowest set bit of the mask.</summary>
        public static int GetBitPos(this CDCRawCtrlMask mask)
        {
            int pos = 0;
            // Shifts right until the low bit is set. Example: UAC2 (64) shifts six times down to
            // 1, giving 6, while HpGain|HpGainSave (0x18) gives 3, the lower flag. A zero mask
            // fails the m > 1 test at once and gives 0, the same as HpSwitch.
            for (uint m = (uint)mask; m > 1 && (m & 1) == 0; m >>= 1) pos++;
            return pos;
        }
    }

    [Flags]
    public enum SpeakerOutputTargetMask : uint { Speaker = 1, Headphone = 2 }

    /// <summary>
    /// Starts at 1, and each following name counts up by one, so DeviceModeControl is 9.
    /// </summary>
    public enum CDCDataId : uint { Stereo = 1, MultiplexOutput, HWBtn, DeviceEQ, DeviceEQParamCount, GameVolume, VoiceVolume, FeatureModeSuperXFi, DeviceModeControl }
    public enum MalcolmProfileType : byte { Device = 0 }
    public enum MalcolmModuleId : ushort { PlaybackManager = 0x01, EQ_Module = 0x10, ENDE_EQ_GAIN_MIC_UNIMODE = 0x20 }
    public enum StandardOperationId : byte { Set = 0, Get = 1, Support = 2 }
    public enum RawAudioControlIdentifier : byte { ServMasterDevice = 0x01, ServVolumeComponent = 0x02 }
    /// <summary>
    /// These are plain int positions 0 and 1, separate from the byte identifiers 0x01 and 0x02
    /// above.
    /// </summary>
    public enum RawAudioControlIndex { ServMasterDeviceIndex = 0, ServVolumeComponentIndex = 1 }

    /// <summary>
    /// IResponse gives a decoded value from a response struct; IPacket lets a reply split over
    /// several packets be checked for validity and completion.
    /// </summary>
    public interface IResponse<T> { T GetValue(); }
    public interface IPacket<T> { bool IsValid(); bool IsCompleted(); }
    /// <summary>
    /// Set commands are kept as templates: GetInstance returns a new boxed struct with the
    /// template's fixed fields and the given value, plus the index in the two-argument form.
    /// </summary>
    public interface ISetCommand<T> { object GetInstance(T value); }
    public interface ISetCommand<T, I> { object GetInstance(T value, I index); }

    /// <summary>
    /// Header and payload are laid out with no padding. Example: around RawCmdAudioLevelSet (1 + 1
    /// + 2 bytes), Length is 4 and the whole packet is 7 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmd5A<T>
    {
        public byte StartId;
        public CDCRawCommand CommandId;
        public byte Length;
        public T Data;

        public RawCmd5A(CDCRawCommand commandId, T data)
        {
            StartId = 0x5A;
            CommandId = commandId;
            // Marshal.SizeOf gives the packed payload size, and the cast keeps only its low byte.
            Length = (byte)Marshal.SizeOf(typeof(T));
            Data = data;
        }
    }

    /// <summary>
    /// Same three-byte header as RawCmd5A, used for reading a reply; nothing here sets or checks
    /// its fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawRes5A<T>
    {
        public byte StartId;
        public CDCRawCommand CommandId;
        public byte Length;
        public T Data;
    }

    /// <summary>Acknowledge payload: one status byte (0 success, 0x81 unsupported, 0x82 invalid parameter).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResSet : IResponse<byte> { public byte Status; public byte GetValue() => Status; }

    /// <summary>
    /// 13 bytes when packed: one index byte and three 32-bit values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AudioLevelRange { public byte AudioControlIndex; public uint MaxValue; public uint MinValue; public uint StepValue; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceMode { public byte ModeId; public byte Attributes; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceModeSet { public byte ModeId; }

    /// <summary>
    /// Packed to 8 bytes: a 2-byte module id, a 2-byte command id and a 4-byte float. ToBytes and
    /// FromBytes step by this size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceProfileDataParameter
    {
        public MalcolmModuleId ModuleId;
        public ushort CommandId;
        public float Value;

        public DeviceProfileDataParameter(MalcolmModuleId moduleId, ushort commandId, float value)
        {
            ModuleId = moduleId; CommandId = commandId; Value = value;
        }
    }

    /// <summary>A device profile: Number parameters (EQ: pre-amp, then the bands from index 2).</summary>
    public class DeviceProfileDataFormat
    {
        public DeviceProfileDataParameter[] Parameters { get; set; }
        public byte Number { get; set; }

        public DeviceProfileDataFormat(DeviceProfileDataParameter[] parameters, byte number)
        {
            Parameters = parameters; Number = number;
        }

        /// <summary>
        /// Writes the first Number entries back to back through one reused unmanaged buffer.
        /// Example: Number 3 gives 24 bytes, and entry i lands at offset 8 * i.
        /// </summary>
        public byte[] ToBytes()
        {
            int size = Marshal.SizeOf(typeof(DeviceProfileDataParameter));
            var bytes = new byte[size * Number];
            IntPtr p = Marshal.AllocHGlobal(size);
            for (int i = 0; i < Number; i++)
            {
                Marshal.StructureToPtr(Parameters[i], p, false);
                Marshal.Copy(p, bytes, i * size, size);
            }
            Marshal.FreeHGlobal(p);
            return bytes;
        }

        public static DeviceProfileDataFormat FromBytes(byte[] bytes)
        {
            int size = Marshal.SizeOf(typeof(DeviceProfileDataParameter));
            var parameters = new List<DeviceProfileDataParameter>();
            GCHandle pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            // Reads whole 8-byte entries only; trailing bytes that do not fill an entry are
            // ignored, so 20 bytes give 2 parameters. The array is pinned so its address stays
            // fixed while reading.
            for (int off = 0; off + size <= bytes.Length; off += size)
                parameters.Add((DeviceProfileDataParameter)Marshal.PtrToStructure(pin.AddrOfPinnedObject() + off, typeof(DeviceProfileDataParameter)));
            pin.Free();
            // Number is the count cast to a byte, so it is exact only up to 255 entries.
            return new DeviceProfileDataFormat(parameters.ToArray(), (byte)parameters.Count);
        }
    }

    // ---- commands ----

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdOperation { public StandardOperationId Operation; public RawCmdOperation(StandardOperationId op) { Operation = op; } }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdDeviceInformation { public const byte SERIAL_NUMBER = 0x03; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdUpgradeSet : ISetCommand<byte>
    {
        public byte Operation; public byte Value;
        public RawCmdUpgradeSet(byte op, byte value) { Operation = op; Value = value; }
        public object GetInstance(byte value) => new RawCmdUpgradeSet(Operation, value);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdFeatureControlSet : ISetCommand<uint>
    {
        public byte Operation; public byte BitPos; public byte Value;
        public RawCmdFeatureControlSet(byte op, byte bitPos, byte value) { Operation = op; BitPos = bitPos; Value = value; }
        /// <summary>
        /// Any nonzero value is sent as 1 and zero as 0, keeping the template's Operation and
        /// BitPos.
        /// </summary>
        public object GetInstance(uint value) => new RawCmdFeatureControlSet(Operation, BitPos, (byte)(value != 0 ? 1 : 0));
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdSpkrOutputTargetSet : ISetCommand<uint>
    {
        /// <summary>
        /// Packed to 5 bytes, with the uint directly after the operation byte and no gap.
        /// </summary>
        public byte Operation; public uint Target;
        public RawCmdSpkrOutputTargetSet(byte op, uint target) { Operation = op; Target = target; }
        public object GetInstance(uint value) => new RawCmdSpkrOutputTargetSet(Operation, value);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdSpkrConfigSet : ISetCommand<uint>
    {
        public byte Operation; public uint Config;
        public RawCmdSpkrConfigSet(byte op, uint config) { Operation = op; Config = config; }
        public object GetInstance(uint value) => new RawCmdSpkrConfigSet(Operation, value);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdFilterSet : ISetCommand<uint>
    {
        public byte Operation; public byte Filter;
        public RawCmdFilterSet(byte op, byte filter) { Operation = op; Filter = filter; }
        /// <summary>
        /// The value is cut to its low byte, so 300 becomes 44.
        /// </summary>
        public object GetInstance(uint value) => new RawCmdFilterSet(Operation, (byte)value);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdMalcolmProfileTypeGet
    {
        public byte Operation; public MalcolmProfileType Type; public byte Index;
        public RawCmdMalcolmProfileTypeGet(byte op, MalcolmProfileType type, byte index) { Operation = op; Type = type; Index = index; }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdMalcolmProfileGet : ISetCommand<byte>
    {
        public enum GetOptions : byte { MalProfile = 0, MalProfileInfo = 1 }
        public byte Operation; public MalcolmProfileType Type; public byte Index; public byte Options;
        public RawCmdMalcolmProfileGet(byte op, MalcolmProfileType type, byte index, byte options) { Operation = op; Type = type; Index = index; Options = options; }
        /// <summary>
        /// Only the profile index changes between instances; Operation, Type and Options come from
        /// the template.
        /// </summary>
        public object GetInstance(byte index) => new RawCmdMalcolmProfileGet(Operation, Type, index, Options);
    }

    /// <summary>Header of a profile write; the profile bytes follow it (up to 240 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdMalcolmProfileSet : ISetCommand<DeviceProfileDataFormat>, ISetCommand<DeviceProfileDataFormat, byte>
    {
        /// <summary>
        /// The header is 6 bytes (four single bytes and a 2-byte Size), followed by a fixed
        /// 240-byte data array: 246 bytes in all, which still fits RawCmd5A's Length byte.
        /// </summary>
        public byte Operation; public MalcolmProfileType Type; public byte Index; public byte Options; public ushort Size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 240)] public byte[] DataBytes;
        public RawCmdMalcolmProfileSet(byte op, MalcolmProfileType type, byte index, byte options)
        {
            // DataBytes is created at the full 240 bytes that SizeConst declares, and unused bytes
            // stay zero.
            Operation = op; Type = type; Index = index; Options = options; Size = 0; DataBytes = new byte[240];
        }
        /// <summary>
        /// The one-argument form reuses the template's own index.
        /// </summary>
        public object GetInstance(DeviceProfileDataFormat value) => GetInstance(value, Index);
        public object GetInstance(DeviceProfileDataFormat value, byte index)
        {
            var cmd = new RawCmdMalcolmProfileSet(Operation, Type, index, Options);
            byte[] bytes = value.ToBytes();
            // Size records how many bytes are used, at most 240. Thirty 8-byte parameters fill it
            // exactly, and parameters past the 30th are dropped.
            cmd.Size = (ushort)Math.Min(bytes.Length, 240);
            Array.Copy(bytes, cmd.DataBytes, cmd.Size);
            return cmd;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdActiveMalcolmProfileGetSet : ISetCommand<uint>
    {
        public byte Operation; public MalcolmProfileType Type; public byte Index;
        public RawCmdActiveMalcolmProfileGetSet(byte op, MalcolmProfileType type, byte index) { Operation = op; Type = type; Index = index; }
        /// <summary>
        /// The value is cut to a byte and becomes the profile index; Type comes from the template.
        /// </summary>
        public object GetInstance(uint value) => new RawCmdActiveMalcolmProfileGetSet(Operation, Type, (byte)value);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdFeatureModeGet
    {
        public const byte ACTIVE_HP_INFO = 0x0B;
        public const byte MUSIC_CALL_DEVICE_MODE = 0x14;
        public byte FeatureId;
        /// <summary>
        /// Tag is filled from the given chars, each cut to its low byte.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] Tag;
        public RawCmdFeatureModeGet(byte featureId, char[] tag) { FeatureId = featureId; Tag = tag.Select(c => (byte)c).ToArray(); }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdFeatureModeSet : ISetCommand<string>
    {
        public byte FeatureId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)] public byte[] Mode;
        public byte Save;
        /// <summary>
        /// Mode is always 7 bytes: a shorter mode is zero-padded, a longer one is cut to its first
        /// 7 chars, and each char is cut to its low byte.
        /// </summary>
        public RawCmdFeatureModeSet(byte featureId, char[] mode, byte save) { FeatureId = featureId; Mode = new byte[7]; Save = save; Array.Copy(mode.Select(c => (byte)c).ToArray(), Mode, Math.Min(mode.Length, 7)); }
        /// <summary>
        /// A null value becomes an empty mode, sent as seven zero bytes.
        /// </summary>
        public object GetInstance(string value) => new RawCmdFeatureModeSet(FeatureId, (value ?? "").ToCharArray(), Save);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdDeviceModeSet : ISetCommand<uint>
    {
        public byte Operation; public DeviceModeSet Mode;
        public RawCmdDeviceModeSet(byte op, DeviceModeSet mode) { Operation = op; Mode = mode; }
        /// <summary>
        /// Only ModeId is sent inside the mode, and the value is cut to a byte.
        /// </summary>
        public object GetInstance(uint value) => new RawCmdDeviceModeSet(Operation, new DeviceModeSet { ModeId = (byte)value });
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdAudioLevelGet
    {
        public byte Operation; public byte AudioControlIndex;
        public RawCmdAudioLevelGet(byte op, byte index) { Operation = op; AudioControlIndex = index; }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdAudioLevelSet : ISetCommand<uint>
    {
        public byte Operation; public byte AudioControlIndex; public ushort Level;
        public RawCmdAudioLevelSet(byte op, byte index, ushort level) { Operation = op; AudioControlIndex = index; Level = level; }
        /// <summary>
        /// The level is cut to 16 bits, so 70000 becomes 4464.
        /// </summary>
        public object GetInstance(uint value) => new RawCmdAudioLevelSet(Operation, AudioControlIndex, (ushort)value);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawCmdAudioLevelRangesGet
    {
        public byte Count;
        /// <summary>
        /// Always 8 bytes on the wire, zero-padded; only the first eight given indices are copied.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] Indices;
        public RawCmdAudioLevelRangesGet(byte[] indices) { Count = (byte)indices.Length; Indices = new byte[8]; Array.Copy(indices, Indices, Math.Min(8, indices.Length)); }
    }

    // ---- responses ----

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResFeatureControlGet : IResponse<uint> { public byte Operation; public uint Value; public uint GetValue() => Value; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResFeatureControlSupport : IResponse<uint> { public byte Operation; public uint Mask; public uint GetValue() => Mask; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResSpkrOutputTargetGet : IResponse<uint> { public byte Operation; public uint Target; public uint GetValue() => Target; }

    /// <summary>
    /// The Count-based responses share one rule: GetValue returns the first Count entries of a
    /// fixed array. A Count larger than the array returns the whole array, since Take does not
    /// throw. Example: Count 20 here yields all 16 targets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResSpkrOutputTargetSupport : IResponse<uint[]>
    {
        public byte Operation; public byte Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public uint[] Targets;
        public uint[] GetValue() => Targets.Take(Count).ToArray();
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResSpkrConfigGet : IResponse<uint> { public byte Operation; public uint Config; public uint GetValue() => Config; }

    /// <summary>
    /// Filter is one byte on the wire, and GetValue widens it to uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResFilterGet : IResponse<uint> { public byte Operation; public byte Filter; public uint GetValue() => Filter; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResFilterSupport : IResponse<ushort[]>
    {
        public byte Operation; public byte Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public ushort[] Filters;
        public ushort[] GetValue() => Filters.Take(Count).ToArray();
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResHardwareButtonSupport : IResponse<ushort[]>
    {
        public byte Operation; public byte Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public ushort[] Buttons;
        public ushort[] GetValue() => Buttons.Take(Count).ToArray();
    }

    /// <summary>
    /// There is no operation byte here: a 2-byte button id comes first, then a state byte, and only
    /// the state is returned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResHardwareButtonGet : IResponse<uint> { public ushort ButtonId; public byte State; public uint GetValue() => State; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResAudioControlInformationGet : IResponse<ushort[]>
    {
        public byte Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public ushort[] Controls;
        public ushort[] GetValue() => Controls.Take(Count).ToArray();
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResAudioLevelGet : IResponse<uint> { public byte AudioControlIndex; public ushort Level; public uint GetValue() => Level; }

    /// <summary>
    /// Carries no StructLayout attribute and no fixed array size; GetValue returns AudioLevelRanges
    /// as stored, which is null if it was never set.
    /// </summary>
    public struct RawResAudioLevelRangesGet : IResponse<AudioLevelRange[]>
    {
        public byte Count; public byte AdditionalPacket; public AudioLevelRange[] AudioLevelRanges;
        public AudioLevelRange[] GetValue() => AudioLevelRanges;
    }

    /// <summary>
    /// All 16 capability bytes are returned as they are, with no count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResSXFiCapabilitiesGet : IResponse<byte[]>
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] Capabilities;
        public byte[] GetValue() => Capabilities;
    }

    /// <summary>
    /// GetValue gives the profile count, widened to uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResMalcolmProfileTypeGet : IResponse<uint> { public byte Operation; public MalcolmProfileType Type; public byte Count; public uint GetValue() => Count; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResActiveMalcolmProfileGet : IResponse<uint> { public byte Operation; public MalcolmProfileType Type; public byte Index; public uint GetValue() => Index; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResDeviceModeGet : IResponse<uint> { public byte Operation; public byte ModeId; public uint GetValue() => ModeId; }

    /// <summary>
    /// Each mode entry is 2 bytes, so the 16-entry array takes 32 bytes after the two header bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResDeviceModeSupport : IResponse<DeviceMode[]>
    {
        public byte Operation; public byte Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public DeviceMode[] Modes;
        public DeviceMode[] GetValue() => Modes.Take(Count).ToArray();
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResSerialString : IResponse<string>
    {
        public byte InfoId; public byte Length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] Text;
        /// <summary>
        /// Length is capped at the 64-byte buffer, so a Length of 80 decodes 64 characters; bytes
        /// above 127 do not survive ASCII decoding.
        /// </summary>
        public string GetValue() => Encoding.ASCII.GetString(Text, 0, Math.Min(Length, Text.Length));
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResFeatureModeGet : IResponse<string>, IResponse<uint>
    {
        public byte FeatureId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)] public byte[] Mode;
        /// <summary>
        /// The string form drops trailing NULs and spaces, while the uint form is just the first
        /// mode byte, taken raw.
        /// </summary>
        string IResponse<string>.GetValue() => Encoding.ASCII.GetString(Mode).TrimEnd('\0', ' ');
        uint IResponse<uint>.GetValue() => Mode[0];
    }

    /// <summary>Active headphone: two zero-padded 32-byte strings (id and name).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawResHPInfo : IResponse<KeyValuePair<string, string>>
    {
        /// <summary>
        /// One feature byte comes before the two strings, making 65 bytes in all; only trailing
        /// NULs are trimmed, not spaces.
        /// </summary>
        public byte FeatureId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] Id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] Name;
        public KeyValuePair<string, string> GetValue() =>
            new KeyValuePair<string, string>(Encoding.ASCII.GetString(Id).TrimEnd('\0'), Encoding.ASCII.GetString(Name).TrimEnd('\0'));
    }

    /// <summary>
    /// A profile read, gathered from one or more profile packets; BlockIndex 0xFF marks the last one.
    /// </summary>
    public struct RawResMalcolmProfileGet : IPacket<RawResMalcolmProfileGet>, IResponse<DeviceProfileDataFormat>, IResponse<uint>
    {
        /// <summary>
        /// A fixed 7-byte header in this order; Size is the value that IsCompleted compares the
        /// gathered byte count against.
        /// </summary>
        public byte Operation; public byte Type; public byte Index; public byte GenreMask; public ushort Size; public byte BlockIndex;
        /// <summary>
        /// A plain variable-length array, which MarshalToPtr and MarshalFromPtr place straight
        /// after the 7-byte header.
        /// </summary>
        public byte[] DataBytes;

        public bool IsValid() => DataBytes != null;
        /// <summary>
        /// Done when the 0xFF marker arrives or enough bytes are gathered: with Size 300, packets
        /// of 240 and then 60 bytes reach 300 and complete it.
        /// </summary>
        public bool IsCompleted() => BlockIndex == 0xFF || (DataBytes != null && DataBytes.Length >= Size);
        /// <summary>
        /// A missing data array decodes as an empty profile with no parameters.
        /// </summary>
        DeviceProfileDataFormat IResponse<DeviceProfileDataFormat>.GetValue() => DeviceProfileDataFormat.FromBytes(DataBytes ?? new byte[0]);
        uint IResponse<uint>.GetValue() => Size;

        public static RawResMalcolmProfileGet Merge(RawResMalcolmProfileGet first, RawResMalcolmProfileGet next)
        {
            // The result keeps the newer packet's header, including its BlockIndex, with first's
            // data in front; a null array on either side counts as empty.
            next.DataBytes = (first.DataBytes ?? new byte[0]).Concat(next.DataBytes ?? new byte[0]).ToArray();
            return next;
        }

        public static int MarshalSize(RawResMalcolmProfileGet packet) => 7 + (packet.DataBytes?.Length ?? 0);

        public static IntPtr MarshalToPtr(RawResMalcolmProfileGet packet)
        {
            IntPtr p = Marshal.AllocHGlobal(MarshalSize(packet));
            // Size is written low byte first, so 300 becomes 0x2C then 0x01.
            byte[] head = { packet.Operation, packet.Type, packet.Index, packet.GenreMask, (byte)packet.Size, (byte)(packet.Size >> 8), packet.BlockIndex };
            Marshal.Copy(head, 0, p, 7);
            if (packet.DataBytes != null) Marshal.Copy(packet.DataBytes, 0, p + 7, packet.DataBytes.Length);
            return p;
        }

        /// <summary>Reads a packet written by MarshalToPtr and frees the memory.</summary>
        public static object MarshalFromPtr(IntPtr p, int size)
        {
            // The caller passes the byte count: a size under 7 makes the header reads throw, and
            // exactly 7 gives an empty data array.
            var bytes = new byte[size];
            Marshal.Copy(p, bytes, 0, size);
            // After this call the pointer must not be used or freed again.
            Marshal.FreeHGlobal(p);
            // Size is read back with BitConverter, which on a little-endian machine matches the
            // low-byte-first order of MarshalToPtr.
            return new RawResMalcolmProfileGet
            {
                Operation = bytes[0], Type = bytes[1], Index = bytes[2], GenreMask = bytes[3],
                Size = BitConverter.ToUInt16(bytes, 4), BlockIndex = bytes[6], DataBytes = bytes.Skip(7).ToArray()
            };
        }
    }
}
