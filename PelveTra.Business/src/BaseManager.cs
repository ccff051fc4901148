using System.Net;
using Newtonsoft.Json;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Business
{
    /// <summary>
    /// Base of every manager: logging, web service calls with the session token, lazy access to
    /// the other managers (they reference each other, so they are resolved on first use rather
    /// than injected), the customer transactions history cache and the self-service gate.
    /// </summary>
    public class BaseManager : IBaseManager
    {
        #region Constants

        protected const string SESSION_TIMEOUT = "Session Timeout";
        protected const string GENERIC_ERROR = "We are sorry! Due to technical difficulties, we are unable to process your request at this time.";

        #endregion

        #region Handlers

        private IAppLogService logger;
        protected IAppLogService Logger => logger ??= DependencyProvider.Instance.GetInstance<IAppLogService>();

        private IWebServiceHandler webServiceHandler;
        protected IWebServiceHandler WebServiceHandler => webServiceHandler ??= DependencyProvider.Instance.GetInstance<IWebServiceHandler>();

        private IConfigurationManager configurationHandler;
        protected IConfigurationManager ConfigurationHandler => configurationHandler ??= DependencyProvider.Instance.GetInstance<IConfigurationManager>();

        private IPolicyManager policyManagerHandler;
        protected IPolicyManager PolicyManagerHandler => policyManagerHandler ??= DependencyProvider.Instance.GetInstance<IPolicyManager>();

        private IPaymentManager paymentManagerHandler;
        protected IPaymentManager PaymentManagerHandler => paymentManagerHandler ??= DependencyProvider.Instance.GetInstance<IPaymentManager>();

        private IFundAllocationsManager fundAllocationsHandler;
        protected IFundAllocationsManager FundAllocationsHandler => fundAllocationsHandler ??= DependencyProvider.Instance.GetInstance<IFundAllocationsManager>();

        #endregion

        #region Web Service

        /// <summary>
        /// Sends the request (Newtonsoft JSON) with the session token and reads the body as T.
        /// A refused token gives the error message "Session Timeout".
        /// </summary>
        /// <param name="serviceUrlInfo">operation, verb and host</param>
        /// <param name="path">path (and query) under the host</param>
        /// <param name="request">body; a string is sent as it is</param>
        /// <param name="flag">passed with the WebApi calls; the transport is the same</param>
        protected async Task<ServiceResponse<T>> InvokeWebService<T>(ServiceUrlInfo serviceUrlInfo, string path, object request = null, bool flag = false)
        {
            try
            {
                serviceUrlInfo.AuthenticationInfo ??= BusinessFacade.Instance.AuthenticationToken;
                var body = request is null ? null : request as string ?? JsonConvert.SerializeObject(request);

                using var response = await WebServiceHandler.SendAsync(path, serviceUrlInfo, body);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return new ServiceResponse<T> { ErrorMessage = SESSION_TIMEOUT };
                }

                return await ReadServiceResponse<T>(response);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new ServiceResponse<T> { ErrorMessage = GENERIC_ERROR };
            }
        }

        /// <summary>
        /// Reads a response: success gives the body as T (a plain-text body as it is when T is
        /// string); failure gives the message of the service's ErrorResponse, or the generic one.
        /// </summary>
        protected static async Task<ServiceResponse<T>> ReadServiceResponse<T>(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                ErrorResponse error = null;
                try
                {
                    error = JsonConvert.DeserializeObject<ErrorResponse>(body);
                }
                catch (JsonException)
                {
                    // Not an ErrorResponse body: the generic message stays.
                }

                return new ServiceResponse<T> { ErrorMessage = error?.Message ?? error?.ErrorMessage ?? GENERIC_ERROR };
            }

            var result = typeof(T) == typeof(string) && !body.TrimStart().StartsWith('"')
                ? (T)(object)body
                : JsonConvert.DeserializeObject<T>(body);
            return new ServiceResponse<T> { IsSuccess = true, Result = result };
        }

        #endregion

        #region Customer Transactions History

        /// <summary>
        /// Gets the customer's request history, fetched once and cached on the facade until it is
        /// nulled. Returns null when it is unavailable.
        /// </summary>
        protected async Task<CustomerTransactionsHistory> GetCustomerTransactionsHistory()
        {
            try
            {
                if (BusinessFacade.Instance.CustomerTransactionsHistory != null)
                {
                    return BusinessFacade.Instance.CustomerTransactionsHistory;
                }

                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.CustomerTransactionsHistory,
                    RequestType = WebServiceRequestType.GET
                };

                var response = await InvokeWebService<CustomerTransactionsHistory>(serviceUrlInfo, $"customers/{BusinessFacade.Instance.UserName}/transactionshistory/v1");
                if (!response.IsSuccess || response.Result is null)
                {
                    return null;
                }

                BusinessFacade.Instance.CustomerTransactionsHistory = response.Result;
                return response.Result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        #endregion

        #region Eligibility

        /// <summary>
        /// First gate of the self-service policy transactions (allocation change, loan and
        /// withdrawal): the login must come from an allowed country and the policy must be active
        /// with its information and not restricted.
        /// </summary>
        protected bool IsEligibileForPolicyTransactions(Policy policy)
        {
            return BusinessFacade.Instance.IsLoginInsideAllowedCountries
                && !policy.IsInactive && !policy.IsNoInfo && !policy.IsRestricted;
        }

        #endregion

        /// <summary>
        /// Managers hold nothing to release.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
