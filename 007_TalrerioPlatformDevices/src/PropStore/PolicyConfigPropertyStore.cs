/*
 * Reads and writes audio endpoint properties, device formats and the default endpoint through one
 * policy configuration COM object, which is created on first use and shared through the singleton.
 * Every property call goes through Get or Set. The caller's PolicyConfigPropertyKey becomes a
 * PROPERTYKEY; Get turns a negative HRESULT into PropertyNotFoundException, while Set and
 * SetDefaultEndpoint throw through Marshal.ThrowExceptionForHR. The vector setters copy their
 * elements into unmanaged memory, and the private SetVector makes the call and then frees that
 * memory. SetFormat and GetFormat move wave-format structures through unmanaged blocks, and
 * SetFormat returns its HRESULT instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Classes;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.CoreAudio.Structures;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.PropStore
{
    /// <summary>
    /// Format id and property id pair that callers use to name a property; Key copies both into the
    /// PROPERTYKEY that the COM calls take.
    /// </summary>
    public struct PolicyConfigPropertyKey
    {
        private Guid fmtid;
        private int pid;

        public PolicyConfigPropertyKey(Guid fmtid, int pid)
        {
            this.fmtid = fmtid;
            this.pid = pid;
        }

        public Guid GetFmtid() => fmtid;
        public int GetPid() => pid;
    }

    /// <summary>
    /// Every field starts at byte 0, so they overlay one another: writing AsFloat and reading AsInt
    /// gives the float's bit pattern. Only the field that matches the owning vt holds a meaningful
    /// value, and the struct is as wide as its widest field.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct PolicyConfigPropVariantData
    {
        [FieldOffset(0)] public short AsShort;
        [FieldOffset(0)] public int AsLong;
        [FieldOffset(0)] public float AsFloat;
        [FieldOffset(0)] public double AsDouble;
        [FieldOffset(0)] public bool AsBoolean;
        [FieldOffset(0)] public ushort AsUShort;
        [FieldOffset(0)] public uint AsULong;
        [FieldOffset(0)] public int AsInt;
        [FieldOffset(0)] public uint AsUInt32;
        [FieldOffset(0)] public IntPtr AsStringPtr;
    }

    /// <summary>
    /// A tagged value in which vt says which Data field holds it; GetPropertyValue and
    /// SetPropertyValue convert it to and from the COM PROPVARIANT through PolicyConfigPropUtils.
    /// </summary>
    public struct PolicyConfigPropVariant
    {
        public ushort vt;
        public PolicyConfigPropVariantData Data;
    }

    /// <summary>
    /// Thin wrapper over the system's audio policy configuration object (IPolicyConfig): endpoint
    /// and effects property values, device format, speaker configuration and default endpoint.
    /// The int type chooses the store: 0 the endpoint store, 1 the effects (FX) store.
    /// </summary>
    public class PolicyConfigPropertyStore
    {
        /// <summary>
        /// The VT_VECTOR flag combined with the element type; GetVector and GetVectorString compare
        /// vt against these exactly, so a single float or string value does not match.
        /// </summary>
        private const ushort VectorOfFloats = (ushort)(VarEnum.VT_VECTOR | VarEnum.VT_R4);
        private const ushort VectorOfStrings = (ushort)(VarEnum.VT_VECTOR | VarEnum.VT_LPWSTR);

        /// <summary>
        /// Instance() returns this one object, so callers that use it share a single policy
        /// configuration object.
        /// </summary>
        private static readonly PolicyConfigPropertyStore instance = new PolicyConfigPropertyStore();
        /// <summary>
        /// Null until the PolicyConfig property first runs.
        /// </summary>
        private IPolicyConfig policyConfig;

        public static PolicyConfigPropertyStore Instance() => instance;

        /// <summary>The COM object is created on first use.</summary>
        private IPolicyConfig PolicyConfig => policyConfig ?? (policyConfig = new PolicyConfigClient());

        /// <summary>Throws PropertyNotFoundException when the value cannot be read.</summary>
        private PROPVARIANT Get(string endpointId, int type, PROPERTYKEY key)
        {
            PROPVARIANT value;
            int hresult = PolicyConfig.GetPropertyValue(endpointId, type, ref key, out value);
            // Only a negative HRESULT counts as failure; a positive success code still returns
            // value as the call filled it.
            if (hresult < 0)
            {
                throw new PropertyNotFoundException(string.Format("Property key {0} of {1} not read, hresult is {2}", key, endpointId, hresult));
            }
            return value;
        }

        private void Set(string endpointId, int type, PROPERTYKEY key, PROPVARIANT value)
        {
            // ThrowExceptionForHR does nothing for success codes and throws the matching exception
            // for failure codes, so a failed write surfaces as that exception, not as the
            // PropertyNotFoundException that Get throws.
            Marshal.ThrowExceptionForHR(PolicyConfig.SetPropertyValue(endpointId, type, ref key, ref value));
        }

        private static PROPERTYKEY Key(PolicyConfigPropertyKey pk) => new PROPERTYKEY(pk.GetFmtid(), pk.GetPid());

        private static PROPVARIANT UInt(uint value)
        {
            // VT_UI4 with the value in AsUInt32; used for both speaker masks.
            var pv = new PROPVARIANT { vt = (ushort)VarEnum.VT_UI4 };
            pv.Data.AsUInt32 = value;
            return pv;
        }

        /// <summary>Sets a vector value whose elements are laid out in unmanaged memory for the call.</summary>
        private void SetVector(string endpointId, int type, PolicyConfigPropertyKey pk, ushort vt, int count, IntPtr elements)
        {
            // A vector PROPVARIANT keeps its element count and element pointer where a BLOB keeps
            // cbSize and pBlobData, so the BLOB field carries them; cbSize here is a count of
            // elements, not bytes.
            var pv = new PROPVARIANT { vt = vt };
            pv.Data.AsBlob = new BLOB { cbSize = (uint)count, pBlobData = elements };
            try
            {
                Set(endpointId, type, Key(pk), pv);
            }
            finally
            {
                // The block is freed whether or not Set throws, so ownership of elements passes to
                // this method and callers must not use or free it afterwards.
                Marshal.FreeHGlobal(elements);
            }
        }

        public void GetPropertyValue(string endpointId, int type, PolicyConfigPropertyKey pk, out PolicyConfigPropVariant pv)
        {
            var value = Get(endpointId, type, Key(pk));
            // A failed read throws before pv is assigned.
            pv = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref value);
        }

        public void SetPropertyValue(string endpointId, int type, PolicyConfigPropertyKey pk, PolicyConfigPropVariant pv) =>
            Set(endpointId, type, Key(pk), PolicyConfigPropUtils.ConvertPvCppToCSharp(ref pv));

        /// <summary>A value that is not a vector of floats gives null.</summary>
        public void GetVector(string endpointId, int type, PolicyConfigPropertyKey pk, out float[] vector)
        {
            var value = Get(endpointId, type, Key(pk));
            vector = null;
            // Any other vt, including a single value of the same element type, leaves vector null
            // instead of throwing.
            if (value.vt == VectorOfFloats)
            {
                // cbSize is the element count: a count of 5 makes a 5-float array, and
                // Marshal.Copy reads 20 bytes from pBlobData.
                vector = new float[value.Data.AsBlob.cbSize];
                Marshal.Copy(value.Data.AsBlob.pBlobData, vector, 0, vector.Length);
            }
        }

        public void SetVector(string endpointId, int type, PolicyConfigPropertyKey pk, float[] vector)
        {
            // At least one element is allocated so that an empty array still gets a non-zero
            // block, while the count passed on stays vector.Length, which is 0 in that case; three
            // floats take 12 bytes.
            IntPtr elements = Marshal.AllocHGlobal(sizeof(float) * Math.Max(vector.Length, 1));
            Marshal.Copy(vector, 0, elements, vector.Length);
            SetVector(endpointId, type, pk, VectorOfFloats, vector.Length, elements);
        }

        /// <summary>A value that is not a vector of strings gives null.</summary>
        public void GetVectorString(string endpointId, int type, PolicyConfigPropertyKey pk, out string[] vector)
        {
            var value = Get(endpointId, type, Key(pk));
            vector = null;
            if (value.vt == VectorOfStrings)
            {
                vector = new string[value.Data.AsBlob.cbSize];
                for (int i = 0; i < vector.Length; i++)
                {
                    // Each element is a pointer to a zero-terminated UTF-16 string, and element i
                    // sits at i * IntPtr.Size, for example byte 16 for i = 2 in a 64-bit process.
                    vector[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(value.Data.AsBlob.pBlobData, i * IntPtr.Size));
                }
            }
        }

        public void SetVectorString(string endpointId, int type, PolicyConfigPropertyKey pk, string[] vector)
        {
            // One pointer slot per string; SetVector frees this array, and the string copies
            // themselves are freed below.
            IntPtr elements = Marshal.AllocHGlobal(IntPtr.Size * Math.Max(vector.Length, 1));
            var strings = Array.ConvertAll(vector, Marshal.StringToHGlobalUni);
            try
            {
                for (int i = 0; i < strings.Length; i++)
                {
                    Marshal.WriteIntPtr(elements, i * IntPtr.Size, strings[i]);
                }
                SetVector(endpointId, type, pk, VectorOfStrings, vector.Length, elements);
            }
            finally
            {
                // Frees each string copy after the call returns or throws.
                Array.ForEach(strings, Marshal.FreeHGlobal);
            }
        }

        /// <summary>The speaker configuration is the endpoint's physical speaker mask.</summary>
        public void GetSpeakerConfig(string endpointId, out uint speakerConfig) =>
            speakerConfig = Get(endpointId, 0, PropStoreHelper.ChannelMaskPropKey).Data.AsUInt32;

        /// <summary>
        /// Writes a VT_UI4 into store 0; GetSpeakerConfig reads the same key back from AsUInt32.
        /// </summary>
        public void SetSpeakerConfig(string endpointId, uint speakerConfig) =>
            Set(endpointId, 0, PropStoreHelper.ChannelMaskPropKey, UInt(speakerConfig));

        /// <summary>
        /// Same store and value type as SetSpeakerConfig, under the full-range speakers key.
        /// </summary>
        public void SetFullRangeSpeakerMask(string endpointId, uint mask) =>
            Set(endpointId, 0, PropStoreHelper.FullRangeSpeakersPropKey, UInt(mask));

        /// <summary>
        /// role is cast straight to ERole with no range check; a failure HRESULT throws.
        /// </summary>
        public void SetDefaultEndpoint(string endpointId, uint role) =>
            Marshal.ThrowExceptionForHR(PolicyConfig.SetDefaultEndpoint(endpointId, (ERole)role));

        /// <summary>
        /// Sets the endpoint's device format (also given as its mix format); returns the HRESULT, 0
        /// when set.
        /// </summary>
        public int SetFormat(string endpointId, ushort channel, uint channelMask, ushort bitRate, ushort validBitRate, uint samplingRate, Guid subFormat)
        {
            // CreateWaveFormat builds the base structure, and the next two lines then overwrite
            // its mask and sub format with the caller's channelMask and subFormat.
            WAVEFORMATEXTENSIBLE format = SpeakerFormatConstants.CreateWaveFormat(new AudioFormat(channel, bitRate, validBitRate, samplingRate, subFormat));
            format.dwChannelMask = channelMask;
            format.SubFormat = subFormat;
            // Unmanaged copy sized to WAVEFORMATEXTENSIBLE because the COM call takes a pointer;
            // fDeleteOld is false below because the block is fresh.
            IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format));
            try
            {
                Marshal.StructureToPtr(format, pFormat, false);
                // The same block is passed twice, as device format and as mix format; the HRESULT
                // is returned without throwing, and the block is freed afterwards either way.
                return PolicyConfig.SetDeviceFormat(endpointId, pFormat, pFormat);
            }
            finally
            {
                Marshal.FreeHGlobal(pFormat);
            }
        }

        /// <summary>
        /// Reads the endpoint's current device format; a format without the extensible part gives
        /// its container size as the valid bits and no sub format.
        /// </summary>
        public void GetFormat(string endpointId, out ushort channel, out ushort validBitRate, out ushort bitRate, out uint samplingRate, out Guid subFormat)
        {
            IntPtr pFormat;
            // A failure HRESULT throws before pFormat is read.
            Marshal.ThrowExceptionForHR(PolicyConfig.GetDeviceFormat(endpointId, 0, out pFormat));
            try
            {
                // The leading WAVEFORMATEX part is read first to learn whether the extensible part
                // follows.
                var format = (WAVEFORMATEX)Marshal.PtrToStructure(pFormat, typeof(WAVEFORMATEX));
                channel = format.nChannels;
                bitRate = format.wBitsPerSample;
                samplingRate = format.nSamplesPerSec;
                validBitRate = bitRate;
                subFormat = Guid.Empty;
                // cbSize counts the bytes after the 18-byte WAVEFORMATEX, and 22 is the size of
                // the WAVEFORMATEXTENSIBLE extension (valid bits, channel mask, sub format); only
                // then is the whole structure read again from the same pointer.
                if (format.cbSize >= 22)
                {
                    var extensible = (WAVEFORMATEXTENSIBLE)Marshal.PtrToStructure(pFormat, typeof(WAVEFORMATEXTENSIBLE));
                    validBitRate = extensible.Samples.wValidBitsPerSample;
                    subFormat = extensible.SubFormat;
                }
            }
            finally
            {
                // Freed only after both structure copies are taken, so none of the out values
                // refers to the block.
                Marshal.FreeCoTaskMem(pFormat);
            }
        }
    }
}
