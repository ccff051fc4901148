/*
 * Declares the authentication contract on top of IBaseManager. Its network operations are
 * asynchronous and return ServiceResponse wrappers: tokens, user info, passcode checks and account
 * deletion. Token parsing, storing login data and the biometrics flag are synchronous.
 */
using System.Threading.Tasks;
using PelveTra.Models;

namespace PelveTra.Business
{
    public interface IAuthenticationManager : IBaseManager
    {
        Task<ServiceResponse<AuthToken>> Authenticate(string username, string password, string refreshToken);
        Auth0UserInfo ExtractInfoFromIdToken(string idToken);
        /// <summary>
        /// Only the username is required; refreshToken defaults to null and loginUsingCreds to
        /// false.
        /// </summary>
        void StoreUserLoginData(string username, string refreshToken = null, bool loginUsingCreds = false);
        Task<string> CheckAndPerformBiometricScan(string bioMetricsType);
        bool GetBiometricsLoginEnabledFlag();
        void SaveBiometricsLoginEnabledFlag(bool isEnabled);
        Task<bool> IsBiometricScanAvailableInDevice();
        Task<bool> IsBiometricScanSetupInDevice();
        Task<bool> PerformBiometricScan(string biometricsType);
        Task<bool> IsLoginInsideAllowedCountries();
        Task<ServiceResponse<UserInfo>> GetUserInfo();
        /// <summary>
        /// Email defaults to an empty string here and in SendPasscode, so callers may identify the
        /// user by username alone.
        /// </summary>
        Task<ServiceResponse<OTPUserContacts>> ValidateUserAndGetContactInfo(ServiceType serviceType, string username, string email = "");
        Task<ServiceResponse<bool>> SendPasscode(ServiceType serviceType, string username, string email = "");
        Task<ServiceResponse<string>> ValidatePasscode(ServiceType serviceType, string username, string passcode);
        Task<ServiceResponse<ErrorResponse>> DeleteUserAccount();
    }
}
