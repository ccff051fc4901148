using System.Globalization;

namespace PelveTra.Converters
{
    /// <summary>
    /// True when the value is a text that is not blank (resource key StringToBoolean), so an
    /// element shows only while its text is set.
    /// </summary>
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
