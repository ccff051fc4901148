using System.Net;
using System.Text;
using Newtonsoft.Json;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Business
{
    /// <summary>
    /// Sign-in (password or refresh token), the id token's user info, the stored login,
    /// fingerprint login, the allowed-country check, one-time passcodes and account deletion.
    /// Each method reports failures in its result and never lets an exception reach the caller.
    /// </summary>
    public class AuthenticationManager : BaseManager, IAuthenticationManager, IInactivityHandler
    {
        #region Keys

        private const string USER_NAME = "USER_NAME";
        private const string REFRESH_TOKEN = "REFRESH_TOKEN";
        private const string LAST_CREDS_LOGIN_DATE = "LAST_CREDS_LOGIN_DATE";
        private const string BIOMETRICS_LOGIN_ENABLED = "BIOMETRICS_LOGIN_ENABLED";
        private const string USER_TYPE = "customer";

        #endregion

        #region Sign In

        /// <summary>
        /// Signs in with the user name and password, or with a refresh token when one is given.
        /// The token is kept on the facade for the calls that follow.
        /// </summary>
        public async Task<ServiceResponse<AuthToken>> Authenticate(string username, string password, string refreshToken)
        {
            try
            {
                var serviceUrlInfo = new ServiceUrlInfo { Operation = ServiceType.Login, RequestType = WebServiceRequestType.POST };
                var request = new { username, password, refresh_token = refreshToken };
                using var response = await WebServiceHandler.SendAsync("auth/token", serviceUrlInfo, JsonConvert.SerializeObject(request));
                // Refused credentials carry no message, so the caller shows its own.
                if (response.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                {
                    return new ServiceResponse<AuthToken>();
                }

                var tokenResponse = await ReadServiceResponse<AuthToken>(response);
                if (!tokenResponse.IsSuccess || string.IsNullOrWhiteSpace(tokenResponse.Result?.AccessToken))
                {
                    return new ServiceResponse<AuthToken> { ErrorMessage = tokenResponse.ErrorMessage ?? GENERIC_ERROR };
                }

                BusinessFacade.Instance.AuthenticationToken = tokenResponse.Result;
                BusinessFacade.Instance.SessionID = Guid.NewGuid().ToString("N");
                return tokenResponse;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new ServiceResponse<AuthToken> { ErrorMessage = GENERIC_ERROR };
            }
        }

        /// <summary>
        /// Reads the user's claims from the payload of the id token (a JWT); the signature is not
        /// checked. Null when the token cannot be read.
        /// </summary>
        public Auth0UserInfo ExtractInfoFromIdToken(string idToken)
        {
            try
            {
                var parts = idToken?.Split('.');
                if (parts is null || parts.Length < 2)
                {
                    return null;
                }

                // The payload is base64url without padding.
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JsonConvert.DeserializeObject<Auth0UserInfo>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps the user name and refresh token in secure storage for the next (fingerprint)
        /// login; a login with the credentials also records its date.
        /// </summary>
        public void StoreUserLoginData(string username, string refreshToken = null, bool loginUsingCreds = false)
        {
            SaveSecureItem(USER_NAME, username);
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                SaveSecureItem(REFRESH_TOKEN, refreshToken);
            }

            if (loginUsingCreds)
            {
                ConfigurationHandler.SaveConfigurationItem(LAST_CREDS_LOGIN_DATE, DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Gets the signed-in user's profile and accounts.
        /// </summary>
        public async Task<ServiceResponse<UserInfo>> GetUserInfo()
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.Login,
                RequestType = WebServiceRequestType.GET
            };

            return await InvokeWebService<UserInfo>(serviceUrlInfo, "auth/userinfo");
        }

        /// <summary>
        /// Deletes the signed-in user's account; Status of the result tells whether it was done.
        /// </summary>
        public async Task<ServiceResponse<ErrorResponse>> DeleteUserAccount()
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.DeleteUserAccount,
                RequestType = WebServiceRequestType.DELETE
            };

            return await InvokeWebService<ErrorResponse>(serviceUrlInfo, $"customers/{BusinessFacade.Instance.UserName}/account");
        }

        #endregion

        #region Biometrics

        /// <summary>
        /// Scans the finger when fingerprint login is on, the device has one enrolled and a login
        /// is stored. Returns the stored refresh token to sign in with, or null.
        /// </summary>
        public async Task<string> CheckAndPerformBiometricScan(string bioMetricsType)
        {
            try
            {
                if (!GetBiometricsLoginEnabledFlag() || !await IsBiometricScanSetupInDevice())
                {
                    return null;
                }

                var refreshToken = await SecureStorageHandler.GetAsync(REFRESH_TOKEN);
                if (string.IsNullOrWhiteSpace(refreshToken))
                {
                    return null;
                }

                return await PerformBiometricScan(bioMetricsType) ? refreshToken : null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        public bool GetBiometricsLoginEnabledFlag()
        {
            return bool.TryParse(ConfigurationHandler.GetConfigurationItemValue(BIOMETRICS_LOGIN_ENABLED), out bool isEnabled) && isEnabled;
        }

        public void SaveBiometricsLoginEnabledFlag(bool isEnabled)
        {
            ConfigurationHandler.SaveConfigurationItem(BIOMETRICS_LOGIN_ENABLED, isEnabled.ToString());
        }

        /// <summary>
        /// True when the device has a sensor, enrolled or not.
        /// </summary>
        public async Task<bool> IsBiometricScanAvailableInDevice()
        {
            try
            {
                var availability = await CrossFingerprint.Current.GetAvailabilityAsync();
                return availability is FingerprintAvailability.Available or FingerprintAvailability.NoFingerprint;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// True when the device can authenticate (a finger or face is enrolled).
        /// </summary>
        public async Task<bool> IsBiometricScanSetupInDevice()
        {
            try
            {
                return await CrossFingerprint.Current.IsAvailableAsync();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        public async Task<bool> PerformBiometricScan(string biometricsType)
        {
            try
            {
                var request = new AuthenticationRequestConfiguration("Biometric Login", $"Verify your {biometricsType} to continue") { CancelTitle = "Cancel" };
                var result = await CrossFingerprint.Current.AuthenticateAsync(request);
                return result.Authenticated;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        #endregion

        #region Allowed Countries

        /// <summary>
        /// Compares the device country with the self-service allowed countries of the
        /// configuration (none configured allows every country) and keeps both on the facade.
        /// </summary>
        public async Task<bool> IsLoginInsideAllowedCountries()
        {
            try
            {
                var country = UtilityService.GetDeviceCountry();
                BusinessFacade.Instance.LoginCountry = country;
                var allowedCountries = await ConfigurationHandler.GetSelfServiceAllowedCountries();
                var isInside = allowedCountries is null || allowedCountries.Count == 0
                    || allowedCountries.Any(item => string.Equals(item?.Trim(), country, StringComparison.OrdinalIgnoreCase));
                BusinessFacade.Instance.IsLoginInsideAllowedCountries = isInside;
                return isInside;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return BusinessFacade.Instance.IsLoginInsideAllowedCountries;
            }
        }

        #endregion

        #region One-time Passcode

        /// <summary>
        /// Finds the user (by user name, else e-mail) and the contacts a passcode can go to.
        /// </summary>
        public async Task<ServiceResponse<OTPUserContacts>> ValidateUserAndGetContactInfo(ServiceType serviceType, string username, string email = "")
        {
            var request = new MfaContactRequest
            {
                Uid = string.IsNullOrWhiteSpace(username) ? email : username,
                UserType = USER_TYPE
            };

            return await SendSignInRequest<OTPUserContacts>(serviceType, WebServiceRequestType.POST, "auth/mfa/contacts", request);
        }

        /// <summary>
        /// Sends a passcode: during registration to the e-mail given, otherwise to the contact
        /// selected in the facade's MfaUserContacts.
        /// </summary>
        public async Task<ServiceResponse<bool>> SendPasscode(ServiceType serviceType, string username, string email = "")
        {
            object request = serviceType == ServiceType.Registration
                ? new SendPasscodeRequest { Connection = "email", Email = email, Send = "code", UserType = USER_TYPE }
                : new FPSendPasscodeRequest { Username = username, Email = email, UserType = USER_TYPE, DeliverTo = BusinessFacade.Instance.MfaUserContacts };

            return await SendSignInRequest<bool>(serviceType, WebServiceRequestType.POST, "auth/mfa/send", request);
        }

        /// <summary>
        /// Checks the passcode the user typed.
        /// </summary>
        public async Task<ServiceResponse<string>> ValidatePasscode(ServiceType serviceType, string username, string passcode)
        {
            var request = new { username, code = passcode, UserType = USER_TYPE, ServiceType = serviceType.ToString() };
            return await SendSignInRequest<string>(serviceType, WebServiceRequestType.POST, "auth/mfa/verify", request);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends a sign-in call. Unlike InvokeWebService it carries no session token, so a
        /// refusal reads as the service's message rather than as a session timeout.
        /// </summary>
        private async Task<ServiceResponse<T>> SendSignInRequest<T>(ServiceType serviceType, WebServiceRequestType requestType, string path, object request)
        {
            try
            {
                var serviceUrlInfo = new ServiceUrlInfo { Operation = serviceType, RequestType = requestType };
                using var response = await WebServiceHandler.SendAsync(path, serviceUrlInfo, JsonConvert.SerializeObject(request));
                return await ReadServiceResponse<T>(response);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new ServiceResponse<T> { ErrorMessage = GENERIC_ERROR };
            }
        }

        private async void SaveSecureItem(string key, string value)
        {
            try
            {
                await SecureStorageHandler.SaveAsync(key, value);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #endregion
    }
}
