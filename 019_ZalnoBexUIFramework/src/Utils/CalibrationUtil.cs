/*
 * Calibration constants for speaker distance and delay, plus enums for the device state the
 * calibration page switches on and for the distance unit.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.Settings;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Windows;

namespace ZalnoBex.UI.Framework.Utils
{
    public static class CalibrationConstants
    {
        /// <summary>
        /// One meter is 3.28084 feet, so the 2.0 m maximum shows as about 6.56 ft.
        /// </summary>
        public const float MeterToFeet = 3.28084f;

        public const float SoundOfSpeed = 340.29f;
        public const float CalibrationDistanceMin = 0.3f;
        public const float CalibrationDistanceMax = 2.0f;
        /// <summary>
        /// A delay is the distance divided by the speed of sound, in seconds: 0.3 m gives about
        /// 0.00088 s, 2.0 m about 0.0059 s, and the 0.7 m default about 0.0021 s.
        /// </summary>
        public const float CalibrationDelayMin = CalibrationDistanceMin / SoundOfSpeed;
        public const float CalibrationDelayMax = CalibrationDistanceMax / SoundOfSpeed;
        public const float CalibrationDelayDefault = 0.7f / SoundOfSpeed;
        public const float CalibrationLevelDefault = 0.0f;
    }

    /// <summary>
    /// Determines the device state in our application.
    /// Calibration page will reference this property to switch range picker.
    /// </summary>
    public enum DeviceState
    {
        EQ1,
        EQ2,
        EQ3,
        SXFIEQON,
        SXFIEQOFF,
        Direct,
    };

    /// <summary>
    /// Determines the distance units.
    /// </summary>
    public enum DistanceUnit
    {
        Meter = 0,
        Feet = 1,
    };
}
