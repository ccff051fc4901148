/*
 * Calls the shared extension methods and helpers directly, with no app fixture, and pins the exact
 * outputs that callers parse or display. Dates, amounts, collections, text, encryption, deep links
 * and payment frequencies are all checked as pure functions. The service URL test changes a
 * process-wide environment variable and restores it at the end. The repository test points the
 * local database at a new temp file, so its counts start from an empty store.
 */
using PelveTra.DataAccess;
using PelveTra.Models;
using PelveTra.Utilities;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Rules of the shared utilities that the managers rely on.
    /// </summary>
    public class UtilitiesTests
    {
        [Fact]
        public void DatesAreReadAndFormattedInTheFormsTheApiAndScreensUse()
        {
            // Both the API's compact yyyyMMdd form and the screens' MM/dd/yyyy form are read.
            Assert.Equal(new DateTime(2024, 3, 15), "20240315".ToDate());
            Assert.Equal(new DateTime(2024, 3, 15), "03/15/2024".ToDate());
            var skipped = new DateTime(2024, 3, 15, 10, 30, 0);
            // A date with a time, written with the default ToString, reads back to the same value,
            // time included.
            Assert.Equal(skipped, skipped.ToString().ToDate());
            // Text that cannot be parsed gives DateTime.MinValue rather than an exception.
            Assert.Equal(DateTime.MinValue, "not a date".ToDate());
            Assert.Equal(DateTime.MinValue, "0".ToDateTime());

            Assert.Equal("03/15/2024", "20240315".ToDateFormat());
            // Feeding the formatted text back in leaves it unchanged, so a value formatted twice
            // is still correct.
            Assert.Equal("03/15/2024", "20240315".ToDateFormat().ToDateFormat());
            // The format string and separator can be chosen: this one gives day, short month name
            // and year joined by dashes.
            Assert.Equal("15-Mar-2024", "20240315".ToDateFormat("dd-MMM-yyyy", '-'));
            // An all-nines date is shown as PAID UP, and that label also survives a second
            // formatting.
            Assert.Equal("PAID UP", "99999999".ToDateFormat());
            Assert.Equal("PAID UP", "99999999".ToDateFormat().ToDateFormat());
            // PaymentManager drops cards whose formatted due date is still "00000000".
            Assert.Equal("00000000", "00000000".ToDateFormat());
            // A null input gives an empty string.
            Assert.Equal(string.Empty, ((string)null).ToDateFormat());
        }

        [Fact]
        public void AmountsAreFormattedAsDollars()
        {
            Assert.Equal("$0.00", 0m.ToAmountFormat());
            Assert.Equal("$1,234.50", 1234.5m.ToAmountFormat());
            // For negative amounts the minus sign goes before the dollar sign.
            Assert.Equal("-$1,234.50", (-1234.5m).ToAmountFormat());
            // Passing false drops the cents.
            Assert.Equal("$1,234", 1234m.ToAmountFormat(false));
        }

        [Fact]
        public void HasValidItemNeedsAnItemAndWithCheckFirstItemANonNullFirst()
        {
            Assert.False(((List<string>)null).HasValidItem());
            Assert.False(new List<string>().HasValidItem());
            // A list holding only a null still counts as having an item. With true, the first item
            // must also be non-null, and a dictionary's first item is a pair, which passes.
            Assert.True(new List<string> { null }.HasValidItem());
            Assert.False(new List<string> { null }.HasValidItem(true));
            Assert.True(new Dictionary<string, string> { { "a", "b" } }.HasValidItem(true));
        }

        [Fact]
        public void CloneCopiesADeferredQuerySoRemovingFromTheSourceKeepsTheCopy()
        {
            // FundAllocationsManager moves suppressed funds to the end this way.
            var funds = new List<Party> { new() { FirstName = "A" }, new() { FirstName = "B" }, new() { FirstName = "A" } };
            // Clone turns the deferred query into a copy before RemoveAll runs. Without it,
            // enumerating later would run the filter again on the shortened list and find nothing.
            var copies = funds.Where(item => item.FirstName == "A").Clone();
            funds.RemoveAll(item => item.FirstName == "A");

            Assert.Equal(2, copies.Count());
            Assert.Single(funds);
            var original = new Party { FirstName = "C" };
            // Cloning a single object gives a separate instance, so changing the copy leaves the
            // original as it was.
            var copy = original.Clone();
            copy.FirstName = "D";
            Assert.Equal("C", original.FirstName);
        }

        [Fact]
        public void TextHelpersKeepWhatTheCallersParse()
        {
            // The dollar sign is removed, while digits, commas and the decimal point stay.
            Assert.Equal("1,234.50", "$1,234.50".TrimSpecialCharacters());
            // With true, spaces and the registered mark are removed as well.
            Assert.Equal("LIVINGLIFE", "Living Life®".TrimSpecialCharacters(true).ToUpper());
            // With allowEmpty false, text that strips to nothing becomes "0".
            Assert.Equal("0", "%%".TrimSpecialCharacters(allowEmpty: false));
            Assert.Equal("John Smith", "JOHN SMITH".ToPascalCase());
            Assert.Null(((string)null).ToPascalCase());
            // Brackets and spaces are replaced by the dash-separated 3-3-4 form.
            Assert.Equal("555-123-4567", "(555) 123 4567".ToPhoneNumberFormat());
        }

        [Fact]
        public void EncryptedTextDecryptsToTheOriginal()
        {
            var cipher = "POL123456".Encrypt();

            Assert.NotEqual("POL123456", cipher);
            Assert.Equal("POL123456", cipher.Decrypt());
        }

        [Fact]
        public void HelpersReadDeepLinksAndFrequencies()
        {
            // Query values are URL-decoded, so %20 becomes a space.
            var parameters = Helpers.ExtractParametersFromQueryString("app://open?SectionName=Payments&PolicyNumber=P%20123");

            Assert.Equal("Payments", parameters["SectionName"]);
            Assert.Equal("P 123", parameters["PolicyNumber"]);
            Assert.Equal("Monthly", Helpers.GetPaymentFrequency("12", true));
            // The frequency name is matched regardless of case, and this spelling of semi-annual
            // is accepted.
            Assert.Equal("12", Helpers.GetPaymentFrequencyValue("MONTHLY"));
            Assert.Equal("2", Helpers.GetPaymentFrequencyValue("Semi-Annualy"));
            // Every digit except the last four is hidden behind four asterisks.
            Assert.Equal("****6789", Helpers.MaskAccountNumber("123456789"));
        }

        [Fact]
        public void WebServiceUrlsReachTheStandInUnderEachHostsPath()
        {
            var previous = Environment.GetEnvironmentVariable("PELVETRA_API_URL");
            try
            {
                // With the variable set, every service URL is rebuilt on this base. The auth0 host
                // gets the auth0-insurer prefix, correspondence documents get docs-api, and a URL
                // with no DNS keeps its bare path.
                Environment.SetEnvironmentVariable("PELVETRA_API_URL", "http://127.0.0.1:5000/");

                Assert.Equal("http://127.0.0.1:5000/customers/getconfiguration",
                    WebServiceHandler.GetServiceUrl("customers/getconfiguration", new ServiceUrlInfo()));
                Assert.Equal("http://127.0.0.1:5000/auth0-insurer/ForgotUsername",
                    WebServiceHandler.GetServiceUrl("ForgotUsername", new ServiceUrlInfo { DNS = "www.insurer.example/api/auth0" }));
                Assert.Equal("http://127.0.0.1:5000/docs-api/customers/u/policies/correspondencedocs/v2",
                    WebServiceHandler.GetServiceUrl("customers/u/policies/correspondencedocs/v2", new ServiceUrlInfo { DNS = "www.insurer.example/api" }));

                Environment.SetEnvironmentVariable("PELVETRA_API_URL", null);
                // Without the variable, the host's DNS is used with https.
                Assert.Equal("https://blog.example/feed", WebServiceHandler.GetServiceUrl("feed", new ServiceUrlInfo { DNS = "blog.example" }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PELVETRA_API_URL", previous);
            }
        }

        [Fact]
        public void RepositoriesUpsertAndFindSettingsByKey()
        {
            LocalDatabase.DatabasePath = Path.Combine(Path.GetTempPath(), $"pelvetra-{Guid.NewGuid():N}.db3");

            var configurations = new ConfigurationRepository();
            var item = new Configuration { Key = "REMEMBER_ME", Value = "Y" };
            configurations.SaveItem(item);
            item.Value = "N";
            // Saving the same key again updates the existing row instead of adding one, so only
            // two settings remain.
            configurations.SaveItem(item);
            configurations.SaveItem(new Configuration { Key = "PUSH_DEVICE_TOKEN", Value = "token" });

            Assert.Equal(2, configurations.GetItems().Count);
            Assert.Equal("N", configurations.GetConfigurationItemByKey("REMEMBER_ME").Value);
            // Deleting returns the number of rows removed.
            Assert.Equal(1, configurations.DeleteConfigurationItemByKey("REMEMBER_ME"));
            Assert.Null(configurations.GetConfigurationItemByKey("REMEMBER_ME"));

            var logins = new CustomerLoginRepository();
            logins.SaveItem(new CustomerLogin { CustomerId = "first", HasDeviceRegistered = true });
            logins.SaveItem(new CustomerLogin { CustomerId = "second", HasDeviceRegistered = true });
            // Every login except the named one loses its device registration, so at most one
            // customer stays registered on the device.
            logins.ResetOtherCustomersDeviceRegistration("second");

            Assert.False(logins.GetCustomerLoginDetails("first").HasDeviceRegistered);
            Assert.True(logins.GetCustomerLoginDetails("second").HasDeviceRegistered);
        }
    }
}
