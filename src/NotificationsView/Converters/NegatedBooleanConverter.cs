using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NotificationsView.Converters
{
    /// <summary>
    /// Inverts a Binding bool value
    /// </summary>
    public class NegatedBooleanConverter : IValueConverter
    {
        public NegatedBooleanConverter()
        { }

        /// <summary>
        /// Given a convertible object, return it's inverted value (ex. false returns true)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean turns null into false, so null comes back as true. Numbers are
            // true when non-zero. Strings must be "True" or "False" in any case; any other string,
            // such as "yes", throws a FormatException.
            var baseValue = System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            return !baseValue;
        }

        /// <summary>
        /// Given a convertible object, return it's inverted value (ex. false returns true)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This applies the same negation as Convert, so a two-way binding round-trips the
            // value.
            var baseValue = System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            return !baseValue;
        }
    }
}
