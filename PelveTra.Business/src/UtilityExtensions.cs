using System.Globalization;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Extension methods shared by the managers, view models and views.
    /// </summary>
    public static class UtilityExtensions
    {
        #region Private Members

        private static readonly CultureInfo UsCulture = new("en-US");

        /// <summary>
        /// Formats the API and the screens send dates in (tried before the culture's own).
        /// </summary>
        private static readonly string[] DateFormats =
        [
            "yyyyMMdd", "MM/dd/yyyy", "M/d/yyyy", "MM/dd/yy", "MM-dd-yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss",
            "dd-MMM-yyyy", "dd MMM, yyyy", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy hh:mm:ss tt", "M/d/yyyy h:mm:ss tt"
        ];

        private static readonly IAesEncryptionService EncryptionService = new AesEncryptionService();

        /// <summary>
        /// Copies every property by its own name, including those the wire format leaves out.
        /// </summary>
        private static readonly JsonSerializerSettings CloneSettings = new()
        {
            ContractResolver = new CloneContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        #endregion

        #region Collections

        /// <summary>
        /// Whether the collection holds an item; with checkFirstItem its first item must also not
        /// be null.
        /// </summary>
        public static bool HasValidItem<T>(this IEnumerable<T> items, bool checkFirstItem = false)
        {
            if (items is null || !items.Any())
            {
                return false;
            }

            return !checkFirstItem || items.First() is not null;
        }

        /// <summary>
        /// Deep copy through JSON. A deferred query (e.g. a Where) is run and its items copied into
        /// a list, so the copy no longer depends on its source.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            if (source is null)
            {
                return default;
            }

            var json = JsonConvert.SerializeObject(source, CloneSettings);
            return JsonConvert.DeserializeObject<T>(json, CloneSettings);
        }

        #endregion

        #region Dates

        /// <summary>
        /// Reads a date (and time) in any of the formats the app meets: "yyyyMMdd", "MM/dd/yyyy",
        /// DateTime.ToString() output and others; DateTime.MinValue when it is none.
        /// </summary>
        public static DateTime ToDate(this string date)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return DateTime.MinValue;
            }

            date = date.Trim();
            if (DateTime.TryParseExact(date, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result)
                || DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(date, UsCulture, DateTimeStyles.None, out result))
            {
                return result;
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Reads a date and time, as <see cref="ToDate(string)"/>; DateTime.MinValue when it is none.
        /// </summary>
        public static DateTime ToDateTime(this string dateTime)
        {
            return dateTime.ToDate();
        }

        /// <summary>
        /// Formats a date text (e.g. "20240315" or "03/15/2024") for display, "MM/dd/yyyy" unless
        /// told otherwise. "99999999" shows "PAID UP"; text that is no date is returned as it is,
        /// so formatting twice gives the same text.
        /// </summary>
        /// <param name="date">date text</param>
        /// <param name="format">display format</param>
        /// <param name="separator">separator between the parts of the date</param>
        public static string ToDateFormat(this string date, string format = "MM/dd/yyyy", char separator = '/')
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return string.Empty;
            }

            date = date.Trim();
            if (date == "99999999")
            {
                return "PAID UP";
            }

            var value = date.ToDate();
            if (value == DateTime.MinValue)
            {
                return date;
            }

            var formatted = value.ToString(format, CultureInfo.InvariantCulture);
            return separator == '/' ? formatted : formatted.Replace('/', separator);
        }

        /// <summary>
        /// Formats a date with the format, in invariant culture.
        /// </summary>
        public static string ToDateString(this DateTime date, string format)
        {
            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a local (or UTC) time to US Eastern time.
        /// </summary>
        public static DateTime ToESTDateTime(this DateTime dateTime)
        {
            TimeZoneInfo easternZone;
            try
            {
                easternZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
            }
            catch (TimeZoneNotFoundException)
            {
                easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            }

            return TimeZoneInfo.ConvertTime(dateTime, easternZone);
        }

        #endregion

        #region Amounts

        /// <summary>
        /// Formats an amount as US dollars, e.g. "$1,234.50" ("-$1,234.50" when negative).
        /// </summary>
        /// <param name="amount">amount</param>
        /// <param name="showDecimals">whether the cents are shown; false gives "$1,235"</param>
        public static string ToAmountFormat(this decimal amount, bool showDecimals = true)
        {
            var culture = (CultureInfo)UsCulture.Clone();
            culture.NumberFormat.CurrencyNegativePattern = 1;
            return amount.ToString(showDecimals ? "C2" : "C0", culture);
        }

        #endregion

        #region Text

        /// <summary>
        /// Capitalises each word, e.g. "JOHN SMITH" as "John Smith"; null stays null.
        /// </summary>
        public static string ToPascalCase(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            return UsCulture.TextInfo.ToTitleCase(text.Trim().ToLower(UsCulture));
        }

        /// <summary>
        /// Removes every character but letters, digits, '.' and ',' (and blanks, unless trimSpaces),
        /// e.g. "$1,234.50" gives "1,234.50".
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="trimSpaces">whether blanks are removed too</param>
        /// <param name="allowEmpty">whether an empty result may be returned; otherwise it is "0"</param>
        public static string TrimSpecialCharacters(this string text, bool trimSpaces = false, bool allowEmpty = true)
        {
            var builder = new StringBuilder();
            foreach (var character in text ?? string.Empty)
            {
                if (char.IsLetterOrDigit(character) || character == '.' || character == ',' || (!trimSpaces && character == ' '))
                {
                    builder.Append(character);
                }
            }

            var result = builder.ToString();
            return result.Length == 0 && !allowEmpty ? "0" : result;
        }

        /// <summary>
        /// Formats the digits of a phone number as "###-###-####" while they are typed, e.g.
        /// "5551234" gives "555-123-4".
        /// </summary>
        public static string ToPhoneNumberFormat(this string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return phoneNumber;
            }

            var digits = new string(phoneNumber.Where(char.IsDigit).Take(10).ToArray());
            if (digits.Length <= 3)
            {
                return digits;
            }

            return digits.Length <= 6
                ? digits[..3] + "-" + digits[3..]
                : digits[..3] + "-" + digits[3..6] + "-" + digits[6..];
        }

        /// <summary>
        /// Encrypts a text for the API (AES, Base64).
        /// </summary>
        public static string Encrypt(this string plainText)
        {
            return EncryptionService.Encrypt(plainText);
        }

        /// <summary>
        /// Decrypts a text that the API sent encrypted.
        /// </summary>
        public static string Decrypt(this string cipherText)
        {
            return EncryptionService.Decrypt(cipherText);
        }

        #endregion

        #region Logging

        /// <summary>
        /// Logs the exception with the app's log service.
        /// </summary>
        public static void LogError(this Exception exception, bool trackUnderUserActivity = false)
        {
            DependencyProvider.Instance.GetInstance<IAppLogService>()?.LogError(exception, trackUnderUserActivity);
        }

        #endregion

        #region Clone contract

        /// <summary>
        /// Names each settable property by its own name and serializes it whatever its attributes
        /// say, so that a clone keeps the values that the wire format leaves out.
        /// </summary>
        private sealed class CloneContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                if (property.Writable)
                {
                    property.Ignored = false;
                    property.ShouldSerialize = null;
                    property.ShouldDeserialize = null;
                }
                else
                {
                    // A computed value is worked out again by the copy.
                    property.Ignored = true;
                }

                return property;
            }
        }

        #endregion
    }
}
