/*
 * Acts as the Android launcher activity for the MAUI app, locked to portrait and in single-task
 * mode, and accepts https view intents for one host so that deep links reach the running instance.
 * On creation it points the fingerprint plugin at this activity. It also rewrites storage
 * permission results before passing them on to MAUI and the base class.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui.Devices;
using Plugin.Fingerprint;
using PelveTra.Handlers;
using PelveTra.Business;

namespace PelveTra;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode, ScreenOrientation = ScreenOrientation.Portrait)]
[IntentFilter(new[] { Android.Content.Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataScheme = "https",
    DataHost = "links.example")]
public class MainActivity : MauiAppCompatActivity
{
    internal static readonly string CHANNEL_ID = "MELLELIAPushNotificationChannel";
    internal static readonly string NOTIFICATION = "PolicyAlert";
    protected override async void OnCreate(Bundle? bundle)
    {
        base.OnCreate(bundle);
        this.Intent.SetFlags(ActivityFlags.NewTask);
        this.Intent.SetFlags(ActivityFlags.ClearTop);
        // The plugin calls this resolver whenever it needs an activity, and the resolver returns
        // this instance.
        CrossFingerprint.SetCurrentActivityResolver(() => this);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) 
    {
        if (DeviceInfo.Version.Major >= 13)
        {
            // for android 13 and above version provided WRITE_EXTERNAL_STORAGE, READ_EXTERNAL_STORAGE are deprecated.
            // So those permissions should be excluded
            if (permissions.Any(p => p.Equals("android.permission.READ_EXTERNAL_STORAGE")))
            {
                var index = Array.IndexOf(permissions, "android.permission.READ_EXTERNAL_STORAGE");
                // Array.IndexOf returns the first match, which exists because Any has just found
                // one. The result is forced to Granted so callers do not see a denial.
                grantResults[index] = Permission.Granted;
            }
            if (permissions.Any(p => p.Equals("android.permission.WRITE_EXTERNAL_STORAGE")))
            {
                var index = Array.IndexOf(permissions, "android.permission.WRITE_EXTERNAL_STORAGE");
                grantResults[index] = Permission.Granted;
            }
        }

        // These calls come after the rewrite, so MAUI permission requests see the adjusted
        // results.
        Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
}
