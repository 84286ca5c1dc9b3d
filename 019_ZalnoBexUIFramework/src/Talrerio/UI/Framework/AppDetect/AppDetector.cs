/*
 * Talks to a local app detection service over a duplex WCF channel. Open builds the channel
 * factory with this object as the callback instance and creates the proxy. SetAppDetectInfoList,
 * Start and Stop are then forwarded as one-way calls, and Close shuts the factory down. The
 * service reports each detected app through OnAppDetected, which hands the id to
 * AppDetectedEventHandler. Forwarded calls catch and log their own exceptions, so callers learn of
 * failures only from the log.
 */
using Talrerio.AppDetect;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;

namespace Talrerio.UI.Framework.AppDetect
{
    public class AppDetector: IAppDetectCallback
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        ChannelFactory<IAppDetect> httpFactory;
        IAppDetect httpProxy;

        /// <summary>
        /// Receives each detected id. If it is left null, detections are dropped by the
        /// null-conditional call in OnAppDetected.
        /// </summary>
        public AppDetectedDelegate AppDetectedEventHandler
        {
            get;
            set;
        }
        public AppDetector()
        {
        }

        public void Open()
        {
            // InstanceContext(this) makes this object the target of the service's callbacks, and
            // the dual HTTP binding gives the service a channel back to it.
            httpFactory = new DuplexChannelFactory<IAppDetect>(
                new InstanceContext(this),
                new WSDualHttpBinding(), 
                new EndpointAddress("http://localhost:8000/AppDetectService/"));

            try
            {
                httpProxy = httpFactory.CreateChannel();                
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("AppDetector Open() Exception {0}, stacktrace {1}",ex, ex.StackTrace));
            }
        }

        public void Close()
        {
            try
            {
                httpFactory.Close();                
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception {0}, stacktrace {1}",ex, ex.StackTrace));
                // Close can throw when the factory is faulted or times out. Abort then tears it
                // down without the graceful shutdown.
                httpFactory.Abort();
            }
        }

        public void SetAppDetectInfoList(List<AppDetectInfo> appDetectInfoList)
        {
            try
            {
                // If Open failed to create the proxy, httpProxy is null, and the resulting
                // exception is caught and logged like any service error.
                httpProxy.SetAppDetectInfoList(appDetectInfoList);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception {0}", ex));
            }
        }

        public void Start()
        {
            try
            {
                httpProxy.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception {0}", ex));
            }
        }

        public void Stop()
        {
            try
            {
                httpProxy.Stop();
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception {0}", ex));
            }
        }

        public void OnAppDetected(string id)
        {
            AppDetectedEventHandler?.Invoke(id);                
        }
    }
}

namespace Talrerio.AppDetect
{
    /// <summary>
    /// The required session carries the callback channel. Because every operation is one-way,
    /// callers neither wait for a reply nor receive service-side faults.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IAppDetectCallback))]
    public interface IAppDetect
    {
        [OperationContract(IsOneWay = true)]
        void SetAppDetectInfoList(List<AppDetectInfo> appDetectInfoList);

        [OperationContract(IsOneWay = true)]
        void Start();

        [OperationContract(IsOneWay = true)]
        void Stop();
    }

    public interface IAppDetectCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnAppDetected(string id);
    }
}
