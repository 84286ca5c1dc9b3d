/*
 * Pairs a distance unit value with its localized display text, so a list control gets both the
 * value and the text it shows. GetDistUnitViewModels builds a new list on each call, with meter
 * first and feet second. ToString returns the text, so a control with no display template still
 * shows the localized name.
 */
using DistanceUnit = ZalnoBex.UI.Framework.Utils.DistanceUnit;
using ZalnoBex.MB.Utilities;
using ZalnoBex.MB.ViewModels.Calibration;
using System.Collections.Generic;

namespace ZalnoBex.MB.ViewModels.Settings
{
    public class DistanceUnitViewModel
    {
        public DistanceUnit DistUnit { get; }
        public string DistUnitStr { get; }

        public DistanceUnitViewModel(DistanceUnit distUnit, string distUnitStr)
        {
            DistUnit = distUnit;
            DistUnitStr = distUnitStr;
        }

        public static List<DistanceUnitViewModel> GetDistUnitViewModels()
        {
            var distUnitViewModels = new List<DistanceUnitViewModel> {
                new DistanceUnitViewModel(DistanceUnit.Meter, Utility.GetResourceString("resCalibrationMeter")),
                new DistanceUnitViewModel(DistanceUnit.Feet, Utility.GetResourceString("resCalibrationFeet"))
            };
            return distUnitViewModels;
        }

        public override string ToString()
        {
            return DistUnitStr;
        }
    }
}
