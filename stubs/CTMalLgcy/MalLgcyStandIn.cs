// Stand-in for the native legacy mixer library (Platform\MalLgcy.dll), the device side of
// CTMalLgcyLibrary: keeps endpoint levels, mutes, mic boost levels, AGC states and monitoring
// controls in memory and calls the registered callbacks (one per open mic boost or AGC handle)
// when a value changes; the audio endpoints it reports are the ones put in AudioEndpoints, the
// first render one being the default playback.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Mixer.Library;
using R = Talrerio.Platform.Mixer.Library.CTMalLgcyLibrary.CTAUDENDPOINTRESULT;
using Sub = Talrerio.Platform.Mixer.Library.CTMalLgcyLibrary.CTPARTSUBTYPE;

namespace MalLgcy
{
    /// <summary>
    /// Every handle it hands out comes from one counter starting at 1 and is kept in one table
    /// until closed or unregistered. Monitoring controls are made afresh on each open, one per
    /// connector, each with two channels at 1. Mic boost and AGC controls are keyed by endpoint id
    /// and index, made on first open at BoostMinimum, and shared by later opens. Setters call back
    /// only when the stored value changes, passing unmanaged data that is freed once the callbacks
    /// return.
    /// </summary>
    public class MalLgcyStandIn : ICTMalLgcyLibrary
    {
        private class Endpoint
        {
            public float Master = 1f;
            public float[] Channels;
            public bool Mute;
            public readonly List<Node> Procs = new List<Node>();
        }

        private class Node
        {
            public string EndpointId;
            public Sub Subtype;
            public float Level;
            public bool State;
            public string Name;
            public float[] Channels;
            public CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC Proc;
            public CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC VolumeProc;
            public IntPtr UserData;
            // A mic boost or AGC handle: the control it opened; a control: its open handles.
            public Node Control;
            public readonly List<Node> Opens = new List<Node>();
        }

        private readonly Dictionary<string, Endpoint> endpoints = new Dictionary<string, Endpoint>();
        private readonly Dictionary<int, Node> nodes = new Dictionary<int, Node>();
        private readonly Dictionary<int, Node> monitorRegistrations = new Dictionary<int, Node>();
        private int nextHandle = 1;

        public int ChannelCount = 2;
        public float BoostMinimum = 0f, BoostMaximum = 30f, BoostStep = 10f;
        /// <summary>Connector names of the monitoring controls each endpoint opens.</summary>
        public List<string> MonitoringConnectors = new List<string>();
        public List<MalcolmLegacy.CTAUDENDPOINT> AudioEndpoints = new List<MalcolmLegacy.CTAUDENDPOINT>();

        private Endpoint Get(string id)
        {
            Endpoint ep;
            if (!endpoints.TryGetValue(id, out ep))
            {
                ep = new Endpoint { Channels = new float[ChannelCount] };
                for (int i = 0; i < ChannelCount; i++) ep.Channels[i] = 1f;
                endpoints[id] = ep;
            }
            return ep;
        }

        private IntPtr Add(Node node)
        {
            nodes[nextHandle] = node;
            return new IntPtr(nextHandle++);
        }

        private Node Find(IntPtr handle)
        {
            Node node;
            return nodes.TryGetValue(handle.ToInt32(), out node) ? node : null;
        }

        private void NotifyVolume(string id, Endpoint ep)
        {
            IntPtr channels = Marshal.AllocHGlobal(4 * ep.Channels.Length);
            Marshal.Copy(ep.Channels, 0, channels, ep.Channels.Length);
            var data = new CTMalLgcyLibrary.CTREGISTERVOLUMEPROC_DATA { lpcwszAudEndpointID = id, flMasterVolume = ep.Master, fMuted = ep.Mute, uiChannels = (uint)ep.Channels.Length, pflChannelVolumesArray = channels };
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, p, false);
            foreach (Node reg in ep.Procs.ToArray()) reg.VolumeProc(p, reg.UserData.ToInt32());
            Marshal.DestroyStructure(p, typeof(CTMalLgcyLibrary.CTREGISTERVOLUMEPROC_DATA));
            Marshal.FreeHGlobal(p);
            Marshal.FreeHGlobal(channels);
        }

