/*
 * Turns a Profile.ProfileType into a Visibility so that the delete button appears only for custom
 * profiles.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Talrerio.Platform.Profiles.FirmwareProfile;

namespace ZalnoBex.SBConV1.ViewModels.KratosDashboard
{
    public class DeleteProfileButtonVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ProfileType; any type other than Custom collapses the
            // button.
            return (Profile.ProfileType)value == Profile.ProfileType.Custom ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
