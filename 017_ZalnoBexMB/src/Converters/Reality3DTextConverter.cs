/*
 * Picks a label for the Reality3D feature in a multi-binding from its on flag and mode. When the
 * flag is on, the Music, Movie and Game modes each map to their own resource. When it is off, the
 * feature-off text is returned whatever the mode.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using Talrerio.Platform.Devices.Features;
using ZalnoBex.MB.Utilities;

namespace ZalnoBex.MB.Converters
{
    public class Reality3DTextConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is returned until both bound values are set, which keeps the bool and enum
            // casts from failing on UnsetValue.
            if (value[0].Equals(DependencyProperty.UnsetValue) || value[1].Equals(DependencyProperty.UnsetValue)) return null;

            bool isOn = (bool)value[0];
            Reality3DMode mode = (Reality3DMode)value[1];
            
            if (isOn)
            {
                switch (mode)
                {
                    case Reality3DMode.Music:
                        return Application.Current.TryFindResource("resReality3DMusic");
                    case Reality3DMode.Movie:
                        return Application.Current.TryFindResource("resReality3DMovie");
                    case Reality3DMode.Game:
                        return Application.Current.TryFindResource("resReality3DGame");
                    // A mode with no resource of its own is passed through as the raw enum value.
                    default:
                        return value[1];
                }
            }
            else
                return Application.Current.TryFindResource("resFeatureOff");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
