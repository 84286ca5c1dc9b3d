using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Globalization;

namespace Fentetia.Pcee.Selector.Controls
{
    /// <summary>
    /// Chooses the popup background size from an item count.
    /// </summary>
    public class BackgroundProfilesConverter : IValueConverter
    {
        /// <summary>
        /// An instance of a BackgroundProfilesConverter for use in XAML.
        /// </summary>
        public static BackgroundProfilesConverter Instance = new BackgroundProfilesConverter();

        /// <summary>
        /// Convert an integer count to the URI of a background image.
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The type of the target</param>
        /// <param name="parameter">Conversion parameters</param>
        /// <param name="culture">The current culture</param>
        /// <returns>Url to a background image.</returns>
        public object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                int count = (int)value;

				// Above 3 gives large, 1 to 3 gives medium, and 0, negatives or non-int values
				// give small. For example 4 gives Large and 2 gives Medium.
				if (count > 3)
				{
					return "/Resources/Background_Large.png";
				}
				else if (count > 0)
                {
                    return "/Resources/Background_Medium.png";
                }
            }
            return "/Resources/Background_Small.png";
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value to convert back</param>
        /// <param name="targetType">The type of the target</param>
        /// <param name="parameter">Conversion parameters</param>
        /// <param name="culture">The current culture</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
