// Stands in for the fingerprint sensor of the phone: an enrolled sensor whose readings come from
// the host's `finger yes|no` command.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// An enrolled sensor. A scan takes the reading set beforehand, or waits until one is set.
    /// </summary>
    internal sealed class SensorFingerprint : IFingerprint
    {
        private readonly object sync = new();
        private bool? nextReading;
        private TaskCompletionSource<bool> waitingScan;

        public AuthenticationRequestConfiguration PendingRequest { get; private set; }

        /// <summary>
        /// Always true, with the argument ignored, unlike the plug-in, which asks the device
        /// whether a sensor and an enrolled finger are there.
        /// </summary>
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(true);

        /// <summary>
        /// Always Available, whereas the plug-in reports the device's real state, such as NoSensor
        /// or NoFingerprint.
        /// </summary>
        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(FingerprintAvailability.Available);

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            Task<bool> reading;
            lock (sync)
            {
                if (nextReading.HasValue)
                {
                    reading = Task.FromResult(nextReading.Value);
                    nextReading = null;
                }
                else
                {
                    waitingScan = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    PendingRequest = authRequestConfig;
                    reading = waitingScan.Task;
                }
            }

            try
            {
                // No system prompt is shown: the result comes from SetNextReading, the host's
                // finger command.
                bool matches = await reading.WaitAsync(cancellationToken);
                return new FingerprintAuthenticationResult
                {
                    Status = matches ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Failed,
                    ErrorMessage = matches ? null : "Fingerprint not recognized."
                };
            }
            catch (OperationCanceledException)
            {
                return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Canceled };
            }
            finally
            {
                lock (sync)
                {
                    if (waitingScan?.Task == reading)
                    {
                        waitingScan = null;
                        PendingRequest = null;
                    }
                }
            }
        }

        public void SetNextReading(bool matches)
        {
            lock (sync)
            {
                if (waitingScan != null)
                {
                    waitingScan.TrySetResult(matches);
                    waitingScan = null;
                    PendingRequest = null;
                }
                else
                {
                    nextReading = matches;
                }
            }
        }
    }
}
