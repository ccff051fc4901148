/*
 * Formats bound amounts for display. Numbers and numeric strings are formatted; everything else
 * passes through as text.
 */
using System.Globalization;
using PelveTra.Utilities;

namespace PelveTra.Converters
{
    /// <summary>
    /// Shows an amount as dollars, e.g. 1234.5 as "$1,234.50" (resource key AmountFormatter).
    /// </summary>
    public class AmountFormatterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null shows as empty, not as a zero amount.
            if (value is null)
                return string.Empty;

            // The value goes through invariant text first, so both 1234.5 and "1,234.5" parse.
            // Text that does not parse, such as "N/A", is shown unchanged.
            return decimal.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal amount)
                ? amount.ToAmountFormat()
                : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way only.
            throw new NotSupportedException();
        }
    }
}
