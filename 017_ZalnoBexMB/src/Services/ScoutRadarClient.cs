using log4net;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Talrerio.ConnectionService.Common.ScoutRadar;
using Talrerio.Platform.Communication.Connection.SocketConn;
using Talrerio.Platform.Communication.Message;

namespace ZalnoBex.MB.Services
{
    /// <summary>
    /// The app's side of the scout radar link to the connection service on this machine: it sends
    /// Start, Stop and GetStatus commands and reports the service's answers and the connection
    /// state through ScoutRadarBroadCastStateHandler.
    /// </summary>
    public class ScoutRadarClient : IMessageHandler
    {
        public static ScoutRadarClient Instance = new ScoutRadarClient();

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly object syncRoot = new object();
        private SocketConnectionHandler connectionHandler;
        private bool connecting;

        /// <summary>
        /// Where the connection service listens (its socket listener's default port on this machine).
        /// </summary>
        public IPEndPoint ServerEndPoint { get; set; } = new IPEndPoint(IPAddress.Loopback, 8888);

        /// <summary>
        /// Set by ScoutRadarClientMessageFactory to the dispatcher that sends over the connection.
        /// </summary>
        public IMessagePublisher MessagePublisher { get; set; }

        public IMessageHandlerDelegate MessageHandlerDelegate { get; set; }

        public event ScoutRadarBroadCastStateDelegate ScoutRadarBroadCastStateHandler;

        /// <summary>
        /// Connects unless already connected. A failure is reported as ConnectionFailed; a restart
        /// asked for while that is reported is ignored, so the caller's poll does the retrying.
        /// </summary>
        public void StartClient()
        {
            lock (syncRoot)
            {
                if (connecting || IsConnected())
                {
                    return;
                }
                connecting = true;
            }
            try
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    socket.Connect(ServerEndPoint);
                }
                catch (SocketException ex)
                {
                    socket.Close();
                    Logger.Debug(string.Format("Cannot connect to the connection service at {0}: {1}", ServerEndPoint, ex.Message));
                    OnStateChanged(ScoutRadarBroadCastState.ConnectionFailed);
                    return;
                }
                var handler = (SocketConnectionHandler)ScoutRadarClientConnectionFactory.Instance.CreateConnectionHandler(new object[] { socket });
                connectionHandler = handler;
                handler.Receive();
                OnStateChanged(ScoutRadarBroadCastState.ConnectionSucceeded);
            }
            finally
            {
                lock (syncRoot)
                {
                    connecting = false;
                }
            }
        }

        public bool IsConnected()
        {
            var handler = connectionHandler;
            return handler != null && !handler.IsClosed() && handler.IsConnected();
        }

        public void StartBroadCasting()
        {
            Send(ScoutRadarConstants.Start);
        }

        public void StopBroadCasting()
        {
            Send(ScoutRadarConstants.Stop);
        }

        public void GetBroadCastingStatus()
        {
            Send(ScoutRadarConstants.GetStatus);
        }

        public void ShutdownClient()
        {
            var handler = connectionHandler;
            connectionHandler = null;
            if (handler != null && !handler.IsClosed())
            {
                handler.CloseConnection();
            }
        }

        private void Send(string command)
        {
            if (!IsConnected())
            {
                Logger.Debug(string.Format("Not connected to the connection service, {0} is not sent", command));
                return;
            }
            MessagePublisher?.Send(new ScoutRadarSimpleCommandMessage(command));
        }

        /// <summary>
        /// The service answers each command with its broadcasting state.
        /// </summary>
        public void MessageArrived(IMessage message)
        {
            var command = (message as ScoutRadarSimpleCommandMessage)?.CommandType;
            switch (command)
            {
                case ScoutRadarConstants.Started:
                    OnStateChanged(ScoutRadarBroadCastState.Started);
                    break;
                case ScoutRadarConstants.Stopped:
                    OnStateChanged(ScoutRadarBroadCastState.Stopped);
                    break;
                case ScoutRadarConstants.FailedToStart:
                    OnStateChanged(ScoutRadarBroadCastState.FailedToStart);
                    break;
                case ScoutRadarConstants.FailedToStop:
                    OnStateChanged(ScoutRadarBroadCastState.FailedToStop);
                    break;
                default:
                    Logger.Debug(string.Format("Unexpected scout radar message {0}", command));
                    break;
            }
        }

        public void MessageEventOccurred(MessageEvent messageEvent)
        {
            // A connection closed by ShutdownClient or replaced by a newer one is not reported.
            if (messageEvent.Type == MessageEvent.MessageChannelClosed && messageEvent.Source == connectionHandler)
            {
                connectionHandler = null;
                OnStateChanged(ScoutRadarBroadCastState.ConnectionClosed);
            }
        }

        private void OnStateChanged(ScoutRadarBroadCastState state)
        {
            ScoutRadarBroadCastStateHandler?.Invoke(state);
        }
    }
}
