// Stand-in for the sound engine COM object (ISoundCore + IEventNotify): keeps the bound endpoint,
// contexts, features, parameter infos and the values set on it in memory, and calls the
// registered ICallback when a parameter value changes. Enumerations past the end throw
// COMException as the engine does.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VellaZa.SoundCore
{
    public class SoundCoreStandIn : ISoundCore, IEventNotify
    {
        /// <summary>Event bit reported for a parameter value change.</summary>
        public const uint ParamChangedEvent = 1;
        private const int E_FAIL = unchecked((int)0x80004005);

        private readonly List<_stContextInfo> contexts = new List<_stContextInfo>();
        private readonly Dictionary<_etContext, List<_etFeature>> features = new Dictionary<_etContext, List<_etFeature>>();
        private readonly Dictionary<_etFeature, List<_stParamInfo>> paramInfos = new Dictionary<_etFeature, List<_stParamInfo>>();
        private readonly Dictionary<string, _stParamValue> values = new Dictionary<string, _stParamValue>();
        private readonly Dictionary<string, List<byte[]>> blobs = new Dictionary<string, List<byte[]>>();
        private readonly HashSet<string> enumerations = new HashSet<string>();
        private _etContext current;
        private ICallback callback;
        private uint eventMask;

        public string EndpointId { get; private set; }

        public void AddContext(_etContext contextId, params _etFeature[] featureIds)
        {
            contexts.Add(new _stContextInfo { contextId = contextId, szDescription = new sbyte[0x20] });
            features[contextId] = new List<_etFeature>(featureIds);
            if (contexts.Count == 1) current = contextId;
        }

        public void AddParam(_etFeature featureId, uint paramId, _stParamValue defaultVal)
        {
            if (!paramInfos.ContainsKey(featureId)) paramInfos[featureId] = new List<_stParamInfo>();
            var info = new _stParamInfo { paramType = defaultVal.paramType, defaultVal = defaultVal, minVal = defaultVal, maxVal = defaultVal, stepSize = defaultVal, szDescription = new sbyte[0x20] };
            info.paramId.featureId = featureId;
            info.paramId.paramId.paramIdDummy = (_etParam)paramId;
            paramInfos[featureId].Add(info);
        }

        /// <summary>Items returned by GetParamValueEx_unsafe for the index found at the buffer start.</summary>
        public void AddItems<T>(_etFeature featureId, uint paramId, params T[] items) where T : struct
        {
            string key = Key(featureId, paramId);
            enumerations.Add(key);
            blobs[key] = new List<byte[]>();
            foreach (T item in items) blobs[key].Add(ToBytes(item));
        }

        private static byte[] ToBytes<T>(T item) where T : struct
        {
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(item));
            Marshal.StructureToPtr(item, p, false);
            byte[] bytes = new byte[Marshal.SizeOf(item)];
            Marshal.Copy(p, bytes, 0, bytes.Length);
            Marshal.DestroyStructure(p, typeof(T));
            Marshal.FreeHGlobal(p);
            return bytes;
        }

        private string Key(_etFeature featureId, uint paramId) { return current + "/" + featureId + "/" + paramId; }

        private string Key(_stParam param) { return Key(param.featureId, (uint)param.paramId.paramIdDummy); }

        private static COMException Fail() { return new COMException("Not available", E_FAIL); }

        public void BindHardware(ref _stHardwareInfo hardwareInfo)
        {
            ushort[] id = hardwareInfo.info.endpointId;
            int n = Array.IndexOf(id, (ushort)0);
            char[] chars = new char[n < 0 ? id.Length : n];
            for (int i = 0; i < chars.Length; i++) chars[i] = (char)id[i];
            EndpointId = new string(chars);
        }

        public void EnumContexts(uint index, ref _stContextInfo contextInfo)
        {
            if (index >= contexts.Count) throw Fail();
            contextInfo = contexts[(int)index];
        }

        public void GetContextInfo(_etContext contextId, ref _stContextInfo contextInfo)
        {
            int i = contexts.FindIndex(c => c.contextId == contextId);
            if (i < 0) throw Fail();
            contextInfo = contexts[i];
        }

        public void GetContext(out _etContext contextId) { contextId = current; }

        public void SetContext(_etContext contextId, _etRestoreState restoreState)
        {
            if (!features.ContainsKey(contextId)) throw Fail();
            current = contextId;
            if (restoreState == _etRestoreState.eRestoreState_LastState) return;
            // Any default restore drops the values set in this context.
            foreach (string key in new List<string>(values.Keys))
                if (key.StartsWith(current + "/")) values.Remove(key);
        }

        public void EnumFeatures(_etContext contextId, uint index, out _stFeatureInfo featureInfo)
        {
            List<_etFeature> list;
            if (!features.TryGetValue(contextId, out list) || index >= list.Count) throw Fail();
            featureInfo = new _stFeatureInfo { featureId = list[(int)index], szDescription = new sbyte[0x20], szVersion = new sbyte[0x10] };
        }

        public void EnumParams(_etContext contextId, uint index, _etFeature featureId, ref _stParamInfo paramInfo)
        {
            List<_stParamInfo> list;
            if (!paramInfos.TryGetValue(featureId, out list) || index >= list.Count) throw Fail();
            paramInfo = list[(int)index];
        }

        public void GetParamInfo(_stParam paramId, ref _stParamInfo paramInfo)
        {
            List<_stParamInfo> list;
            if (!paramInfos.TryGetValue(paramId.featureId, out list)) throw Fail();
            int i = list.FindIndex(p => p.paramId.paramId.paramIdDummy == paramId.paramId.paramIdDummy);
            if (i < 0) throw Fail();
            paramInfo = list[i];
        }

        public void GetParamValue(_stParam paramId, out _stParamValue paramValue)
        {
            if (values.TryGetValue(Key(paramId), out paramValue)) return;
            _stParamInfo info = new _stParamInfo();
            GetParamInfo(paramId, ref info);
            paramValue = info.defaultVal;
        }

        public void SetParamValue(_stParam paramId, _stParamValue paramValue)
        {
            _stParamValue old;
            bool changed = !values.TryGetValue(Key(paramId), out old) || old.paramType != paramValue.paramType || old.paramVal.dwordVal != paramValue.paramVal.dwordVal;
            values[Key(paramId)] = paramValue;
            if (changed) Notify(paramId);
        }

        public void GetParamValueEx_unsafe(_stParam paramId, ref _PARAM_DATA paramData)
        {
            List<byte[]> list;
            if (!blobs.TryGetValue(Key(paramId), out list) || list.Count == 0) throw Fail();
            int index = enumerations.Contains(Key(paramId)) ? Marshal.ReadInt32(paramData.paramData) : 0;
            if (index < 0 || index >= list.Count) throw Fail();
            Marshal.Copy(list[index], 0, paramData.paramData, Math.Min(list[index].Length, (int)paramData.paramSize));
        }

        public void SetParamValueEx_unsafe(_stParam paramId, ref _PARAM_DATA paramData)
        {
            byte[] bytes = new byte[paramData.paramSize];
            Marshal.Copy(paramData.paramData, bytes, 0, bytes.Length);
            blobs[Key(paramId)] = new List<byte[]> { bytes };
            Notify(paramId);
        }

        private void Notify(_stParam paramId)
        {
            if (callback == null || (eventMask & ParamChangedEvent) == 0) return;
            var info = new _stEventInfo { @event = (_etEventMask)ParamChangedEvent };
            info.eventData.callbackParam.featureId = paramId.featureId;
            info.eventData.callbackParam.paramId = (uint)paramId.paramId.paramIdDummy;
            callback.EventCallback(info);
        }

        public void RegisterEventCallback(uint eventMask, ICallback callback)
        {
            this.eventMask = eventMask;
            this.callback = callback;
        }

        public void UnregisterEventCallback() { callback = null; }
    }
}
