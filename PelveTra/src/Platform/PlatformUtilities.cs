using Android.Content;
using Android.Util;
using AndroidX.Core.Content;
using PelveTra.Constants;
using PelveTra.Resx;
using Microsoft.Maui.ApplicationModel;
using PelveTra.Utilities;
using System;
using System.IO;
using System.Net;
using PelveTra.Business;
using Android.Content.Res;
using Android.App;
using Android.OS;
using PelveTra.Model;

namespace PelveTra.Platform
{
    /// <summary>
    /// Android Platform Utilities class
    /// </summary>
    public class PlatformUtilities : IPlatformUtilities
    {
        private const string pdfFolderName = "PdfDocs";

        #region IPlatformUtilities
        /// <summary>
        /// get device
        /// </summary>
        /// <returns></returns>
        public string GetDeviceLanguage()
        {
            // Reads the first entry of the system-wide locale list, not the app's own resources,
            // so an in-app language override does not change this value.
            return Resources.System.Configuration.Locales.Get(0).DisplayLanguage;

        }
        /// <summary>
        /// get device country
        /// </summary>
        /// <returns></returns>
        public string GetDeviceCountry()
        {
            // DisplayCountry is localized into the default locale's language and is empty when the
            // locale carries no region.
            return Resources.System.Configuration.Locales.Get(0).DisplayCountry;

        }
        /// <summary>
        /// Gets android status bar height
        /// </summary>
        /// <returns></returns>
        public int GetStatusBarHeight()
        {
            // A lookup by name in the framework's "android" package; zero means the dimension is
            // absent, so the method falls back to 0 pixels.
            int resourceId = CurrentContext.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                return CurrentContext.Resources.GetDimensionPixelSize(resourceId);
            }
            return 0;
        }

        /// <summary>
        /// Opens device setting
        /// </summary>
        public void OpenDeviceSettings()
        {
            CurrentContext.StartActivity(new Intent(Android.Provider.Settings.ActionSecuritySettings));
        }
        /// <summary>
        /// Registers device for push notification
        /// </summary>
        public void RegisterForPushNotifications()
        {

        }

        /// <summary>
        /// Gets pdf path
        /// </summary>
        /// <param name="fileName">File Name for target PDF</param>
        /// <returns>path for pdf file</returns>
        public string GetPdfUrl(string fileName)
        {
            // The PDF is loaded by the bundled pdf.js viewer from assets, with the local file URI
            // passed as its file query parameter.
            Android.Net.Uri uri = Android.Net.Uri.FromFile(GetPdfFile(fileName));
            return $"file:///android_asset/pdfjs/web/viewer.html?file={uri}";
        }

        /// <summary>
        /// Gets file location
        /// </summary>
        /// <param name="fileName">Optional Parament for file name</param>
        /// <returns>local file path</returns>
        public string GetPdfFileLocation(string fileName = "")
        {
            // Same folder rule as GetPdfFile; Mkdir creates only the last level, which is enough
            // because FilesDir already exists.
            var folderPath = new Java.IO.File(GetAppDataFolderPath(), pdfFolderName);

            //create folder if it does not exist
            if (!folderPath.Exists())
                folderPath.Mkdir();

            if (string.IsNullOrWhiteSpace(fileName))
                return folderPath.Path;

            // The name is URL-encoded exactly as in GetPdfFile, so both map one name to the same
            // path; for example "a b.pdf" becomes "a+b.pdf".
            return System.IO.Path.Combine(folderPath.Path, WebUtility.UrlEncode(fileName));
        }

        /// <summary>
        /// Saves PDF
        /// </summary>
        /// <param name="fileName">filename to replace</param>
        /// <param name="fileStream">memory stream to open and replace </param>
        /// <returns>new path of local pdf file</returns>
        public string SavePdf(MemoryStream fileStream, string fileName)
        {
            // An existing file with the same encoded name is replaced, never appended to.
            Java.IO.File file = GetPdfFile(fileName);
            // if file already exist remove old file.
            if (file.Exists())
                file.Delete();

            var newStream = new Java.IO.FileOutputStream(file);
            // ToArray copies the whole stream regardless of its current Position.
            newStream.Write(fileStream.ToArray());
            newStream.Flush();
            newStream.Close();

            return file.Path;
        }
        /// <summary>
        /// Shares a PDF previously written by SavePdf; the file must exist under FilesDir/PdfDocs.
        /// </summary>
        public void SharePdf(string title, string fileName)
        {
            Context context = Android.App.Application.Context;

            // Urls are not supported, so we have to use a local file
            Java.IO.File file = GetPdfFile(fileName);

            // The authority must match the provider declared in the manifest as the package name
            // plus ".fileprovider", or GetUriForFile throws.
            var uri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".fileprovider", file);

            var mimeType = "application/pdf";

            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraStream, uri);
            intent.PutExtra(Intent.ExtraText, string.Empty);
            intent.PutExtra(Intent.ExtraSubject, string.Empty);
            intent.SetType(mimeType);

            StartActivity(intent, title);
        }

        /// <summary>
        /// Shares the text.
        /// </summary>
        /// <param name="text">Text to share</param>
        public void ShareText(string text)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraText, text);
            intent.SetType("text/plain");
            StartActivity(intent);
        }
        /// <summary>
        /// Close native application
        /// </summary>
        public void CloseApp()
        {
            // Ends the process at once; no lifecycle callbacks run.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
        #endregion
        /// <summary>
        /// Null until an activity is current, so the callers that use it need a live activity.
        /// </summary>
        public static Android.Content.Context CurrentContext => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        /// <summary>
        /// Get Pdf file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private Java.IO.File GetPdfFile(string fileName)
        {
            var folderPath = new Java.IO.File(GetAppDataFolderPath(), pdfFolderName);
            //create folder if it does not exist
            if (!folderPath.Exists())
                folderPath.Mkdir();

            return new Java.IO.File(folderPath, WebUtility.UrlEncode(fileName));
        }

        /// <summary>
        /// Gets application cache folder path
        /// </summary>
        /// <returns></returns>
        private static string GetAppDataFolderPath()
        {
            return Android.App.Application.Context.FilesDir.AbsolutePath;
        }

        /// <summary>
        /// Starts the activity.
        /// </summary>
        /// <param name="intent">Intent.</param>
        private static void StartActivity(Intent intent, string? title = null)
        {
            var openIntent = Intent.CreateChooser(intent, title ?? string.Empty);
            // Lets the chosen app read the content URI handed over by SharePdf.
            openIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            openIntent.AddFlags(ActivityFlags.ClearTop);
            // NewTask is needed when the chooser is started from a non-activity context.
            openIntent.AddFlags(ActivityFlags.NewTask);
            CurrentContext.StartActivity(openIntent);
        }
    }
}
