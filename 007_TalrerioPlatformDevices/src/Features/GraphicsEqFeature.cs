/*
 * Toggleable feature, disabled by default, exposing a fixed table of ten EQ band values from 31 to
 * 16000, shared by every instance.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System;
using log4net;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class GraphicsEqFeature :BasicToggleableFeature
    {
        private static readonly Int32[] EqBandFrequecies = { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };

        public GraphicsEqFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault = false) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// Returns the shared static array itself, so a caller that changes an element changes it
        /// for all instances.
        /// </summary>
        public virtual int[] GetEqBandFrequencies()
        {
            return EqBandFrequecies;
        }

        public virtual int GetEqBandCount()
        {
            return EqBandFrequecies.Length;
        }
        
        /// <summary>
        /// Valid indexes are 0 to 9; any other index throws IndexOutOfRangeException.
        /// </summary>
        public virtual int GetEqBandFrequency(int index)
        {
            return EqBandFrequecies[index];
        }
    }
}
