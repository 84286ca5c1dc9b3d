/*
 * Turns a product id and a name into the OEM logo image for a multi-binding. The id becomes four
 * upper-case hex digits plus ".png", and the file is looked up under OEM\Logo in the folder that
 * DeploymentUtils returns for the name in the second binding value. An unset binding value or a
 * missing file yields null, so the target shows no image. Converting back returns null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ZalnoBex.UI.Framework.Utils;


namespace Talrerio.SXFiConnect.SX.Converters
{
    public class FindOEMImage : IMultiValueConverter
    {
        private const string FILE_EXTENSION = ".png";
        private const string OEM = "OEM";
        private const string LOGO = "Logo";


        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value[0].Equals(DependencyProperty.UnsetValue) || value[1].Equals(DependencyProperty.UnsetValue))
            {
                return null;
            }

            string path = DeploymentUtils.GetProductFolder((string)value[1]);
            Int16 productid = (Int16)value[0];
            // Example: an id of 42 gives "002A.png"; because the value is a signed 16-bit number,
            // -1 gives "FFFF.png".
            string fileName = productid.ToString("X4") + FILE_EXTENSION;
            var imgPath = Path.Combine(path, OEM, LOGO, fileName);
            if (File.Exists(imgPath))
            {
                return new BitmapImage(new Uri(imgPath));
            }
            else
            {
                return null;
            }


        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
