using System;
using System.Linq;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Units;

namespace ZalnoBex.UI.Framework.ViewModels.CDC
{
    /// <summary>
    /// Product view model of a device driven over its CDC connection: the connected layout is built
    /// while the connection is open, the disconnected one while it is closed.
    /// </summary>
    public abstract class CDCProductViewModel : ProductViewModel
    {
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        private CDCConnection cdcConnection;
        private CDCViewModelState state = CDCViewModelState.Uninitialized;

        public CDCProductViewModel(Device device) : base(device)
        {
        }

        protected abstract void InitializeCDCConnected();

        protected abstract void InitializeCDCDisconnected();

        /// <summary>
        /// Follows the device's CDC connection. With initialize true the layout for the current
        /// state is built now; otherwise the caller has built it and only later changes rebuild it.
        /// </summary>
        protected void RegisterCDCConnectionState(bool initialize)
        {
            cdcConnection = CDCConnection.Manager.Instance.GetDeviceUnits(device).FirstOrDefault();
            if (cdcConnection != null)
            {
                cdcConnection.DeviceUnitStateChangedHandler += OnCDCConnectionStateChanged;
            }

            var current = cdcConnection != null ? CDCViewModelState.Online : CDCViewModelState.Offline;
            if (initialize)
            {
                ApplyState(current);
            }
            else
            {
                state = current;
            }
        }

        private void OnCDCConnectionStateChanged(DeviceUnitState deviceUnitState)
        {
            var newState = deviceUnitState == DeviceUnitState.DeviceUnitAdded ? CDCViewModelState.Online : CDCViewModelState.Offline;
            mainThreadDispatcher.BeginInvoke(new Action(() => ApplyState(newState)));
        }

        private void ApplyState(CDCViewModelState newState)
        {
            if (newState == state)
            {
                return;
            }
            state = newState;
            if (state == CDCViewModelState.Online)
            {
                InitializeCDCConnected();
            }
            else
            {
                InitializeCDCDisconnected();
            }
        }

        public override void Cleanup()
        {
            if (cdcConnection != null)
            {
                cdcConnection.DeviceUnitStateChangedHandler -= OnCDCConnectionStateChanged;
            }
            base.Cleanup();
        }
    }
}
