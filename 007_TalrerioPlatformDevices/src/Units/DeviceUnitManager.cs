/*
 * Keeps a cache of device units of type T, looked up by DeviceId and created through the derived
 * class's CreateDeviceUnits when none are cached. Units are closed per id through
 * ReleaseDeviceUnits, or all together when the application or process exits, which the constructor
 * hooks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using System.Windows;
using System.Windows.Threading;

namespace Talrerio.Platform.Devices.Units
{
    public abstract class DeviceUnitManager<T> where T:IDeviceUnit
    {
        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cache shared by lookup, creation and release; several units may share one DeviceId.
        /// </summary>
        protected List<T> deviceUnits;

        public DeviceUnitManager()
        {
            deviceUnits = new List<T>();
            // RegisterEvents is virtual and runs from the base constructor, so an override runs
            // before the derived constructor body.
            RegisterEvents();
        }

        /// <summary>
        /// Read once at construction; null when there is no WPF Application.
        /// </summary>
        public Dispatcher dispatcher = Application.Current?.Dispatcher;

        protected abstract List<T> CreateDeviceUnits(DeviceId id);

        /// <summary>
        /// Hooks Application.Exit when a WPF Application exists, otherwise AppDomain.ProcessExit,
        /// so exactly one of them triggers the release.
        /// </summary>
        protected virtual void RegisterEvents()
        {
            if(Application.Current != null)
            {
                Application.Current.Exit += ProcessExit;
            }
            else
            {
                AppDomain.CurrentDomain.ProcessExit += ProcessExit;
            }

        }

        public virtual List<T> GetDeviceUnits(DeviceId id)
        {
            Logger.Debug(String.Format("GetDeviceUnits DeviceId:{0}", id));
            List<T> r = FindDeviceUnits(id);

            if(!r.Any())
            {
                Logger.Debug("Not found, create");
                // An empty result is not cached, so the next call for the same id tries to create
                // again.
                r = CreateDeviceUnits(id);

                if (r.Any())
                    deviceUnits.AddRange(r);
            }

            Logger.Debug(String.Format("Return {0}", r));
            return r;
        }

        public virtual List<T> GetDeviceUnits(Device device)
        {
            DeviceId id = new DeviceId(device);
            return GetDeviceUnits(id);
        }

        /// <summary>
        /// FindAll returns a separate list, so removing from deviceUnits inside the loop does not
        /// disturb the iteration; each unit leaves the cache before it is closed.
        /// </summary>
        public virtual void ReleaseDeviceUnits(DeviceId id)
        {
            List<T> releasing = FindDeviceUnits(id);

            foreach (var unit in releasing)
            {
                deviceUnits.Remove(unit);
                unit.Close();
            }
        }

        /// <summary>
        /// Exceptions are logged rather than rethrown, so nothing escapes the exit handler; the
        /// first exception from Close ends the loop.
        /// </summary>
        protected virtual void ProcessExit(object sender, EventArgs e)
        {
            try
            {
                ReleaseAllDevices();
            }
            catch(Exception ex)
            {
                Logger.Error(String.Format("ProcessExit {0}", ex));
            }
        }

        void ReleaseAllDevices()
        {
            foreach (var unit in deviceUnits)
            {
                unit.Close();
            }
        }

        protected virtual List<T> FindDeviceUnits(DeviceId id)
        {
            Logger.Debug(String.Format("FindDeviceUnits {0}", id));
            foreach (var unit in deviceUnits)
            {
                Logger.Debug(String.Format("Existing Id {0}", unit.DeviceId));
            }

            // Matches with DeviceId.Equals, so separately built ids for the same device match only
            // if that Equals compares by value.
            return deviceUnits.FindAll(p => p.DeviceId.Equals(id));
        }
    }
}
