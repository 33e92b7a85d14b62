/*
 * Turns image bytes into an ImageBrush. When the bound value is not a byte array, the image is
 * loaded from DefaultUri instead; BytesToImg decodes the bytes.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ELTENOR.WPFLibrary
{
    public static class BitmapImageExtensions
    {
        /// <summary>
        /// Null bytes give null; otherwise the bytes are wrapped in a MemoryStream, which is set as
        /// StreamSource between BeginInit and EndInit.
        /// </summary>
        public static BitmapImage BytesToImg(this byte[] bmpBytes)
        {
            if (bmpBytes == null)
            {
                return null;
            }
            MemoryStream memStream = new MemoryStream(bmpBytes);
            var img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = memStream;
            img.EndInit();
            return img;
        }
    }

    public class PictureToBrushConverter : IValueConverter
    {
        public Uri DefaultUri { get; set; } = new Uri("pack://application:,,,/ELTENOR.WPFLibrary;component/Resources/Logo-32x32.png", UriKind.Absolute);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var valBytes = value as byte[];
            var img = valBytes == null ? new BitmapImage(DefaultUri) : valBytes.BytesToImg();
            // Uniform stretch keeps the image's aspect ratio inside the brush area, and
            // TileMode.None draws the image once.
            return new ImageBrush() { ImageSource = img, TileMode = TileMode.None, Stretch = Stretch.Uniform };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException("PictureToBrushConverter can only be used OneWay.");
        }
    }
}
