using System.Net;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Storage;
using PelveTra.Models;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Helpers shared by the managers, view models and views.
    /// </summary>
    public static class Helpers
    {
        #region Private Members

        /// <summary>
        /// Folder under the app data folder where the platform keeps downloaded PDF files.
        /// </summary>
        private const string PDF_FOLDER_NAME = "PdfDocs";

        /// <summary>
        /// Payments a year of each payment frequency.
        /// </summary>
        private static readonly Dictionary<string, string> PaymentFrequencies = new()
        {
            { "12", "Monthly" },
            { "4", "Quarterly" },
            { "2", "Semi-Annualy" },
            { "1", "Annual" },
            { "24", "Semi-Monthly" },
            { "26", "Semi-Weekly" }
        };

        /// <summary>
        /// Font files of the font aliases that MauiProgram registers.
        /// </summary>
        private static readonly Dictionary<string, string> FontFiles = new()
        {
            { "OSRegular", "OpenSans-Regular.ttf" },
            { "OSSemibold", "OpenSans-Semibold.ttf" },
            { "OSItalic", "OpenSans-Italic.ttf" }
        };

        private static readonly Random random = new();

        #endregion

        #region App

        /// <summary>
        /// Gets the version of the app, e.g. "5.2".
        /// </summary>
        public static string GetAppBuildVersion()
        {
            return AppInfo.Current.VersionString;
        }

        /// <summary>
        /// Gets the build number of the app.
        /// </summary>
        public static string GetAppBuildNumber()
        {
            return AppInfo.Current.BuildString;
        }

        /// <summary>
        /// Whether the caller runs on the main (UI) thread.
        /// </summary>
        public static bool IsMainThread()
        {
            return MainThread.IsMainThread;
        }

        /// <summary>
        /// Gets the font file of a font alias (asAsset) or the alias itself.
        /// </summary>
        /// <param name="fontFamily">font alias, e.g. "OSRegular"</param>
        /// <param name="asAsset">whether the file name of the asset is wanted</param>
        public static string GetFontName(string fontFamily, bool asAsset)
        {
            if (string.IsNullOrWhiteSpace(fontFamily))
            {
                fontFamily = "OSRegular";
            }

            return asAsset && FontFiles.TryGetValue(fontFamily, out var fileName) ? fileName : fontFamily;
        }

        #endregion

        #region Device

        /// <summary>
        /// Opens the dialler with the number.
        /// </summary>
        public static void MakePhoneCall(string phoneNumber)
        {
            try
            {
                if (PhoneDialer.Default.IsSupported)
                {
                    PhoneDialer.Default.Open(phoneNumber);
                }
            }
            catch (Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Opens the mail app with a new e-mail.
        /// </summary>
        public static async void SendEmail(string to, string subject, string body)
        {
            try
            {
                if (Email.Default.IsComposeSupported)
                {
                    await Email.Default.ComposeAsync(new EmailMessage(subject, body, to));
                }
            }
            catch (Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Deletes the PDF files downloaded in this session (at logout).
        /// </summary>
        public static void RemovePdfFiles()
        {
            try
            {
                var folder = Path.Combine(FileSystem.AppDataDirectory, PDF_FOLDER_NAME);
                if (!Directory.Exists(folder))
                {
                    return;
                }

                foreach (var file in Directory.GetFiles(folder))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                ex.LogError();
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// Reads the query string of a URL (deep link) into a dictionary; keys keep their case.
        /// </summary>
        /// <param name="url">URL, e.g. "app://open?SectionName=Payments&amp;PolicyNumber=123"</param>
        public static Dictionary<string, string> ExtractParametersFromQueryString(string url)
        {
            var parameters = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(url) || !url.Contains('?'))
            {
                return parameters;
            }

            var query = url[(url.IndexOf('?') + 1)..];
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(index < 0 ? pair : pair[..index]);
                parameters[key] = index < 0 ? string.Empty : WebUtility.UrlDecode(pair[(index + 1)..]);
            }

            return parameters;
        }

        /// <summary>
        /// Whether the URL is a PDF document.
        /// </summary>
        public static bool IsPdfUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            var path = url.Split('?', '#')[0];
            return path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Masks an account number but for its last four characters, e.g. "****6789".
        /// </summary>
        public static string MaskAccountNumber(string accountNumber)
        {
            if (string.IsNullOrWhiteSpace(accountNumber))
            {
                return string.Empty;
            }

            accountNumber = accountNumber.Trim();
            return accountNumber.Length <= 4 ? accountNumber : "****" + accountNumber[^4..];
        }

        /// <summary>
        /// Gets the name of a party: first, middle and last name, or its full name when those are
        /// blank (a trust or company).
        /// </summary>
        /// <param name="party">party</param>
        /// <param name="toPascalCase">whether each word is capitalised, e.g. "JOHN SMITH" as "John Smith"</param>
        public static string GetPartyFullName(Party party, bool toPascalCase)
        {
            if (party is null)
            {
                return string.Empty;
            }

            var fullName = string.Join(" ", new[] { party.FirstName, party.MiddleName, party.LastName }
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => name.Trim()));
            if (string.IsNullOrWhiteSpace(fullName))
            {
                fullName = party.FullName?.Trim() ?? string.Empty;
            }

            return toPascalCase ? fullName.ToPascalCase() : fullName;
        }

        /// <summary>
        /// Gets a random number from min (inclusive) to max (exclusive).
        /// </summary>
        public static int GetRandomNumber(int min, int max)
        {
            lock (random)
            {
                return random.Next(min, max);
            }
        }

        #endregion

        #region Payments

        /// <summary>
        /// Gets the name of a payment frequency, e.g. "Monthly" for "12".
        /// </summary>
        /// <param name="frequency">payments a year, or a frequency name</param>
        /// <param name="isFrequencyValue">whether frequency is the number of payments a year</param>
        /// <returns>the name; an unknown value is returned as it is</returns>
        public static string GetPaymentFrequency(string frequency, bool isFrequencyValue)
        {
            if (string.IsNullOrWhiteSpace(frequency))
            {
                return string.Empty;
            }

            var value = isFrequencyValue ? frequency.Trim() : GetPaymentFrequencyValue(frequency);
            return PaymentFrequencies.TryGetValue(value, out var name) ? name : frequency;
        }

        /// <summary>
        /// Gets the number of payments a year of a payment frequency, e.g. "12" for "Monthly".
        /// </summary>
        /// <param name="frequency">frequency name (any case, with or without blanks and dashes)</param>
        /// <returns>the number as text; empty for an unknown frequency</returns>
        public static string GetPaymentFrequencyValue(string frequency)
        {
            if (string.IsNullOrWhiteSpace(frequency))
            {
                return string.Empty;
            }

            var key = new string(frequency.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            if (PaymentFrequencies.ContainsKey(key))
            {
                return key;
            }

            return key switch
            {
                "MONTHLY" => "12",
                "QUARTERLY" => "4",
                "SEMIANNUALY" or "SEMIANNUALLY" or "SEMIANNUAL" => "2",
                "ANNUAL" or "ANNUALY" or "ANNUALLY" => "1",
                "SEMIMONTHLY" => "24",
                "SEMIWEEKLY" => "26",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Gets the bill method of a policy paid by automatic draft (EFT).
        /// </summary>
        public static string GetBillMethodForEFTPolicy(Policy policy)
        {
            return "EFT";
        }

        /// <summary>
        /// Gets the bill method of a policy billed directly (one-time payments).
        /// </summary>
        public static string GetBillMethodForDBPolicy(Policy policy)
        {
            return "DB";
        }

        #endregion
    }
}
