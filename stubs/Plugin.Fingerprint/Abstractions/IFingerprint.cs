// Stands in for Plugin.Fingerprint.Abstractions (the fingerprint plug-in's contract types):
// only the members the app calls.
namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>
    /// The fingerprint sensor of the device.
    /// </summary>
    public interface IFingerprint
    {
        /// <summary>
        /// Tells whether the sensor can authenticate (present and a finger enrolled).
        /// </summary>
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        /// <summary>
        /// Tells how far the sensor is available.
        /// </summary>
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);

        /// <summary>
        /// Asks the user for a finger and reads it.
        /// </summary>
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Availability of the sensor.
    /// </summary>
    public enum FingerprintAvailability
    {
        Available,
        NoImplementation,
        NoApi,
        NoPermission,
        NoSensor,
        NoFingerprint,
        Unknown,
        Denied
    }

    /// <summary>
    /// Outcome of one scan.
    /// </summary>
    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }

    /// <summary>
    /// Result of one scan.
    /// </summary>
    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public FingerprintAuthenticationResultStatus Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// What the prompt of a scan shows.
    /// </summary>
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string CancelTitle { get; set; }
    }
}
