/*
 * Keeps a single shared instance, reached through Instance, that records the local time of its
 * most recent Update call.
 */
using System;

namespace Talrerio.SXFiConnect.DeviceLibrary
{
    public class ApplicationUpdater
    {
        public static readonly ApplicationUpdater Instance = new ApplicationUpdater();

        public DateTime LastUpdatedTime { get; private set; }

        private ApplicationUpdater()
        {
        }

        public void Update()
        {
            LastUpdatedTime = DateTime.Now;
        }
    }
}
