/*
 * Converts between a SolidColorBrush and its Color for bindings that need the other type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace NotificationsView.Converters
{
    class BrushToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other brush, such as a gradient, or null yields Transparent rather than failing.
            Color colorToConvert = Colors.Transparent;
            if (value != null && value is SolidColorBrush)
            {
                var brushToConvert = (SolidColorBrush)value;
                colorToConvert = brushToConvert.Color;
            }

            return colorToConvert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a Color returns null, so the target gets no brush.
            SolidColorBrush convertedBrush = null;
            if (value != null && value is Color)
            {
                var colorToConvert = (Color)value;
                convertedBrush = new SolidColorBrush(colorToConvert);
            }

            return convertedBrush;
        }
    }
}
