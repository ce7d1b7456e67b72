/*
 * Maps a boolean-like binding value to Visible or to a hidden state and back. IsReversed flips the
 * logic, and UseHidden picks Hidden over Collapsed for the off state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NotificationsView.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        private bool isReversed;
        private bool useHidden;

        /// <summary>
        /// The parameterless constructor lets XAML create the converter and then set the two
        /// properties.
        /// </summary>
        public BooleanToVisibilityConverter()
        { }

        public BooleanToVisibilityConverter(bool isReversed, bool useHidden)
        {
            this.isReversed = isReversed;
            this.useHidden = useHidden;
        }

        public bool IsReversed
        {
            get { return isReversed; }
            set { isReversed = value; }
        }

        public bool UseHidden
        {
            get { return useHidden; }
            set { useHidden = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // use the convert base as a stating point, if it doesn't fit our rules then change it accordingly
            var baseBool = System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);

            // ToBoolean above accepts bool, "True"/"False" text and numbers (non-zero is true),
            // treats null as false and throws on other strings. Example: with IsReversed and
            // UseHidden both set, a true value becomes false and yields Hidden.
            if (IsReversed)
            {
                baseBool = !baseBool;
            }

            if (baseBool)
            {
                return Visibility.Visible;
            }
            else
            {
                return UseHidden ? Visibility.Hidden : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Visibility))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            var visibility = (Visibility)value;
            // Hidden and Collapsed both map to false, so a round trip cannot tell which one was
            // set.
            var baseValue = visibility == Visibility.Visible;

            if (IsReversed)
            {
                baseValue = !baseValue;
            }

            return baseValue;
        }
    }
}
