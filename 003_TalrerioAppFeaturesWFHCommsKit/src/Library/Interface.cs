/*
 * Contracts and data types shared by the noise-cleaning and voice-activity monitor classes.
 * Interfaces over the native wrappers let other implementations be set in their place.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    /// <summary>
    /// Raised from native callbacks with the endpoint pair and the status just reported;
    /// renderEndptId may be null.
    /// </summary>
    public delegate void VADStatusChangedDelegate(string captureEndptId, string renderEndptId, VADStatus vadStatus);

    public interface ICTNCLibrary
    {
        /// <summary>
        /// Returns IntPtr.Zero on failure; CTNC relies on this to skip storing a pair.
        /// </summary>
        IntPtr Open(string captureEndptId, string renderEndptId);
        uint Close(IntPtr hCTNC);
    }

    public interface ICTVADMon
    {
        event VADStatusChangedDelegate VADStatusChanged;
        void CloseAllSlaves();
        void CloseSlave(string captureEndptId, string renderEndptId);
        VADStatus GetVADStatus(string captureEndptId, string renderEndptId = null);
        void OpenSlave(string captureEndptId, string renderEndptId = null);
    }

    public class VADMonInfo
    {
        public bool IsMuted { get; set; }
        public IToggleFeature MixerFeature { get; set; }
        public VADStatus VADStatus { get; set; }
    }

    /// <summary>
    /// Unknown with IsRunning false is the fallback value whenever no monitor or native status is
    /// available.
    /// </summary>
    public class VADStatus
    {
        public bool IsRunning { get; set; }
        public CTVADMonLibrary.CTVADMonStatus Status { get; set; }

        public override string ToString()
        {
            return string.Format("IsRunning {0} Status {1}", IsRunning, Status);
        }
    }

    public interface ICTVADMonLibrary
    {
        IntPtr Open(string captureEndptId, string renderEndptId, bool isMaster);
        uint Close(IntPtr phCTVADMon);
        uint RegisterNotification(IntPtr phCTVADMon, CTVADMonLibrary.PFNCTVADMONNOTIFYPROC pFNCTVADMONNOTIFYPROC, int lparamUserData);
        uint UnregisterNotification(IntPtr phCTVADMon);
        VADStatus GetStatus(IntPtr phCTVADMon);
    }

    /// <summary>
    /// Asynchronous start, update and stop of monitoring for a list of devices.
    /// </summary>
    public interface IVADMonAggregation
    {
        Task StartVADMonitoringAsync(List<IDevice> devices);
        Task StopVADMonitoring();
        Task UpdateVADMonitoringAsync(List<IDevice> devices);
    }
}
