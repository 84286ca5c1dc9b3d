// Stand-in for the system audio policy configuration store (endpoint and effects property stores,
// device format, speaker configuration, default endpoint): it keeps what is set on it per endpoint
// and returns it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.PropStore
{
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

    public struct PolicyConfigPropVariant
    {
        public ushort vt;
        public PolicyConfigPropVariantData Data;
    }

    public class PolicyConfigPropertyStore
    {
        private static readonly PolicyConfigPropertyStore instance = new PolicyConfigPropertyStore();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static PolicyConfigPropertyStore Instance() => instance;

        private static string Key(string endpointId, object type, object name) => endpointId + "|" + type + "|" + name;
        private static string Key(string endpointId, int type, PolicyConfigPropertyKey pk) => Key(endpointId, type, pk.GetFmtid() + "," + pk.GetPid());

        private T Get<T>(string key)
        {
            lock (values)
            {
                object v;
                if (!values.TryGetValue(key, out v))
                {
                    throw new PropertyNotFoundException("Property not found: " + key);
                }
                return (T)v;
            }
        }

        private void Set(string key, object value)
        {
            lock (values) { values[key] = value; }
        }

        public void GetPropertyValue(string endpointId, int type, PolicyConfigPropertyKey pk, out PolicyConfigPropVariant pv) => pv = Get<PolicyConfigPropVariant>(Key(endpointId, type, pk));
        public void SetPropertyValue(string endpointId, int type, PolicyConfigPropertyKey pk, PolicyConfigPropVariant pv) => Set(Key(endpointId, type, pk), pv);
        public void GetVector(string endpointId, int type, PolicyConfigPropertyKey pk, out float[] vector) => vector = Get<float[]>(Key(endpointId, type, pk));
        public void SetVector(string endpointId, int type, PolicyConfigPropertyKey pk, float[] vector) => Set(Key(endpointId, type, pk), (float[])vector.Clone());
        public void GetVectorString(string endpointId, int type, PolicyConfigPropertyKey pk, out string[] vector) => vector = Get<string[]>(Key(endpointId, type, pk));
        public void SetVectorString(string endpointId, int type, PolicyConfigPropertyKey pk, string[] vector) => Set(Key(endpointId, type, pk), (string[])vector.Clone());
        public void GetSpeakerConfig(string endpointId, out uint speakerConfig) => speakerConfig = Get<uint>(Key(endpointId, "", "SpeakerConfig"));
        public void SetSpeakerConfig(string endpointId, uint speakerConfig) => Set(Key(endpointId, "", "SpeakerConfig"), speakerConfig);
        public void SetFullRangeSpeakerMask(string endpointId, uint mask) => Set(Key(endpointId, "", "FullRangeSpeakerMask"), mask);
        public void SetDefaultEndpoint(string endpointId, uint role) => Set(Key("", role, "DefaultEndpoint"), endpointId);

        /// <summary>Returns 0 once the format is stored.</summary>
        public int SetFormat(string endpointId, ushort channel, uint channelMask, ushort bitRate, ushort validBitRate, uint samplingRate, Guid subFormat)
        {
            Set(Key(endpointId, "", "Format"), Tuple.Create(channel, validBitRate, bitRate, samplingRate, subFormat));
            return 0;
        }

        public void GetFormat(string endpointId, out ushort channel, out ushort validBitRate, out ushort bitRate, out uint samplingRate, out Guid subFormat)
        {
            var f = Get<Tuple<ushort, ushort, ushort, uint, Guid>>(Key(endpointId, "", "Format"));
            channel = f.Item1; validBitRate = f.Item2; bitRate = f.Item3; samplingRate = f.Item4; subFormat = f.Item5;
        }
    }
}
