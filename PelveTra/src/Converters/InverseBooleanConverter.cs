using System.Globalization;

namespace PelveTra.Converters
{
    /// <summary>
    /// Turns true into false and false into true, both ways (resource key InverseBoolean).
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not true;
        }
    }
}
