/*
 * Sends forgot-username, forgot-password and change-password requests as JSON posts to a remote
 * auth service through WebServiceHandler, then turns the raw string reply into a
 * ServiceResponse<string>. Each method builds a ServiceUrlInfo, serializes its request, posts it,
 * and reads an empty or whitespace reply as success with Result "SUCCESS". Any other reply is
 * parsed as an ErrorResponse body to get a message, with a generic apology as the fallback.
 * Exceptions caught here are logged and also return that fallback, so callers get a failed
 * response instead of an exception.
 */
using Newtonsoft.Json;
using PelveTra.Models;

namespace PelveTra.Business
{
    public class CredentialsManager : BaseManager, ICredentialsManager
    {
        /// <summary>
        /// The caller supplies serviceType, so this method can post to whichever operation it is
        /// given, while the other two methods fix their operation.
        /// </summary>
        public async Task<ServiceResponse<string>> ResetUsername(ServiceType serviceType, string lastname, string email)
        {
            // Prepared before the try so the catch block and every unmatched error path return the
            // same fallback message.
            var errorResponse = new ServiceResponse<string> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            try
            {
                ServiceUrlInfo serviceUrlInfo = new()
                {
                    Operation = serviceType,
                    RequestType = WebServiceRequestType.HttpPost,
                    DNS = "www.insurer.example/api/auth0",
                    IsSecure = true
                };

                var forgotUsernameRequest = new ForgotUsernameRequest
                {
                    LastName = lastname,
                    Email = email,
                    Captcha = "YOUR_RECAPTCHA_SITE_KEY",
                    UserType = "customer"
                };
                string requestJson = JsonConvert.SerializeObject(forgotUsernameRequest);
                // The first argument only names the call, and the reply comes back as a plain
                // string, not a parsed object.
                var response = await WebServiceHandler.RequestDataAsync("ForgotUsername", serviceUrlInfo, requestJson);
                if (string.IsNullOrWhiteSpace(response))
                {
                    return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" };
                }
                else if (response == Convert.ToString(404))
                {
                    // A reply equal to the text "404" (Convert.ToString(404)) means the last name
                    // and email did not match, so it gets a specific message instead of being
                    // parsed as JSON.
                    errorResponse.ErrorMessage = "Email or Lastname is Incorrect";
                    return errorResponse;
                }
                // Non-JSON reply text makes DeserializeObject throw, which falls into the catch
                // and returns the generic message.
                var errorResponseObject = JsonConvert.DeserializeObject<ErrorResponse>(response);
                if (errorResponseObject != null && errorResponseObject.Message != null)
                {
                    // Only a non-null Message replaces the fallback. A parsed body without one
                    // still returns the generic text.
                    errorResponse.ErrorMessage = errorResponseObject.Message;
                }
                return errorResponse;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }
        public async Task<ServiceResponse<string>> ResetPassword(ResetPasswordRequest resetPasswordRequest)
        {
            var errorResponse = new ServiceResponse<string> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            try
            {
                ServiceUrlInfo serviceUrlInfo = new()
                {
                    Operation = ServiceType.PublicResetPassword,
                    RequestType = WebServiceRequestType.HttpPost,
                    DNS = "www.insurer.example/api/auth0",
                    IsSecure = true
                };
                string requestJson = JsonConvert.SerializeObject(resetPasswordRequest);
                var response = await WebServiceHandler.RequestDataAsync("ForgotPasswordChangePassword", serviceUrlInfo, requestJson);
                if (string.IsNullOrWhiteSpace(response))
                {
                    return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" };
                }
                var errorResponseObject = JsonConvert.DeserializeObject<ErrorResponse>(response);
                if (errorResponseObject != null && errorResponseObject.Message != null)
                {
                    // Any server message containing "PasswordHistoryError" is replaced with a
                    // readable rule. Other messages are passed through unchanged.
                    errorResponse.ErrorMessage = errorResponseObject.Message.Contains("PasswordHistoryError") ? "You cannot use the last 5 passwords." : errorResponseObject.Message;
                }
                return errorResponse;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }
        public async Task<ServiceResponse<string>> ChangePassword(ChangePasswordRequest changePasswordRequest)
        {
            var errorResponse = new ServiceResponse<string> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            try
            {
                ServiceUrlInfo serviceUrlInfo = new()
                {
                    Operation = ServiceType.PublicChangePassword,
                    RequestType = WebServiceRequestType.HttpPost,
                    DNS = "www.insurer.example/api/auth0",
                    IsSecure = true
                };

                // The username comes from the shared BusinessFacade instance, not from the
                // request. If no user is set there, the method returns the generic error without
                // calling the service.
                var username = BusinessFacade.Instance.UserName;
                if (string.IsNullOrWhiteSpace(username))
                {
                    return errorResponse;
                }
                // Both fields are overwritten, so any Username or UserType the caller put on the
                // request is ignored and the caller's object is changed.
                changePasswordRequest.Username = username;
                changePasswordRequest.UserType = "customer";
                string requestJson = JsonConvert.SerializeObject(changePasswordRequest);
                var response = await WebServiceHandler.RequestDataAsync("ChangePassword", serviceUrlInfo, requestJson);
                if (string.IsNullOrWhiteSpace(response))
                {
                    return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" };
                }
                // These case-insensitive substring checks run before JSON parsing, so a wrong
                // current password is detected even in a non-JSON reply. For example, "Invalid
                // Password" becomes "invalid password" and matches. The returned response is new,
                // with IsSuccess left at its default.
                if (response.ToLower().Contains("user.currentpassword") || response.ToLower().Contains("invalid password"))
                {
                    return new ServiceResponse<string> { ErrorMessage = "Old Password is incorrect." };
                }
                var errorResponseObject = JsonConvert.DeserializeObject<ErrorResponse>(response);
                // Unlike ResetPassword, this check also rejects an empty or whitespace Message, so
                // that case keeps the generic text.
                if (errorResponseObject != null && !string.IsNullOrWhiteSpace(errorResponseObject.Message))
                {
                    errorResponse.ErrorMessage = errorResponseObject.Message.Contains("PasswordHistoryError") ? "You cannot use the last 5 passwords." : errorResponseObject.Message;

                }
                return errorResponse;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }
    }
}
