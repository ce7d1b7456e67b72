using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NotificationsView.Converters
{
    /// <summary>
    /// A <see cref="IValueConverter"/> which converts a DateTime value to Visibility based on it's proximity to the current date.
    /// </summary>
    public class DateProximityToVisibilityConverter : IValueConverter
    {        
        /// <summary>
        /// Converts a System.DateTime object to Visibility based on it's proximity.
        /// </summary>
        /// <param name="value">The System.DateTime to evaluate for proximity.</param>
        /// <param name="targetType">We only return Visibility objects.</param>
        /// <param name="parameter">The threshold parameter for our proximity evaluation.</param>
        /// <param name="culture">The culture for evaluation.<see cref="System.Globalization.CultureInfo"/></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                var proximityThreshold = 7;   //Default to 7 days since most user wants to see things in the last week
                if (parameter != null)
                {
                     int threshold;
                     // The parameter is parsed with the invariant culture, so "14" reads the same
                     // under every UI culture. A parameter that is not an integer keeps the 7-day
                     // default.
                     if(int.TryParse(System.Convert.ToString(parameter, CultureInfo.InvariantCulture), out threshold))
                     {
                         proximityThreshold = threshold;
                     }
                }

                var dateValue = (value as DateTime?);
                // Null, values that are not a DateTime, and DateTime.MinValue all stay Collapsed.
                if (dateValue != null && dateValue.Value != DateTime.MinValue)
                {
                    var totalDays = DateTime.Now.Subtract(dateValue.Value).TotalDays;
                    // The age is rounded to the nearest whole day. With the default threshold of
                    // 7, an age of 7.4 days rounds to 7 and stays visible, while 7.6 days rounds
                    // to 8 and is hidden.
                    var elapsedDays = (int)Math.Round(totalDays);

                    // The threshold is inclusive. A future date gives zero or fewer days, so it
                    // shows whenever the threshold is not negative.
                    if (elapsedDays > proximityThreshold)
                    {
                        result = Visibility.Collapsed;
                    }
                    else
                    {
                        result = Visibility.Visible;
                    }
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
