/*
 * Keeps one shared record of whether monitoring is on for each input endpoint of each device,
 * loaded lazily from user settings. It starts or stops routing that input endpoint to the device's
 * speaker render endpoint through the encoder library. GetMonitoringEnabled and
 * SetMonitoringEnabled both start or stop monitoring as a side effect. StartMonitoring records
 * which output each input was routed to, so that StopMonitoring can stop the same pair. An
 * app-close or pop-up-dialog event stops every endpoint whose flag is on, and the flags stay set.
 */
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.Encoders;
using static Talrerio.Platform.Devices.Features.Encoders.EncoderLibrary;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using System;
using System.Runtime.InteropServices;

namespace ZalnoBex.UI.Framework.Services
{
    public class MonitoringServicePool
    {
        /// <summary>
        /// Marking the field volatile and using the lock in Instance give double-checked lazy
        /// creation, so only one pool is built even when it is first requested from several
        /// threads.
        /// </summary>
        private static volatile MonitoringServicePool instance;
        private static object syncRoot = new object();

        // key is device name.
        Dictionary<string, Dictionary<string, bool>> productEndpointIdToMonitoringServiceDict = new Dictionary<string, Dictionary<string, bool>>();

        /// <summary>
        /// Encoder Library Interface
        /// </summary>
        private IEncoderLibrary encoderLibrary;
        /// <summary>
        /// Output endpoint of the latest successful StartMonitoring. StopMonitoring does nothing
        /// while it is null or empty, and uses it as the fallback for an input with no recorded
        /// pair.
        /// </summary>
        private string outEndpointId;
        // key is input endpoint id, value is the output endpoint id monitoring was started against.
        private Dictionary<string, string> inToOutEndpointIdDict = new Dictionary<string, string>();

        public static MonitoringServicePool Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new MonitoringServicePool();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Subscribes to SimpleEventDispatcher so that app-close and pop-up events can stop
        /// monitoring.
        /// </summary>
        private MonitoringServicePool() 
        {
            this.encoderLibrary = new EncoderLibrary();
            SimpleEventDispatcher.Handler += OnSimpleEvent;
        }

        private void OnSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            if (simpleEventType == SimpleEventType.AppCloseEvent
                 || simpleEventType == SimpleEventType.PopUpDialogEvent)
            {
                this.StopAllMonitoring();
            }
        }

        /// <summary>
        /// Returns false for a null device. Otherwise it uses the cached flag, or reads the flag
        /// from user settings and caches it on first request, creating the device's inner
        /// dictionary if needed. An enabled flag starts monitoring on every call, not only the
        /// first.
        /// </summary>
        public bool GetMonitoringEnabled(Device device, string endpointId)
        {
            bool isEnabled = false;

            if (device == null)
            {
                return isEnabled;
            }

            if (this.productEndpointIdToMonitoringServiceDict.ContainsKey(device.DeviceName))
            {
                Dictionary<string, bool> endpointIdToMonitoringServiceDict = this.productEndpointIdToMonitoringServiceDict[device.DeviceName];
                if (endpointIdToMonitoringServiceDict.ContainsKey(endpointId))
                {
                    isEnabled = endpointIdToMonitoringServiceDict[endpointId];
                }
                else
                {
                    isEnabled = this.FindFromUserSetting(device, endpointId);
                    endpointIdToMonitoringServiceDict.Add(endpointId, isEnabled);
                }

                if (isEnabled)
                {
                    this.StartMonitoring(device, endpointId);
                }

                return isEnabled;
            }

            isEnabled = this.FindFromUserSetting(device, endpointId);
            var productToEndpointIdDict = new Dictionary<string, bool>
                {
                    { endpointId, isEnabled}
                };

            this.productEndpointIdToMonitoringServiceDict.Add(device.DeviceName, productToEndpointIdDict);

            if (isEnabled)
            {
                this.StartMonitoring(device, endpointId);
            }
            return isEnabled;
        }

        /// <summary>
        /// Settings are looked up by endpoint id alone; the device argument does not change the
        /// result.
        /// </summary>
        bool FindFromUserSetting(Device device, string endpointId)
        {
            return UserManager.Instance.UserSettingsIO.GetEndpointMonitoringEnabled(endpointId);
        }

