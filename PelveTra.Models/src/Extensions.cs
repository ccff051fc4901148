/*
 * Turns decimals into en-US currency text and eight-digit year-month-day strings into display
 * dates.
 */
using System.Globalization;

namespace PelveTra.Models;

public static class Extensions
{
    public static string ToAmountFormatInModel(this decimal inputAmount, int negativePattern = 1)
    {
        // Works on a private en-US copy, so the pattern change affects only this call.
        CultureInfo culture = (CultureInfo)new CultureInfo("en-US").Clone();
        // Pattern 1, the default, gives -$1,234.50 for -1234.5; pattern 0 gives ($1,234.50).
        culture.NumberFormat.CurrencyNegativePattern = negativePattern;
        return string.Format(culture, "{0:c}", inputAmount);
    }

    public static string ToDateFormatInModel(this string? date, char separator = '/')
    {
        try
        {
            if (string.IsNullOrWhiteSpace(date))
                return string.Empty;
            else
            {
                date = date.Trim();
                // Longer strings, or any containing P or W, pass through unchanged.
                if (date.Length > 8 || date.IndexOf("P", StringComparison.CurrentCulture) >= 0 || date.IndexOf("W", StringComparison.CurrentCulture) >= 0)
                    return date;
                if (date == "00000000")
                    return string.Empty;
                if (date == "99999999")
                    return "PAID UP";
                if (date.ToCharArray().All(char.IsDigit) == false)
                    return "-";
                // Year-month-day digits become month, day, year: 12345678 gives 56/78/1234.
                return date.Substring(4, 2) + separator + date.Substring(6, 2) + separator + date.Substring(0, 4);
            }
        }
        catch (ArgumentOutOfRangeException)
        {
            // An all-digit string shorter than eight fails the substring step, so 1234 returns
            // 1234_AOR.
            return date + "_AOR";
        }
        catch (Exception)
        {
            return date + "_E";
        }

    }
}
