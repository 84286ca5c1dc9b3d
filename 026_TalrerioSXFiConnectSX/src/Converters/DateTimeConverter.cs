using System;
using System.Globalization;
using System.Windows.Data;

namespace Talrerio.SXFiConnect.SX.Converters
{
    /// <summary>
    /// Shows a date given in Unix milliseconds (as the cloud and the device profile store it) as a
    /// local short date and time.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            var date = DateTimeOffset.FromUnixTimeMilliseconds(System.Convert.ToInt64(value)).LocalDateTime;
            return date.ToString("g", culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
