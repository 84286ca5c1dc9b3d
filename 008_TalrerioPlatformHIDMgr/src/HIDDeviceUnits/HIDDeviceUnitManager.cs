/*
 * Lazily created singleton that plugs HID devices into the generic unit manager. Its
 * CreateDeviceUnits hook builds exactly one HIDDeviceUnit per DeviceId, which opens the device at
 * construction. It also subscribes to the device manager and, on each DeviceAdded event carrying
 * an id, releases existing units for that id.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Units;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;

namespace Talrerio.Platform.HIDMgr.HIDDeviceUnits
{
    public class HIDDeviceUnitManager : DeviceUnitManager<HIDDeviceUnit>
    {
        #region Singleton Instance

        private static HIDDeviceUnitManager instance;
        public static HIDDeviceUnitManager Instance
        {
            get
            {
                return instance ?? (instance = new HIDDeviceUnitManager());
            }
        }

        private HIDDeviceUnitManager()
        {

        }

        #endregion

        #region Overridable Members

        /// <summary>
        /// Building the unit creates and opens the COM control at once; a failure there still
        /// returns a unit, with its control left null.
        /// </summary>
        protected override List<HIDDeviceUnit> CreateDeviceUnits(DeviceId deviceId)
        {
            return new List<HIDDeviceUnit>
            {
                new HIDDeviceUnit(deviceId)
            };
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            DeviceManager.Instance.DeviceEventHandler += OnDeviceEvent;
        }

        /// <summary>
        /// Other event types, and DeviceAdded events with a null id, are ignored.
        /// </summary>
        private void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            if (DeviceEventType.DeviceAdded.Equals(deviceEvent.EventType) && deviceEvent.DeviceId != null)
            {
                ReleaseDeviceUnits(deviceEvent.DeviceId);
            }
        }

        #endregion
    }
}
