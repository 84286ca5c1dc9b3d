/*
 * Runs as a Windows service that ties capture-endpoint detection to voice-activity monitoring.
 * OnStart creates the monitor and the detector, hooks the detector's event, opens it and opens a
 * master for each endpoint in its initial list. Later add and remove events open or close one
 * master by endpoint id. OnStop unhooks the event, closes detection, closes all masters and drops
 * both objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using Talrerio.VADMonitor.Library;
using Talrerio.VADMonitor.MicDetect;

namespace Talrerio.VADMonitorService {
    /// <summary>
    /// Keeps a master voice-activity monitor open on every capture endpoint MicDetector reports,
    /// following its add/remove events while running.
    /// </summary>
    public class VADMonitorService : ServiceBase {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private MicDetector micDetector;
        private CTVADMon vadMon;

        public VADMonitorService()
        {
            ServiceName = Program.SERVICE_NAME;
        }

        protected override void OnStart(string[] args)
        {
            vadMon = new CTVADMon();
            micDetector = new MicDetector();
            // The handler is attached before Open, so it is in place from the moment notifications
            // start.
            micDetector.VADMicEventHandler += OnVADMicEvent;
            // Without Core Audio (no audio service, or not Windows) the service keeps running with
            // nothing to monitor.
            try {
                micDetector.Open();
                foreach (EndpointInfo mic in micDetector.InitVADMicList())
                    vadMon.OpenMaster(mic.Id, null);
            } catch (Exception e) {
                Logger.Error("Capture endpoints cannot be monitored", e);
            }
        }

        protected override void OnStop()
        {
            // Unhooked first, so no later add or remove event reaches vadMon while it is being
            // closed and set to null.
            micDetector.VADMicEventHandler -= OnVADMicEvent;
            try {
                micDetector.Close();
            } catch (Exception e) {
                Logger.Error("Endpoint notifications cannot be closed", e);
            }
            // Still runs when Close threw, because that exception is caught and logged above.
            vadMon.CloseAllMasters();
            micDetector = null;
            vadMon = null;
        }

        private void OnVADMicEvent(bool isAdded, string endpointId, List<EndpointInfo> vadMics)
        {
            if (isAdded)
                vadMon.OpenMaster(endpointId, null);
            else
                vadMon.CloseMaster(endpointId);
        }
    }
}
