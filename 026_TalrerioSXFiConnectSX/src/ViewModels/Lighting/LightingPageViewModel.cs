/*
 * Supplies the lighting page for a device with the motion patterns it offers and the device's
 * name.
 */
using Talrerio.Platform.Lighting;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.ViewModels.Lighting;
using System;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.SXFiConnect.SX.ViewModels.Lighting
{
    public class LightingPageViewModel : LightingPageBaseViewModel
    {
        /// <summary>
        /// Four patterns in the order listed, each titled by a string resource id.
        /// </summary>
        public override LightingPatternViewModel[] AvailableMotions { get; } =
        {
            new LightingPatternViewModel()
            {
                Type = Pattern.Type.Solo,
                TitleResId = "resStrSolo"
            },
            new LightingPatternViewModel()
            {
                Type = Pattern.Type.Cycle,
                TitleResId = "resStrCycle"
            },
            new LightingPatternViewModel()
            {
                Type = Pattern.Type.Pulsate,
                TitleResId = "resStrLEDMotionPulsate"
            },
            new LightingPatternViewModel()
            {
                Type = Pattern.Type.PeakMeter,
                TitleResId = "resStrLEDMotionPeakMeter"
            }
        };

        public LightingPageViewModel(Talrerio.Platform.Devices.Models.Device device) : base(device)
        {
            // Set after the base constructor has run, so DeviceName is still null while that
            // constructor executes.
            DeviceName = device.DeviceName;
        }

        public string DeviceName { get; private set; }
    }
}
