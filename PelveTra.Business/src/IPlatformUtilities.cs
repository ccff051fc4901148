namespace PelveTra.Utilities
{
    /// <summary>
    /// The device services that each platform's build of PelveTra.Platform supplies: locale,
    /// status bar, settings, push registration, PDF files, sharing and closing the app.
    /// </summary>
    public interface IPlatformUtilities
    {
        /// <summary>Language of the device's first locale, as its display name.</summary>
        string GetDeviceLanguage();

        /// <summary>Country of the device's first locale, as its display name; empty when the locale has none.</summary>
        string GetDeviceCountry();

        /// <summary>Height of the status bar in pixels; 0 when there is none.</summary>
        int GetStatusBarHeight();

        /// <summary>Opens the device's security settings (where biometrics are enrolled).</summary>
        void OpenDeviceSettings();

        /// <summary>Registers the device for push notifications.</summary>
        void RegisterForPushNotifications();

        /// <summary>The URL that shows a PDF saved with <see cref="SavePdf"/>.</summary>
        string GetPdfUrl(string fileName);

        /// <summary>The folder of the saved PDFs, or the path of one of them when a name is given.</summary>
        string GetPdfFileLocation(string fileName = "");

        /// <summary>Saves a PDF under the given name, replacing one of the same name; returns its path.</summary>
        string SavePdf(MemoryStream fileStream, string fileName);

        /// <summary>Shares a PDF saved with <see cref="SavePdf"/>.</summary>
        void SharePdf(string title, string fileName);

        /// <summary>Shares a text.</summary>
        void ShareText(string text);

        /// <summary>Closes the app.</summary>
        void CloseApp();
    }
}
