// Stand-in for the push notification service (Firebase on Android; the Android class is PelveTra/src/Platform/PushNotificationService.cs).
using PelveTra.Business;
using PelveTra.Utilities;

namespace PelveTra.Platform
{
    /// <summary>
    /// Gives this installation of the app a device token, as a push service does on registration,
    /// and hands it to the configuration manager, which stores it and registers the device with
    /// the server.
    /// </summary>
    public class PushNotificationService
    {
        private const string tokenFileName = "push_device_token";

        private IConfigurationManager configurationHandler;
        private IConfigurationManager ConfigurationHandler => configurationHandler ??= DependencyProvider.Instance.GetInstance<IConfigurationManager>();

        /// <summary>
        /// The token of this installation; the same one every time, as a push service keeps it
        /// until the app is reinstalled.
        /// </summary>
        public string GetDeviceToken()
        {
            string tokenPath = Path.Combine(FileSystem.AppDataDirectory, tokenFileName);
            if (File.Exists(tokenPath))
                return File.ReadAllText(tokenPath);

            string token = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            File.WriteAllText(tokenPath, token);
            return token;
        }

        /// <summary>
        /// Registers for notifications: the new token goes to SaveNotificationDeviceToken.
        /// </summary>
        public void Register()
        {
            ConfigurationHandler.SaveNotificationDeviceToken(GetDeviceToken());
        }
    }
}