        /// <summary>
        /// Updates the flag only if it was cached before, then starts or stops monitoring
        /// regardless. A call made before GetMonitoringEnabled therefore acts on the endpoint
        /// without recording the flag.
        /// </summary>
        public void SetMonitoringEnabled(Device device, string endpointId, bool isEnabled)
        {
            if (device == null)
            {
                return;
            }

            if (this.productEndpointIdToMonitoringServiceDict.ContainsKey(device.DeviceName))
            {
                Dictionary<string, bool> endpointIdToMonitoringServiceDict = this.productEndpointIdToMonitoringServiceDict[device.DeviceName];
                if (endpointIdToMonitoringServiceDict.ContainsKey(endpointId))
                {
                    endpointIdToMonitoringServiceDict[endpointId] = isEnabled;
                }
            }

            if (isEnabled)
            {
                this.StartMonitoring(device, endpointId);
            }
            else
            {
                this.StopMonitoring(endpointId);
            }
        }

        /// <summary>
        /// Returns null when the device has no endpoints. Otherwise it returns the first render
        /// endpoint with the Speakers form factor, or null if none matches.
        /// </summary>
        DeviceEndpoint FindEndpoint(Device device, EDataFlow flow)
        {
            if (device.DeviceEndpoints == null || device.DeviceEndpoints.Count == 0)
            {
                return null;
            }

            DeviceEndpoint deviceEndpoint = device.DeviceEndpoints.FirstOrDefault(p => p.DataFlow == EDataFlow.Render && p.EndpointFormFactor == EndpointFormFactor.Speakers);
            return deviceEndpoint;
        }

        /// <summary>
        /// Routes the input endpoint to the device's speaker endpoint with no effects, a volume of
        /// 1.0 and the default encoding. With no speaker endpoint, nothing is started and no state
        /// changes.
        /// </summary>
        private void StartMonitoring(Device device, string endpointId)
        {
            CTAUDEFFECTCOLLECTION collection = new CTAUDEFFECTCOLLECTION();
            collection.dwCount = 0;

            float volume = 1.0f;
            CTAUDENCODING encoding = new CTAUDENCODING();
            // dwSize carries the marshalled size of the struct.
            encoding.dwSize = (uint)Marshal.SizeOf(encoding);
            encoding.guidCTAudEncoding = new Guid(MalcolmLegacy.CTAUDENCODING_Default);
            string inEndpointId = endpointId;
            DeviceEndpoint outEndpoint = this.FindEndpoint(device, EDataFlow.Render);
            if (outEndpoint == null)
            {
                return;
            }
            // Remembered for StopMonitoring, which stops against the output endpoint started for
            // this input endpoint.
            outEndpointId = outEndpoint.DeviceEndpointId;
            if (inEndpointId != null)
            {
                // A later start for the same input overwrites its pair.
                this.inToOutEndpointIdDict[inEndpointId] = outEndpointId;
            }
            this.encoderLibrary.StartGlobalMonitorAudioInputEndpointEx2(inEndpointId, outEndpointId, 0xFFFFFFFF, 0xFFFFFFFF, CTAUDOUTPUTMONITORINGFLAG.CTAUDOUTPUTMONITORINGFLAG_Default, encoding, collection, IntPtr.Zero, volume);

        }

        /// <summary>
        /// Stops against the output recorded for this input. If the input is null or was never
        /// recorded, it uses the latest output instead. The pair stays in the dictionary after
        /// stopping.
        /// </summary>
        private void StopMonitoring(string endpointId)
        {
            if (string.IsNullOrEmpty(this.outEndpointId))
            {
                return;
            }

            string inEndpointId = endpointId;
            string stopOutEndpointId;
            if (inEndpointId == null || !this.inToOutEndpointIdDict.TryGetValue(inEndpointId, out stopOutEndpointId))
            {
                stopOutEndpointId = this.outEndpointId;
            }
            this.encoderLibrary.StopGlobalMonitorAudioInputEndpointEx(inEndpointId, stopOutEndpointId, IntPtr.Zero);
        }

        /// <summary>
        /// Visits only the devices currently discovered and stops each endpoint whose cached flag
        /// is true. The flags stay true, so a later GetMonitoringEnabled starts those endpoints
        /// again.
        /// </summary>
        private void StopAllMonitoring()
        {
            if (DeviceManager.Instance.DiscoveredDevices != null && DeviceManager.Instance.DiscoveredDevices.Count > 0)
            {
                foreach (var device in DeviceManager.Instance.DiscoveredDevices)
                {
                    if (this.productEndpointIdToMonitoringServiceDict.ContainsKey(device.DeviceName))
                    {
                        Dictionary<string, bool> endpointIdToMonitoringServiceDict = this.productEndpointIdToMonitoringServiceDict[device.DeviceName];
                        if (endpointIdToMonitoringServiceDict != null)
                        {
                            foreach (var kvp in endpointIdToMonitoringServiceDict)
                            {
                                if (kvp.Value)
                                {
                                    this.StopMonitoring(kvp.Key);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
