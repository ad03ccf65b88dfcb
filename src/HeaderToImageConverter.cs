/*
 * Converts a string to an image for WPF bindings, picking a pack resource from the application
 * assembly by whether the string contains the platform's directory separator; ConvertBack always
 * throws.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.IO;
using System.Windows.Media.Imaging;

namespace AutoCAD_Scripter {
    [ValueConversion(typeof(string), typeof(bool))]
    public class HeaderToImageConverter: IValueConverter {
        public static HeaderToImageConverter Instance = new HeaderToImageConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            Uri uri;
            BitmapImage bmp;

            // On Windows "C:\" contains the separator and maps to diskdrive.png, while a bare name
            // such as "Docs" falls through to folder.png; a null or non-string value throws here.
            if ((value as string).Contains(Path.DirectorySeparatorChar)) {
                uri = new Uri("pack://application:,,,/img/diskdrive.png");
                bmp = new BitmapImage(uri);
                return bmp;
            }

            // The file is a directory            
            uri = new Uri("pack://application:,,,/img/folder.png");
            bmp = new BitmapImage(uri);
            return bmp;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException("Cannot convert back");
        }

        #endregion
    }
}
