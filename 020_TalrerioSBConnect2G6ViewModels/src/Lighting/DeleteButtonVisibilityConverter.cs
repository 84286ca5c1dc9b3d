/*
 * One-way multi-binding converter that shows the delete button unless the first value is the
 * factory preset type or the second value's text equals "126".
 */
using System;
using System.Windows;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Utils.Lighting;
using System.Windows.Data;
using System.Globalization;

namespace Talrerio.SBConnect2.G6.ViewModels.Lighting
{
	public class DeleteButtonVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			//To hide the delete button for default presets
			string colorCode = "126";
			// values needs at least two entries, and a null second entry throws here.
			string patt = values[1].ToString();
			if (values[0].Equals(LEDPresetType.PresetTypeFactory) || patt == colorCode)
			{
				return Visibility.Collapsed;
			}

			return Visibility.Visible;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
