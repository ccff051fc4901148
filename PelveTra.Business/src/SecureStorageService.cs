using Microsoft.Maui.Storage;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Keeps secrets (user name, refresh token) in the device's secure storage.
    /// </summary>
    public interface ISecureStorageService
    {
        /// <summary>
        /// Gets the value stored under the key; null when there is none.
        /// </summary>
        Task<string> GetAsync(string key);

        /// <summary>
        /// Stores the value under the key.
        /// </summary>
        Task SaveAsync(string key, string value);

        /// <summary>
        /// Removes the value stored under the key.
        /// </summary>
        bool Delete(string key);
    }

    /// <summary>
    /// Secure storage over MAUI's SecureStorage.
    /// </summary>
    public class SecureStorageService : ISecureStorageService
    {
        public Task<string> GetAsync(string key) => SecureStorageHandler.GetAsync(key);

        public Task SaveAsync(string key, string value) => SecureStorageHandler.SaveAsync(key, value);

        public bool Delete(string key) => SecureStorageHandler.Delete(key);
    }

    /// <summary>
    /// Static access to the device's secure storage.
    /// </summary>
    public static class SecureStorageHandler
    {
        /// <summary>
        /// Gets the value stored under the key; null when there is none.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            return SecureStorage.Default.GetAsync(key);
        }

        /// <summary>
        /// Stores the value under the key.
        /// </summary>
        public static Task SaveAsync(string key, string value)
        {
            return SecureStorage.Default.SetAsync(key, value);
        }

        /// <summary>
        /// Removes the value stored under the key; false when there was none.
        /// </summary>
        public static bool Delete(string key)
        {
            return SecureStorage.Default.Remove(key);
        }
    }
}
