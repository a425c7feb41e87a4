/*
 * A multi-binding converter that turns a width and a height into a Rect anchored at the origin. It
 * works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.Console.Chrome.Converters
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi")]
    public class WidthAndHeightToRectMultiValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be boxed doubles, with width first and height second, or the
            // unboxing cast throws. For 80 and 20 the result is Rect(0, 0, 80, 20).
            double width = (double)values[0];
            double height = (double)values[1];
            
            return new Rect(0, 0, width, height);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must be one
            // way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
