/*
 * Pairs each DistanceUnit value with its localized display text for a selection list.
 * GetDistUnitViewModels builds new instances, with the text looked up at the moment of the call.
 * ToString returns that text, so the item shows in a list without a template.
 */
using System.Collections.Generic;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Settings
{
    public class DistanceUnitViewModel
    {
        public enum DistanceUnit
        {
            Meter,
            Feet
        };

        public DistanceUnit DistUnit { get; }
        public string DistUnitStr { get; }

        public DistanceUnitViewModel(DistanceUnit distUnit, string distUnitStr)
        {
            DistUnit = distUnit;
            DistUnitStr = distUnitStr;
        }

        /// <summary>
        /// Meter is listed first, then Feet. Calling this again after a language change picks up
        /// the new translations.
        /// </summary>
        public static List<DistanceUnitViewModel> GetDistUnitViewModels()
        {
            return new List<DistanceUnitViewModel>()
            {
                new DistanceUnitViewModel(DistanceUnit.Meter, Utility.GetLocalizedValue<string>("resCalibrationMeter")),
                new DistanceUnitViewModel(DistanceUnit.Feet, Utility.GetLocalizedValue<string>("resCalibrationFeet"))
            };
        }

        public override string ToString()
        {
            return DistUnitStr;
        }
    }
}
