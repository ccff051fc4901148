/*
 * Wraps the registration web calls. Each public method points a ServiceUrlInfo at the same secure
 * auth0 host path and sends its request through WebServiceHandler.RequestDataAsync. It then maps
 * the raw response string to a ServiceResponse. Any failure, including an exception that is logged
 * through Logger, returns a response carrying the shared apology text, with IsSuccess left unset.
 * No state is kept between calls, so the methods have no required order.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelveTra.Models;

namespace PelveTra.Business
{
    public class RegistrationManager: BaseManager, IRegistrationManager
    {
        public async Task<ServiceResponse<string>> ValidateEmail(string email)
        {
            // The error response is built first so the failure branch and the catch block return
            // the same message.
            var errorResponse = new ServiceResponse<string> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            try 
            {    
                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.ValidateEmail,
                    RequestType = WebServiceRequestType.Post,
                    DNS = "www.customer-portal.example/api/auth0",
                    IsSecure = true,
                };

				var dataValidationRequest = new ValidateEmailRequest
				{
					Email = email,
					UserType = "customer"
				};

				var request = JsonConvert.SerializeObject(dataValidationRequest);
                var responseString = await WebServiceHandler.RequestDataAsync("IsEmailExists", serviceUrlInfo, request);
				// Only the exact, case-sensitive text "false" counts as success. Null, "true",
				// "False", or any error body all return the generic error.
				if (responseString == "false") //means email not in use
				{
					return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" };
				}
				else
				{
					return errorResponse;
				}
            } 
            catch (Exception ex)
            {
				Logger.LogError(ex);
				return errorResponse;
			}
        }

        public async Task<ServiceResponse<RegistrationDataResponse>> ValidateRegistrationData(RegistrationRequest dataValidationRequest, bool hasPolicyNumber = true)
        {
            var errorResponse = new ServiceResponse<RegistrationDataResponse> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            try 
            {
                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.ValidateRegistrationData,
                    RequestType = WebServiceRequestType.Post,
                    DNS = "www.customer-portal.example/api/auth0",
                    IsSecure = true,
                };
                
				// The flag only picks the path: true (the default) calls IsValidCustomer, false
				// calls IsValidCustomerData, with the same JSON body.
				var servicePath = hasPolicyNumber ? "IsValidCustomer" : "IsValidCustomerData";
				var request = JsonConvert.SerializeObject(dataValidationRequest);
                var responseString = await WebServiceHandler.RequestDataAsync(servicePath, serviceUrlInfo, request);
				// An empty or whitespace reply is a failure here, unlike RegisterCustomer where it
				// means success.
				if (string.IsNullOrWhiteSpace(responseString)) { return errorResponse;}
                
                // These checks run in order on the lowercased reply, and the first match wins. A
                // reply containing both "bop" and "already registered" returns "bop". The
                // ErrorMessage is the fixed keyword, not the server's text.
                if (responseString.ToLower().Contains("bop"))
				{ 
                    return new ServiceResponse<RegistrationDataResponse> { ErrorMessage = "bop" }; 
                }
                
                if(responseString.ToLower().Contains("already registered"))
				{
					return new ServiceResponse<RegistrationDataResponse> { ErrorMessage = "already registered" };
				}

				if (responseString.ToLower().Contains("no active policies found"))
				{
					return new ServiceResponse<RegistrationDataResponse> { ErrorMessage = "no active policies found" };
				}

				// The body is parsed as JSON only when no keyword matched. A JSON null gives the
				// generic error, and malformed JSON throws into the catch below.
				var response = JsonConvert.DeserializeObject<RegistrationDataResponse>(responseString);
                if (response == null) { return errorResponse; }
                
				return new ServiceResponse<RegistrationDataResponse>
                {
                    IsSuccess = true,
                    Result = response
                };
            } 
            catch (Exception ex)
            {
				Logger.LogError(ex);
				return errorResponse;
			}
        }

		public async Task<ServiceResponse<string>> ValidateUsername(string username, string userType = "customer")
		{
			var errorResponse = new ServiceResponse<string> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
			try 
			{
				var serviceUrlInfo = new ServiceUrlInfo
				{
					Operation = ServiceType.ValidateUsername,
					RequestType = WebServiceRequestType.Get,
					DNS = "www.customer-portal.example/api/auth0",
					IsSecure = true,
				};
             
				// The values are placed into the query as given. For username "abc" and the
				// default userType, the path becomes
				// IsValidUsername?user.uid=abc&user.userType=customer, sent as a GET with no body.
				var post = string.Format("user.uid={0}&user.userType={1}", username, userType);
				var request = string.Format("IsValidUsername?{0}", post);
				var responseString = await WebServiceHandler.RequestDataAsync(request, serviceUrlInfo, null);
                // Only the exact reply "400" marks the name as taken. Any other reply, including
                // null or empty, is reported as success.
                if (!string.IsNullOrWhiteSpace(responseString) && responseString.Equals("400"))
                {
                    return new ServiceResponse<string> { ErrorMessage = "Username already taken!" };
                }
                
				return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" };
			} 
			catch (Exception ex)
			{
				Logger.LogError(ex);
				return errorResponse;
			}
		}

        public async Task<ServiceResponse<string>> RegisterCustomer(RegistrationRequest registrationRequest)
        {
            // A new instance is made on each call, so overwriting its message below does not
            // affect other calls.
            var errorResponse = new ServiceResponse<string> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            try 
            {    
                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.Register, 
                    RequestType = WebServiceRequestType.Post,
                    DNS = "www.customer-portal.example/api/auth0",
                    IsSecure = true,
                };
                
                var request = JsonConvert.SerializeObject(registrationRequest);
                var responseString = await WebServiceHandler.RequestDataAsync("RegisterUser", serviceUrlInfo, request);
				// For registration, an empty reply means the server accepted the request.
				if (string.IsNullOrWhiteSpace(responseString)) { return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" }; }
                
                // Any non-empty reply is treated as an error body. When it parses with a Message,
                // that text replaces the generic one; otherwise the generic text stays. Non-JSON
                // text throws and is caught.
                var errorDetails = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
                if (errorDetails?.Message != null)
                {
                    errorResponse.ErrorMessage = errorDetails.Message;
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
