/*
 * Shows whether the Scout radar client is connected and broadcasting, and lets the user switch
 * broadcasting on and off. The constructor subscribes to the client's state changes, starts the
 * client, and launches a background loop that restarts it when Wi-Fi is up but the server is not
 * reachable. The user's broadcasting choice is saved by SetBroadcasting and applied again each
 * time a connection succeeds. Start and stop states reported by the client only update the
 * display. Application exit and unhandled exceptions shut the client down.
 */
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using ZalnoBex.MB.Services;
using ZalnoBex.UI.Framework.ViewModels;
using System.Threading.Tasks;
using System.Threading;
using ZalnoBex.MB.Utilities;
using System.Runtime.CompilerServices;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Storage;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class ScoutRadarViewModel : ViewModelBase
    {
        #region Member Variables

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set to false again in the constructor and overwritten by client state reports without
        /// touching the saved preference.
        /// </summary>
        private bool _isBroadCasting = false;
        private bool _isConnected = false;

        public virtual RelayCommand ToggleOnOffCommand { get; set; }

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                if (value != _isConnected)
                {
                    _isConnected = value;
                    RaisePropertyChanged(() => IsConnected);
                }
            }
        }

        public bool IsBroadCasting
        {
            get
            {
                return _isBroadCasting;
            }
            set
            {
                if (_isBroadCasting != value)
                {
                    SetBroadcasting(value);
                }

                // An analytics event is sent on every assignment, including one that leaves the
                // value unchanged.
                if (_isBroadCasting)
                    GoogleAnalyticsTracker.Instance.SendEvent("Scout", "Scout Radar", "On", 0L);
                else
                    GoogleAnalyticsTracker.Instance.SendEvent("Scout", "Scout Radar", "Off", 0L);
            }
        }
        #endregion

        public ScoutRadarViewModel()
        {
            ScoutRadarClient.Instance.ScoutRadarBroadCastStateHandler += OnScoutRadarBroadCastStateChanged;
            ScoutRadarClient.Instance.StartClient();
            ToggleOnOffCommand = new RelayCommand(ToggleOnOffAction);

            _isBroadCasting = false;

            Logger.Debug(string.Format("ScoutRadarViewModel constructor {0}", this._isBroadCasting));


            // Normal exit, an unhandled exception on any thread and one on the UI dispatcher all
            // lead to ShutdownClient.
            Application.Current.Exit += (sender, args) => OnAppShuttingDown(sender, args);
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => OnAppShuttingDown(sender, args);
            Application.Current.DispatcherUnhandledException += (sender, args) => OnAppShuttingDown(sender, args);

            // Loops without end on a thread-pool thread, checking every 2000 ms; IsConnected is
            // true only when both Wi-Fi and the server connection are up, and is set from that
            // thread.
            Task.Run(
                () =>
                {
                    while (true)
                    {
                        bool isWifiConnected = NetworkUtility.IsWifiConnected();
                        bool isServerOnline = ScoutRadarClient.Instance.IsConnected();
                        if (isWifiConnected && !isServerOnline)
                        {
                            ScoutRadarClient.Instance.StartClient();
                        }
                        this.IsConnected = isWifiConnected & isServerOnline;
                        Thread.Sleep(2000);
                    }
                }
                );

        }

        private void ToggleOnOffAction(object parameters)
        {
            SetBroadcasting(!_isBroadCasting);
        }


        /// <summary>
        /// The choice is saved before broadcasting starts or stops, so the next successful
        /// connection restores it.
        /// </summary>
        private void SetBroadcasting(bool broadCasting)
        {
            this._isBroadCasting = broadCasting;
            UserManager.Instance.UserSettingsIO.UpdateScoutRadarBroadcastingPreference(this._isBroadCasting);
            if (_isBroadCasting)
            {
                ScoutRadarClient.Instance.StartBroadCasting();
            }
            else
            {
                ScoutRadarClient.Instance.StopBroadCasting();
            }

            RaisePropertyChanged(() => IsBroadCasting);
        }


        private void OnAppShuttingDown(object sender, EventArgs args)
        {
            ScoutRadarClient.Instance.ShutdownClient();
        }

        /// <summary>
        /// ConnectionSucceeded applies the saved preference. A failed or closed connection marks
        /// the view disconnected and asks the client to start again. Any other state sets
        /// broadcasting to true only for Started, written to the field so the saved preference
        /// stays as it was.
        /// </summary>
        private void OnScoutRadarBroadCastStateChanged(ScoutRadarBroadCastState state)
        {
            if (state == ScoutRadarBroadCastState.ConnectionSucceeded)
            {
                Logger.Debug(String.Format("Connected to connection service successfully, state is {0}", state));

                bool isBroadCastingEnabled = UserManager.Instance.UserSettingsIO.GetScoutRadarBroadcastingPreference();
                if (isBroadCastingEnabled)
                {
                    ScoutRadarClient.Instance.StartBroadCasting();
                }
                else
                {
                    ScoutRadarClient.Instance.StopBroadCasting();
                }

                this.IsConnected = true;
            }
            else if (state == ScoutRadarBroadCastState.ConnectionFailed || state == ScoutRadarBroadCastState.ConnectionClosed)
            {
                this.IsConnected = false;
                Logger.Debug(String.Format("Connection to connection service failed or was closed, state is {0}", state));
                ScoutRadarClient.Instance.StartClient();
            }
            else //Begin, Started and Stopped
            {
                _isBroadCasting = (state == ScoutRadarBroadCastState.Started);
                RaisePropertyChanged(() => IsBroadCasting);
                Logger.Debug(String.Format("state is {0}, broad casting state is {1}", state, _isBroadCasting));
            }


        }

    }//end of class
}
