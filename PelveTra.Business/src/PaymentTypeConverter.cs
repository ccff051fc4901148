using System.Globalization;
using Microsoft.Maui.Controls;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Shows a transaction type code as display text: "PENDING" becomes "Pending"; a type that is
    /// already display text, such as "Premium Payment", stays as it is.
    /// </summary>
    public class PaymentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string transactionType || string.IsNullOrWhiteSpace(transactionType))
                return string.Empty;

            return transactionType.Any(char.IsLower)
                ? transactionType
                : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(transactionType.ToLowerInvariant());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
