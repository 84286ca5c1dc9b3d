/*
 * Tracks voice-activity monitors opened per capture-render endpoint pair and relays their native
 * callbacks as the VADStatusChanged event. OpenSlave opens a non-master monitor, registers the
 * shared callback under a fresh numeric id and stores the entry. CloseSlave and CloseAllSlaves
 * unregister, close and drop entries. VADMonNotify maps the callback id back to its endpoint pair
 * before raising the event, and listLock guards additions, removals and that lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Talrerio.Platform.Analytics;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTVADMon : ICTVADMon
    {
        /// <summary>
        /// Held in a field so the managed delegate stays reachable for as long as native code may
        /// call the function pointer made from it.
        /// </summary>
        internal CTVADMonLibrary.PFNCTVADMONNOTIFYPROC VADMonNotifyProc;

        private List<CTVADMonSet> CTVADMonSetList = new List<CTVADMonSet>();
        private readonly object listLock = new object();
        /// <summary>
        /// Next callback id; OpenSlave post-increments it, so ids run 0, 1, 2 across successful
        /// opens.
        /// </summary>
        private int masterNotificationId;
        private static readonly object padlock = new object();
        private static ICTVADMon instance = null;
      
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public event VADStatusChangedDelegate VADStatusChanged;

        private CTVADMon()
        {
            VADMonNotifyProc = new CTVADMonLibrary.PFNCTVADMONNOTIFYPROC(VADMonNotify);
        }

        public static ICTVADMon Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new CTVADMon()
                            {
                                CTVADMonLibrary = new CTVADMonLibrary()
                            };
                        }
                    }
                }

                return instance;
            }

            // The internal setter lets code in the same assembly swap in another ICTVADMon without
            // the lazy creation.
            internal set
            {
                instance = value;
            }
        }


        public ICTVADMonLibrary CTVADMonLibrary { get; set; }

        public void CloseAllSlaves()
        {
            Logger.Info("CloseAllSlaves");

            // Each monitor's callback is unregistered before its handle is closed.
            foreach (var CTVADMonSet in CTVADMonSetList)
            {
                CTVADMonLibrary.UnregisterNotification(CTVADMonSet.Handle);
                CTVADMonLibrary.Close(CTVADMonSet.Handle);
            }
            lock (listLock)
            {
                CTVADMonSetList.Clear();
            }
        }

        public void CloseSlave(string captureEndptId, string renderEndptId)
        {

            Logger.Info("CloseSlave "+captureEndptId+" "+renderEndptId);

            // Both ids must be equal, so a monitor opened with a null render id is found only when
            // null is passed here too.
            var ntemp = CTVADMonSetList.FirstOrDefault(p => p.CaptureEndpointId == captureEndptId && p.RenderEndpointId == renderEndptId);

            if (ntemp != null)
            {
                CTVADMonLibrary.UnregisterNotification(ntemp.Handle);
                CTVADMonLibrary.Close(ntemp.Handle);
                lock (listLock)
                {
                    CTVADMonSetList.Remove(ntemp);
                }
            }
        }

        public VADStatus GetVADStatus(string captureEndptId, string renderEndptId = null)
        {
            var ntemp = CTVADMonSetList.FirstOrDefault(p => p.CaptureEndpointId == captureEndptId && p.RenderEndpointId == renderEndptId);

            // A pair with no monitor yields a not-running, Unknown status without any native call.
            if (ntemp == null)
            {
                return new VADStatus()
                {
                    IsRunning = false,
                    Status = Talrerio.App.Features.WFHCommsKit.Library.CTVADMonLibrary.CTVADMonStatus.Unknown
                };
            }

            var status = CTVADMonLibrary.GetStatus(ntemp.Handle);


            return status;


        }

        public void OpenSlave(string captureEndptId, string renderEndptId = null)
        {
            Logger.Info("OpenSlave "+captureEndptId+" "+renderEndptId);

            if (!CTVADMonSetList.Any(p => p.CaptureEndpointId == captureEndptId && p.RenderEndpointId == renderEndptId))
            {
                // false requests a non-master monitor; a zero handle means the open failed,
                // nothing is stored, and a later call may retry.
                IntPtr handle = CTVADMonLibrary.Open(captureEndptId, renderEndptId, false);
                if (handle != IntPtr.Zero)
                {
                    int newVADMonNotificationId = masterNotificationId++;

                    // If registration fails the entry keeps -1, which no counter id can match
                    // because the counter starts at 0, so VADMonNotify ignores that monitor.
                    int notificationId = CTVADMonLibrary.RegisterNotification(handle, VADMonNotifyProc, newVADMonNotificationId) == CTError.STATUS_SUCCESS
                        ? newVADMonNotificationId : -1;
                    lock (listLock)
                    {
                        CTVADMonSetList.Add(new CTVADMonSet()
                        {
                            CaptureEndpointId = captureEndptId,
                            RenderEndpointId = renderEndptId,
                            Handle = handle,
                            NotificationFunction = VADMonNotifyProc,
                            NotificationId = notificationId
                        });
                    }
                }
            }
        }

        int VADMonNotify(bool fEffectIsRunning, uint dwStatus, float flAveSample, int lparamUserData)
        {
            Logger.Info(string.Format("CTVADMon VADMonNotify {0} {1} {2}", fEffectIsRunning, (CTVADMonLibrary.CTVADMonStatus)dwStatus, lparamUserData));
            

            CTVADMonSet ntemp;
            lock (listLock)
            {
                // lparamUserData is the id given at registration. Example: the second successful
                // open registers id 1, so a callback carrying 1 resolves to that pair; an
                // unmatched id raises nothing.
                ntemp = CTVADMonSetList.FirstOrDefault(p => p.NotificationId == lparamUserData);
            }

            if (ntemp != null)
            {
                VADStatusChanged?.Invoke(ntemp.CaptureEndpointId, ntemp.RenderEndpointId, new VADStatus
                {
                    IsRunning = fEffectIsRunning,
                    Status = (CTVADMonLibrary.CTVADMonStatus)dwStatus
                });
            }
            // Success is returned to the native caller whether or not a matching entry was found.
            return (int)CTError.STATUS_SUCCESS;
        }
    }
}
