/*
 * The unit a slider value is shown with: none, percentage, Hz, dB, PlusdB or degree. CTSliderNone
 * is 0, so an unset field means no unit.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Talrerio.Platform.Lighting;

namespace ZalnoBex.UI.Framework.Converters
{
    public enum CTSliderValueType
    {
        CTSliderNone = 0,
        CTSliderValuePercentage,
        CTSliderValueHz,
        CTSliderValuedB,
        CTSliderValuePlusdB,
        CTSliderValueDegree
    }
}