        private void NotifyControl(Node node, Sub subtype, Guid context)
        {
            var data = new CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA { lpcwszAudEndpointID = node.EndpointId, subtypePart = subtype, guidEventContext = context };
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, p, false);
            foreach (Node open in node.Opens.ToArray()) open.Proc?.Invoke(p, open.UserData);
            foreach (var reg in monitorRegistrations.Values)
                if (reg.Subtype == subtype && reg.Name == node.Name && reg.EndpointId == node.EndpointId) reg.Proc(p, reg.UserData);
            Marshal.DestroyStructure(p, typeof(CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA));
            Marshal.FreeHGlobal(p);
        }

        public R GetMasterVolume(string endpointId, bool scalar, ref float level) { level = Get(endpointId).Master; return R.CTAUDENDPOINTRESULT_Success; }

        public R SetMasterVolume(string endpointId, bool scalar, float level, ref Guid eventContext)
        {
            Endpoint ep = Get(endpointId);
            if (ep.Master != level) { ep.Master = level; NotifyVolume(endpointId, ep); }
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R GetMute(string endpointId, ref bool mute) { mute = Get(endpointId).Mute; return R.CTAUDENDPOINTRESULT_Success; }

        public R SetMute(string endpointId, bool mute, ref Guid eventContext)
        {
            Endpoint ep = Get(endpointId);
            if (ep.Mute != mute) { ep.Mute = mute; NotifyVolume(endpointId, ep); }
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R GetChannelCount(string endpointId, ref int channelCount) { channelCount = Get(endpointId).Channels.Length; return R.CTAUDENDPOINTRESULT_Success; }

        public R GetChannelVolume(string endpointId, bool scalar, uint channel, ref float level)
        {
            Endpoint ep = Get(endpointId);
            if (channel >= ep.Channels.Length) return R.CTAUDENDPOINTRESULT_InvalidParameter;
            level = ep.Channels[channel];
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R SetChannelVolume(string endpointId, bool scalar, uint channel, float level, ref Guid eventContext)
        {
            Endpoint ep = Get(endpointId);
            if (channel >= ep.Channels.Length) return R.CTAUDENDPOINTRESULT_InvalidParameter;
            if (ep.Channels[channel] != level) { ep.Channels[channel] = level; NotifyVolume(endpointId, ep); }
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R RegisterVolumeCallback(string endpointId, CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC proc, int userData, ref IntPtr handleCallback)
        {
            var reg = new Node { EndpointId = endpointId, VolumeProc = proc, UserData = new IntPtr(userData) };
            Get(endpointId).Procs.Add(reg);
            handleCallback = Add(reg);
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R UnregisterVolumeCallback(IntPtr handleCallback)
        {
            Node reg = Find(handleCallback);
            if (reg == null || !Get(reg.EndpointId).Procs.Remove(reg)) return R.CTAUDENDPOINTRESULT_NotFound;
            nodes.Remove(handleCallback.ToInt32());
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R OpenMonitoringControl(string endpointId, uint flags, ref CTMalLgcyLibrary.CTHANDLECOLLECTION collection)
        {
            collection.dwCount = (uint)MonitoringConnectors.Count;
            collection.pHandleArray = Marshal.AllocHGlobal(IntPtr.Size * Math.Max(1, MonitoringConnectors.Count));
            for (int i = 0; i < MonitoringConnectors.Count; i++)
            {
                IntPtr handle = Add(new Node { EndpointId = endpointId, Name = MonitoringConnectors[i], Level = 1f, Channels = new[] { 1f, 1f } });
                Marshal.WriteIntPtr(collection.pHandleArray, i * IntPtr.Size, handle);
            }
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R CloseMonitoringControl(ref CTMalLgcyLibrary.CTHANDLECOLLECTION collection)
        {
            if (collection.pHandleArray == IntPtr.Zero) return R.CTAUDENDPOINTRESULT_InvalidParameter;
            for (int i = 0; i < collection.dwCount; i++) nodes.Remove(Marshal.ReadIntPtr(collection.pHandleArray, i * IntPtr.Size).ToInt32());
            Marshal.FreeHGlobal(collection.pHandleArray);
            collection.pHandleArray = IntPtr.Zero;
            collection.dwCount = 0;
            return R.CTAUDENDPOINTRESULT_Success;
        }

        private R WithNode(IntPtr handle, Action<Node> action)
        {
            Node node = Find(handle);
            if (node == null) return R.CTAUDENDPOINTRESULT_NotFound;
            action(node);
            return R.CTAUDENDPOINTRESULT_Success;
        }

        private R SetChannels(IntPtr handle, int channel, float level, Guid context)
        {
            Node node = Find(handle);
            if (node == null || channel >= node.Channels.Length) return R.CTAUDENDPOINTRESULT_InvalidParameter;
            bool changed = false;
            for (int i = 0; i < node.Channels.Length; i++)
                if ((channel < 0 || i == channel) && node.Channels[i] != level) { node.Channels[i] = level; changed = true; }
            if (changed) NotifyControl(node, Sub.CTPARTSUBTYPE_MonitoringVolume, context);
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R GetHighestVolumeLevelOfMonitoringControl(IntPtr handle, bool scalar, ref float level)
        {
            float l = 0f;
            R r = WithNode(handle, n => { foreach (float c in n.Channels) l = Math.Max(l, c); });
            level = l;
            return r;
        }

        public R SetVolumeLevelUniformOfMonitoringControl(IntPtr handle, bool scalar, float level, ref Guid eventContext) { return SetChannels(handle, -1, level, eventContext); }

        public R GetVolumeChannelCountOfMonitoringControl(IntPtr handle, ref uint channelCount)
        {
            uint c = 0;
            R r = WithNode(handle, n => c = (uint)n.Channels.Length);
            channelCount = c;
            return r;
        }

        public R GetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, ref float level)
        {
            Node node = Find(handle);
            if (node == null || channel >= node.Channels.Length) return R.CTAUDENDPOINTRESULT_InvalidParameter;
            level = node.Channels[channel];
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R SetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, float level, ref Guid eventContext) { return SetChannels(handle, (int)channel, level, eventContext); }

        public R GetMuteOfMonitoringControl(IntPtr handle, ref bool mute)
        {
            bool m = false;
            R r = WithNode(handle, n => m = n.State);
            mute = m;
            return r;
        }

        public R SetMuteOfMonitoringControl(IntPtr handle, bool mute, ref Guid eventContext)
        {
            Guid context = eventContext;
            return WithNode(handle, n => { if (n.State != mute) { n.State = mute; NotifyControl(n, Sub.CTPARTSUBTYPE_MonitoringMute, context); } });
        }

        public R GetNameOfVolumeMonitoringControl(IntPtr handle, ref string name) { string s = null; R r = WithNode(handle, n => s = n.Name + " Volume"); name = s ?? name; return r; }

        public R GetNameOfMuteMonitoringControl(IntPtr handle, ref string name) { string s = null; R r = WithNode(handle, n => s = n.Name + " Mute"); name = s ?? name; return r; }

        public R GetNameOfConnectorOfMonitoringControl(IntPtr handle, ref string name) { string s = null; R r = WithNode(handle, n => s = n.Name); name = s ?? name; return r; }

        public R RegisterMonitoringControlChangeCallback(IntPtr handle, Sub subtypePart, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, IntPtr userData, ref IntPtr handleCallback)
        {
            Node node = Find(handle);
            if (node == null) return R.CTAUDENDPOINTRESULT_NotFound;
            var reg = new Node { EndpointId = node.EndpointId, Name = node.Name, Subtype = subtypePart, Proc = proc, UserData = userData };
            handleCallback = Add(reg);
            monitorRegistrations[handleCallback.ToInt32()] = reg;
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R UnregisterMonitoringControlChangeCallback(IntPtr handleCallback)
        {
            if (!monitorRegistrations.Remove(handleCallback.ToInt32())) return R.CTAUDENDPOINTRESULT_NotFound;
            nodes.Remove(handleCallback.ToInt32());
            return R.CTAUDENDPOINTRESULT_Success;
        }

        private readonly Dictionary<string, Node> boosts = new Dictionary<string, Node>();
        private readonly Dictionary<string, Node> agcs = new Dictionary<string, Node>();

        private R Open(Dictionary<string, Node> kind, Sub subtype, string endpointId, uint index, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle)
        {
            string key = endpointId + "#" + index;
            Node control;
            if (!kind.TryGetValue(key, out control)) kind[key] = control = new Node { EndpointId = endpointId, Subtype = subtype, Level = BoostMinimum };
            var open = new Node { EndpointId = endpointId, Subtype = subtype, Proc = proc, UserData = new IntPtr(userData), Control = control };
            control.Opens.Add(open);
            handle = Add(open);
            return R.CTAUDENDPOINTRESULT_Success;
        }

        private R Close(IntPtr handle)
        {
            Node open = Find(handle);
            if (open == null) return R.CTAUDENDPOINTRESULT_NotFound;
            open.Control?.Opens.Remove(open);
            nodes.Remove(handle.ToInt32());
            return R.CTAUDENDPOINTRESULT_Success;
        }

        // The control a mic boost or AGC handle opened.
        private R WithControl(IntPtr handle, Action<Node> action) { return WithNode(handle, n => action(n.Control ?? n)); }

        public R OpenKsNodeTypeVolumeOfAudioEndpoint(string endpointId, uint index, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle) { return Open(boosts, Sub.CTPARTSUBTYPE_VolumeOfAudioEndpoint, endpointId, index, proc, userData, ref handle); }

        public R CloseKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle) { return Close(handle); }

        public R GetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, ref float minimum, ref float maximum, ref float step)
        {
            if (Find(handle) == null) return R.CTAUDENDPOINTRESULT_NotFound;
            minimum = BoostMinimum; maximum = BoostMaximum; step = BoostStep;
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R GetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, ref float level)
        {
            float l = 0f;
            R r = WithControl(handle, n => l = n.Level);
            level = l;
            return r;
        }

        public R SetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, float level, ref Guid eventContext)
        {
            Guid context = eventContext;
            return WithControl(handle, n => { if (n.Level != level) { n.Level = level; NotifyControl(n, n.Subtype, context); } });
        }

        public R OpenKsNodeTypeAutoGainControlOfAudioEndpoint(string endpointId, uint index, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle) { return Open(agcs, Sub.CTPARTSUBTYPE_AutoGainControlOfAudioEndpoint, endpointId, index, proc, userData, ref handle); }

        public R CloseKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle) { return Close(handle); }

        public R GetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, ref bool agc)
        {
            bool s = false;
            R r = WithControl(handle, n => s = n.State);
            agc = s;
            return r;
        }

        public R SetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, bool agc, ref Guid eventContext)
        {
            Guid context = eventContext;
            return WithControl(handle, n => { if (n.State != agc) { n.State = agc; NotifyControl(n, n.Subtype, context); } });
        }

        private R FindEndpoint(Predicate<MalcolmLegacy.CTAUDENDPOINT> match, ref MalcolmLegacy.CTAUDENDPOINT endpoint)
        {
            int i = AudioEndpoints.FindIndex(match);
            if (i < 0) return R.CTAUDENDPOINTRESULT_NotFound;
            uint size = endpoint.dwSize;
            endpoint = AudioEndpoints[i];
            endpoint.dwSize = size;
            return R.CTAUDENDPOINTRESULT_Success;
        }

        public R GetAudioEndpointInfo(string endpointId, uint flags, ref MalcolmLegacy.CTAUDENDPOINT endpoint) { return FindEndpoint(e => e.lpwszID == endpointId, ref endpoint); }

        public R GetDefaultAudioEndpoint(MalcolmLegacy.CTAUDENDPOINTDATAFLOW dataflow, MalcolmLegacy.CTAUDENDPOINTROLE role, uint stateMask, ref MalcolmLegacy.CTAUDENDPOINT endpoint) { return FindEndpoint(e => e.dataflowAudEndpoint == dataflow, ref endpoint); }

        public R ReleaseAudioEndpoint(ref MalcolmLegacy.CTAUDENDPOINT endpoint)
        {
            endpoint = new MalcolmLegacy.CTAUDENDPOINT { dwSize = endpoint.dwSize };
            return R.CTAUDENDPOINTRESULT_Success;
        }
    }
}
