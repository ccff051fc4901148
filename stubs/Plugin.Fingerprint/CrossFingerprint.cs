// Stands in for the Plugin.Fingerprint package's CrossFingerprint entry point (the device's
// fingerprint sensor). Only the members the app calls are here. The sensor is enrolled; what it
// reads next is set by the host's `finger yes|no` command through SetNextReading.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// Gives the app its fingerprint implementation.
    /// </summary>
    public static class CrossFingerprint
    {
        private static readonly SensorFingerprint sensor = new();

        /// <summary>
        /// Gets the fingerprint implementation of this device.
        /// </summary>
        public static IFingerprint Current => sensor;

        /// <summary>
        /// Sets what the sensor reads next: a matching finger (true) or not (false). A scan that
        /// is waiting for a finger gets this reading at once.
        /// </summary>
        public static void SetNextReading(bool matches) => sensor.SetNextReading(matches);

        /// <summary>
        /// Gets the scan that waits for a finger (its title and reason), or null.
        /// </summary>
        public static AuthenticationRequestConfiguration PendingRequest => sensor.PendingRequest;
    }
}
