// Stand-in for PelveTra.Platform's PlatformUtilities on this machine (the Android one is PelveTra/src/Platform/PlatformUtilities.cs).
using System.Globalization;
using System.Net;
using PelveTra.Utilities;

namespace PelveTra.Platform
{
    /// <summary>
    /// This machine's platform utilities: the locale comes from the .NET culture, PDFs are files in
    /// a folder under the app data directory, a share is printed as text, and there is no status bar.
    /// </summary>
    public class PlatformUtilities : IPlatformUtilities
    {
        private const string pdfFolderName = "PdfDocs";

        private PushNotificationService pushNotificationService;

        #region IPlatformUtilities
        /// <summary>
        /// Display name of the language of the current UI culture, e.g. "English"; empty for the
        /// invariant culture (no locale set).
        /// </summary>
        public string GetDeviceLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            if (string.IsNullOrEmpty(culture.Name))
                return string.Empty;

            return culture.IsNeutralCulture ? culture.DisplayName : culture.Parent.DisplayName;
        }

        /// <summary>
        /// Display name of the country of the current culture, e.g. "United States"; empty when the
        /// culture carries no region.
        /// </summary>
        public string GetDeviceCountry()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(culture.Name) || culture.IsNeutralCulture)
                return string.Empty;

            return new RegionInfo(culture.Name).DisplayName;
        }

        /// <summary>
        /// There is no status bar here.
        /// </summary>
        public int GetStatusBarHeight()
        {
            return 0;
        }

        /// <summary>
        /// Opens the settings through the device's app-info service.
        /// </summary>
        public void OpenDeviceSettings()
        {
            AppInfo.Current.ShowSettingsUI();
        }

        /// <summary>
        /// Registers the device for push notifications: the push service hands its token to the app.
        /// </summary>
        public void RegisterForPushNotifications()
        {
            (pushNotificationService ??= new PushNotificationService()).Register();
        }

        /// <summary>
        /// The file URL of a saved PDF.
        /// </summary>
        public string GetPdfUrl(string fileName)
        {
            return new Uri(GetPdfFileLocation(fileName)).AbsoluteUri;
        }

        /// <summary>
        /// The PDF folder under the app data directory (made when missing), or the path of a PDF in
        /// it. The name is URL-encoded, as on Android, so "a b.pdf" becomes "a+b.pdf".
        /// </summary>
        public string GetPdfFileLocation(string fileName = "")
        {
            string folderPath = Path.Combine(FileSystem.AppDataDirectory, pdfFolderName);
            Directory.CreateDirectory(folderPath);

            if (string.IsNullOrWhiteSpace(fileName))
                return folderPath;

            return Path.Combine(folderPath, WebUtility.UrlEncode(fileName));
        }

        /// <summary>
        /// Writes the whole stream to the PDF of that name, replacing an existing one.
        /// </summary>
        public string SavePdf(MemoryStream fileStream, string fileName)
        {
            string filePath = GetPdfFileLocation(fileName);
            File.WriteAllBytes(filePath, fileStream.ToArray());
            return filePath;
        }

        /// <summary>
        /// Shares a saved PDF: prints the title and the file's path.
        /// </summary>
        public void SharePdf(string title, string fileName)
        {
            Console.WriteLine($"[share] {title}: {GetPdfFileLocation(fileName)}");
        }

        /// <summary>
        /// Shares a text: prints it.
        /// </summary>
        public void ShareText(string text)
        {
            Console.WriteLine($"[share] {text}");
        }

        /// <summary>
        /// Ends the process at once, as on Android.
        /// </summary>
        public void CloseApp()
        {
            Environment.Exit(0);
        }
        #endregion
    }
}
