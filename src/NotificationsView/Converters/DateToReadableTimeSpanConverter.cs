using System;
using System.Globalization;
using System.Windows.Data;
using NotificationsView.Resources;

namespace NotificationsView.Converters
{
    /// <summary>
    /// A <see cref="IValueConverter"/> which converts DateTime and Nullable DateTime values to a human readable string.
    /// For example given System.DateTime(2015, 1, 23) and System.DateTime.Now(2015, 1, 25), this converter produces "2 Days Ago"
    /// </summary>
    public class DateToReadableTimeSpanConverter : IValueConverter
    {
        /// <summary>
        /// These are fixed approximations: a month is always 30 days, whatever the calendar says.
        /// </summary>
        private static class Constants
        {
            public const int DaysInAWeek = 7;
            public const int DaysInAMonth = 30;
        }

        /// <summary>
        /// Converts a System.DateTime instance to a readable string, such as Today, 2 Days Agoo or 2 Weeks Ago.
        /// Will return an empty string if not valid data is provided.
        /// </summary>
        /// <param name="value">The System.DateTime instance to convert to text.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">The culture of the UI.</param>
        /// <returns>The readable string for the value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            if (value != null)
            {
                var dateValue = (value as DateTime?);
                // Values that are not a DateTime, and DateTime.MinValue, give an empty string.
                if (dateValue != null && dateValue.Value != DateTime.MinValue)
                {
                    var totalDays = DateTime.Now.Subtract(dateValue.Value).TotalDays;
                    // Math.Round rounds to the nearest day, with ties going to the even number.
                    // For example, 11 hours rounds to 0 (Today), 23 hours rounds to 1, and 2.5
                    // days rounds to 2.
                    var elapsedDays = (int)Math.Round(totalDays);

                    // Future dates give negative days, so they are also shown as Today.
                    if (elapsedDays < 1)
                    {
                        result = NotificationsView_Resources.DateFormat_Today;
                    }
                    else if (elapsedDays == 1)
                    {
                        result = NotificationsView_Resources.DateFormat_OneDayAgo;
                    }
                    else if (elapsedDays < Constants.DaysInAWeek)
                    {
                        result = string.Format(NotificationsView_Resources.DateFormat_MultipleDaysAgo, elapsedDays);
                    }
                    else if (elapsedDays >= Constants.DaysInAWeek && elapsedDays <= Constants.DaysInAMonth)
                    {
                        // Integer division: 7–13 days gives 1 week, 14–20 gives 2, 21–27 gives 3,
                        // and 28–30 gives 4.
                        var resultAsWeeks = elapsedDays / Constants.DaysInAWeek;
                        // The singular resource still receives the count as its format argument.
                        if (resultAsWeeks < 2)
                        {
                            result = string.Format(NotificationsView_Resources.DateFormat_OneWeekAgo, resultAsWeeks);
                        }
                        else
                        {
                            result = string.Format(NotificationsView_Resources.DateFormat_MultipleWeeksAgo, resultAsWeeks);
                        }
                    }
                    else if (elapsedDays > Constants.DaysInAMonth)
                    {
                        // 31–59 days gives 1 month and 60–89 gives 2. There is no larger unit, so
                        // 400 days reads as 13 months.
                        var resultAsMonths = elapsedDays / Constants.DaysInAMonth;
                        if (resultAsMonths < 2)
                        {
                            result = string.Format(NotificationsView_Resources.DateFormat_OneMonthAgo, resultAsMonths);
                        }
                        else
                        {
                            result = string.Format(NotificationsView_Resources.DateFormat_MultipleMonthsAgo, resultAsMonths);
                        }
                    }
                }
            }
            else
            {
                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Not Used.  Will throw an exception.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("DateToReadableTimeSpanConverter:ConvertBack()");
        }
    }
}
