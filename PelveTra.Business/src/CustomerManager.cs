/*
 * Builds and sends the customer-related web service requests: customer and policy-role details,
 * consent and terms, notification settings, address and contact updates, contact confirmation, the
 * blog feed, TPA details, e-mail sending and paperless preferences. Most read calls go through the
 * inherited InvokeWebService helper, which returns a typed ServiceResponse. The update and send
 * calls instead serialize the body with Json.NET themselves, attach the authentication token and
 * read the raw response string: exactly "true" means success, text containing "authentication
 * failed" becomes "Session Timeout", and anything else is parsed as an ErrorResponse for its
 * message. All requests take the user name, token, current customer and account list from the
 * shared BusinessFacade singleton. GetNotificationsSettings stores the medium list on that
 * singleton, and UpdateNotificationSettings depends on it, so the read must run before the update.
 */
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Business;

/// <summary>
/// Manage CustomerManager
/// </summary>
public class CustomerManager : BaseManager, ICustomerManager
{
    #region ICustomerManager Members

    #region Get Customer Details

    /// <summary>
    /// Get details of customer
    /// </summary>
    /// <returns>CustomerDetails</returns>
    public async Task<ServiceResponse<CustomerDetails>> GetCustomerDetails(string partyId = null)
    {
        // Read-only request. It passes no explicit token or secure flag and leaves those to the
        // shared invoke helper.
        ServiceUrlInfo serviceUrlInfo = new()
        {
            Operation = ServiceType.CustomerDetails,
            RequestType = WebServiceRequestType.GET
        };

        // The user name becomes the last path segment. For user "u1" this gives
        // "customers/customersdetails/v2/u1".
        string service = $"customers/customersdetails/v2/{BusinessFacade.Instance.UserName}";

        // A null, empty or whitespace partyId is left off. Otherwise it is added as a query
        // string, so partyId "42" gives ".../v2/u1?partyId=42".
        if (!string.IsNullOrWhiteSpace(partyId))
        {
            service += $"?partyId={partyId}";
        }

        return await InvokeWebService<CustomerDetails>(serviceUrlInfo, service);
    }
    #endregion

    #region Get Policy Role Details

    /// <summary>
    /// Get details of PolicyRole
    /// </summary>
    /// <returns>ServiceResponse PolicyRoleResponse</returns>
    public async Task<ServiceResponse<PolicyRoleResponse>> GetPolicyRoleDetails()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.GetPolicyRoleDetails,
            RequestType = WebServiceRequestType.POST
        };
       // The body is built from the customer already held on the facade, so customer details must
       // be loaded before this call.
       PolicyRoleRequest policyRoleRequest = GetPolicyRoleRequest();

       return await InvokeWebService<PolicyRoleResponse>(serviceUrlInfo, "customers/getcustomerspolicyrole/v1", policyRoleRequest);
    }

    /// <summary>
    /// Builds the POST body for the policy-role lookup, with one entry for each policy of the
    /// current customer.
    /// </summary>
    private PolicyRoleRequest GetPolicyRoleRequest()
    {
        var policyRoleRequestItems = new List<PolicyRoleRequestItem>();

        // CurrentCustomer and its PolicyList are dereferenced without a null check, so both must
        // be set first. An empty list gives a request with an empty PolicyRoleList.
        foreach (var item in BusinessFacade.Instance.CurrentCustomer.PolicyList)
        {
            // Only the policy number, role assignment identifier and system code of each policy
            // are sent. Items keep the order of PolicyList.
            policyRoleRequestItems.Add(new PolicyRoleRequestItem()
            {
                PolicyNumber = item.PolicyNumber,
                ContractRoleAssignmentIdentifier = item.ContractRoleAssignmentIdentifier,
                SystemCode = item.SystemCode
            });
        }

        // The customer is identified by the login user name, not by a party or profile id.
        var policyRoleRequest = new PolicyRoleRequest()
        {
            CustomerId = BusinessFacade.Instance.UserName,
            PolicyRoleList = policyRoleRequestItems
        };

        return policyRoleRequest;
    }
    #endregion

    #region Set Consent To Do Business And Terms Flag

    /// <summary>
    /// Handles service request to update consent to do business flag
    /// </summary>
    /// <returns>ServiceResponse<string></returns>
    public async Task<ServiceResponse<string>> UpdateConsentAndTermsFlags(string addressState)
    {
        // Starts out holding the generic apology text. It is returned on every failure path unless
        // the service supplies a message of its own.
        var errorResponse = new ServiceResponse<string>()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };
        try
        {
            // PUT to a secure endpoint with the caller's token. This call sets a Timeout of
            // 120000, while the other update calls leave Timeout unset.
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.UpdateConsentAndTerms,
                RequestType = WebServiceRequestType.PUT,
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationToken,
                IsSecure = true,
                Timeout = 120000
            };

            // The body is serialized here and passed as a string, rather than as an object to
            // InvokeWebService.
            var serviceRequest = JsonConvert.SerializeObject(new ProfileUpdateRequest
            {
                UserProfileId = BusinessFacade.Instance.UserAccountList[0].UserProfileId,
                PartyId = BusinessFacade.Instance.UserAccountList[0].ProfileId,
                ConsentToDoBusinessFlag = "Y",
                TermsAcceptedFlag = "Y",
                Type = "PUT",
                States = [addressState],
                UseMarketingOptOutFlagrname = null
            });

            var responseString = await WebServiceHandler.RequestDataAsync("customers/addupdateconsentandterms/v1", serviceUrlInfo, serviceRequest);

            // Only the exact text "true" counts as success. A value such as "True" or "\"true\""
            // falls through to error parsing.
            if (!string.IsNullOrWhiteSpace(responseString) && responseString == "true")
            {
                return new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" };
            }

            // A non-JSON body makes Json.NET throw, which the catch handles. A parsed object with
            // no Message keeps the default apology text.
            var errorRes = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
            if (errorRes is { Message: not null })
            {
                errorResponse.ErrorMessage = errorRes.Message;
            }
            return errorResponse;
        }
        catch (Exception ex)
        {
            ex.LogError();
            return errorResponse;
        }
    }
    #endregion

    #region Set Notifications settings

    /// <summary>
    /// Turns the notification catalogue and the user's sign-ups into one Notifications row per
    /// notification type, each with email and text flags. On a failed or empty service reply it
    /// returns a response with no result, or with "Session Timeout" passed through.
    /// </summary>
    public async Task<ServiceResponse<List<Notifications>>> GetNotificationsSettings()
    {
        try
        {
            ServiceResponse<NotificationsResponse> notificationsResponse = await GetNotifications();
            if (!notificationsResponse.IsSuccess || notificationsResponse.Result == null)
            {
                // Only the session timeout message is forwarded. Any other failure becomes a
                // response with IsSuccess unset and no message.
                if (notificationsResponse.ErrorMessage == "Session Timeout")
                {
                    return new ServiceResponse<List<Notifications>>
                    {
                        ErrorMessage = "Session Timeout"
                    };
                }

                return new ServiceResponse<List<Notifications>>();
            }

            //Get notification list with mediums
            IList<Notification> notificationList = notificationsResponse.Result.Notifications;
            // Also saves the medium list on the facade for UpdateNotificationSettings. When
            // Mediums is null, null is saved and a later update returns null.
            List<Medium> allMedia = BusinessFacade.Instance.NotificationMedia = notificationsResponse.Result.Mediums?.ToList();

            //Get user notification list
            IList<UserSignUp> userNotifications =
            notificationsResponse.Result.Preferences is { Count: > 0 } ? notificationsResponse.Result.Preferences[0].UserSignUp : null;

            // An empty or missing catalogue returns null, not a response object, so callers must
            // check for null as well as IsSuccess.
            if (notificationList == null || notificationList.Count == 0)
            {
                return null;
            }

            var notificationSignup = new List<Notifications>();

            foreach (var item in notificationList)
            {
                var notification = new Notifications
                {
                    NotificationItemId = item.NotificationTypeId,
                    NotificationItem = item.NotificationType
                };

                // If either the medium list or the user's sign-ups is empty or missing, the row is
                // added without setting either flag. Every catalogue type therefore appears in the
                // result, subscribed or not.
                if (allMedia.HasValidItem() && userNotifications.HasValidItem())
                {
                    //user subscriptions for each notification type
                    var currentUserSignUps =
                    userNotifications.Where(s => s.NotificationTypeId == item.NotificationTypeId);

                    // A type may have several sign-up records. All of them are merged into one
                    // row, so any record naming a medium turns that flag on.
                    if (currentUserSignUps.Count() > 0)
                    {
                        foreach (var userSignUps in currentUserSignUps)
                        {
                            //medium ids from above
                            var mediumIds = userSignUps.NotificationMediumIdList;

                            //to check against medium ids to map medium name to notification
                            if (mediumIds.HasValidItem())
                            {
                                foreach (var mediumItem in mediumIds)
                                {
                                    // Looks up each medium id by name, ignoring case. If medium 3
                                    // is named "Email", id 3 sets EmailSelected. An id missing
                                    // from the medium list gives null and matches no case, and
                                    // names other than EMAIL or SMS are ignored.
                                    switch (allMedia.Where(s => s.NotificationMediumId == mediumItem).Select(s => s.NotificationMedium).FirstOrDefault()?.ToUpper())
                                    {
                                        case "EMAIL":
                                            notification.EmailSelected = true;
                                            break;
                                        case "SMS":
                                            notification.TextSelected = true;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // Both branches add the row, so the result keeps the catalogue's order and
                    // count.
                    notificationSignup.Add(notification);
                } // if item has mediums and user prefs
                else
                {
                    notificationSignup.Add(notification);
                }
            }

            return new ServiceResponse<List<Notifications>>() { IsSuccess = true, Result = notificationSignup };
        }
        catch (Exception ex)
        {
            ex.LogError();
            // Any exception is logged and the caller receives null, not an error response.
            return null;
        }
    }

    /// <summary>
    /// Fetches the catalogue, media and preferences for the current user in a single GET. It is
    /// called only by GetNotificationsSettings.
    /// </summary>
    private async Task<ServiceResponse<NotificationsResponse>> GetNotifications()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.GetNotifications,
            RequestType = WebServiceRequestType.GET,
        };

        string service = string.Format("customers/{0}/getnotificationdata/v1", BusinessFacade.Instance.UserName);

        return await InvokeWebService<NotificationsResponse>(serviceUrlInfo, service);
    }

    /// <summary>
    /// Turns the per-type email and text flags back into sign-up records and posts them along with
    /// the customer's name, email and phone. It returns null if the user name or the stored media
    /// list is missing.
    /// </summary>
    public async Task<ServiceResponse<string>> UpdateNotificationSettings
(List<Notifications> notificationsList)
    {
        try
        {
            var username = BusinessFacade.Instance.UserName;

            var notificationMedia = BusinessFacade.Instance.NotificationMedia;

            // NotificationMedia is filled only by GetNotificationsSettings. If that has not run,
            // or it got no media, nothing is sent and null is returned.
            if (string.IsNullOrWhiteSpace(username) || notificationMedia == null || notificationMedia.Count == 0)
            {
                return null;
            }

            //get email, text from media entity
            var contactList = BusinessFacade.Instance.CurrentCustomer?.Contacts;
            // These defaults remain only when the contact list is null or empty. Otherwise they
            // are replaced by the search results below, which may be null.
            ContactDetails contactEmail = new ContactDetails();
            ContactDetails contactText = new ContactDetails();
            if (contactList is { Count: > 0 })
            {
                // The email contact is the first whose type equals "EM", ignoring case. The phone
                // contact is the first whose type contains "CP", so any type including those
                // letters matches.
                contactEmail = contactList.FirstOrDefault(item => item.ContactType?.ToUpper() == "EM");
                contactText = contactList.FirstOrDefault(item => item.ContactType != null && item.ContactType.ToUpper().Contains("CP"));
            }

            // The ids are taken by medium name, ignoring case. If no medium has that name,
            // FirstOrDefault gives 0, and 0 is what gets sent for a selected channel.
            var emailMediumId = notificationMedia.Where(item => item.NotificationMedium?.ToUpper() == "EMAIL").Select(item => item.NotificationMediumId).FirstOrDefault();
            var textMediumId = notificationMedia.Where(item => item.NotificationMedium?.ToUpper() == "SMS").Select(item => item.NotificationMediumId).FirstOrDefault();

            var userSignups = new List<UserSignUp>();
            foreach (var notification in notificationsList)
            {
                // Types with neither flag set are left out. Submitting rows A (email) and B (none)
                // sends only A, with a medium list holding the email id.
                if (notification.EmailSelected || notification.TextSelected)
                {
                    var userSignup = new UserSignUp()
                    {
                        NotificationTypeId = notification.NotificationItemId,
                        NotificationMediumIdList = new List<int>()
                    };

                    // When both flags are set, the list holds the email id first and then the text
                    // id.
                    if (notification.EmailSelected)
                    {
                        userSignup.NotificationMediumIdList.Add(emailMediumId);
                    }

                    if (notification.TextSelected)
                    {
                        userSignup.NotificationMediumIdList.Add(textMediumId);
                    }

                    userSignups.Add(userSignup);
                }
            }

            // Missing name parts, or contacts not found above, are sent as empty strings rather
            // than null.
            UpdateNotificationsRequest updateNotificationsRequest = new()
            {
                Username = username,
                FirstName = BusinessFacade.Instance.CurrentCustomer?.FirstName ?? string.Empty,
                LastName = BusinessFacade.Instance.CurrentCustomer?.LastName ?? string.Empty,
                Email = contactEmail?.ContactInfo ?? "",
                PhoneNumber = contactText?.ContactInfo ?? "",
                Notifications = userSignups,
            };

            var response =
            await PostNotifications(updateNotificationsRequest);

            // On failure only "Session Timeout" is kept. Any other error message from the service
            // is dropped, and a response with IsSuccess false is returned.
            if (!response.IsSuccess)
            {
                if (response.ErrorMessage == "Session Timeout")
                {
                    return new ServiceResponse<string>()
                    { ErrorMessage = "Session Timeout" };
                }

                return new ServiceResponse<string>()
                { IsSuccess = false };
            }
            // On success the helper's response is returned unchanged.
            return response;
        }
        catch (Exception ex)
        {
            ex.LogError();
            // Any exception, including a null notificationsList, is logged and null is returned.
            return null;
        }
    }

    /// <summary>
    /// POSTs the built request through the shared invoke helper. The result type is string because
    /// the method only forwards success or failure.
    /// </summary>
    private async Task<ServiceResponse<string>> PostNotifications(UpdateNotificationsRequest updateNotificationsRequest)
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.UpdateNotificationsSettings,
            RequestType = WebServiceRequestType.POST
        };

        return await InvokeWebService<string>(serviceUrlInfo, "customers/updatenotificationdata/v1", updateNotificationsRequest);
    }
    #endregion

    #region Update Customer Address

    /// <summary>
    /// Handles service request to update customer address
    /// </summary>
    /// <returns>ServiceResponse<string></returns>
    public async Task<ServiceResponse<string>> UpdateCustomerAddress(UpdateAddressRequest updateAddressRequest)
    {
        // Default message returned for an empty reply, an exception or an error body without its
        // own message.
        var errorResponse = new ServiceResponse<string>()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };
        try
        {
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.UpdateCustomerAddress,
                RequestType = WebServiceRequestType.PUT,
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationToken,
                IsSecure = true
            };

            // The caller's request object is sent as it is. No fields are checked or filled in
            // here.
            var serviceRequest = JsonConvert.SerializeObject(updateAddressRequest);
            string service = string.Format("customers/{0}/addresschange/v1", BusinessFacade.Instance.UserName);

            var responseString = await WebServiceHandler.RequestDataAsync(service, serviceUrlInfo, serviceRequest);
            // An empty or whitespace reply is a failure. The check has to run before the ToLower
            // call below, which would throw on null.
            if (string.IsNullOrWhiteSpace(responseString))
            {
                return errorResponse;
            }

             // Matched without regard to case anywhere in the reply. It is mapped to "Session
             // Timeout" so that callers can handle an expired token the same way the shared helper
             // does.
             if (responseString.ToLower().Contains("authentication failed"))
            {
                return new ServiceResponse<string> { ErrorMessage = "Session Timeout" };
            }

            else if (responseString == "true")
            {
                return new ServiceResponse<string>() { IsSuccess = true, Result = "SUCCESS" };
            }
            else
            {
                // Anything other than "true" is read as an ErrorResponse. Its Message replaces the
                // default only when present.
                var errorRes = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
                if (errorRes is { Message: not null })
                {
                    errorResponse.ErrorMessage = errorRes.Message;
                }
                return errorResponse;
            }
        }
        catch (Exception ex)
        {
            ex.LogError();
            return errorResponse;
        }
    }
    #endregion

    #region Update Contact Details

    /// <summary>
    /// Handles service request to update customer contact
    /// </summary>
    /// <returns>ServiceResponse<string></returns>
    public async Task<ServiceResponse<string>> UpdateCustomerContact(UpdateContactRequest updateContactRequest)
    {
        var errorResponse = new ServiceResponse<string>()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };
        try
        {
            // Unlike the address update, the contact update uses POST, with the user name placed
            // in the path.
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.UpdateContactInformation,
                RequestType = WebServiceRequestType.POST,
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationToken,
                IsSecure = true
            };

            var serviceRequest = JsonConvert.SerializeObject(updateContactRequest);
            string service = string.Format("customers/{0}/contactinfoupdate/v1", BusinessFacade.Instance.UserName);
            var responseString = await WebServiceHandler.RequestDataAsync(service, serviceUrlInfo, serviceRequest);
            // The reply is checked in this order: empty, then authentication failure, then exact
            // "true", then error body.
            if (string.IsNullOrWhiteSpace(responseString))
            {
                return errorResponse;
            }

            if (responseString.ToLower().Contains("authentication failed"))
            {
                return new ServiceResponse<string> { ErrorMessage = "Session Timeout" };
            }

            else if (responseString == "true")
            {
                return new ServiceResponse<string>() { IsSuccess = true, Result = "SUCCESS" };
            }
            else
            {
                var errorRes = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
                if (errorRes is { Message: not null })
                {
                    errorResponse.ErrorMessage = errorRes.Message;
                }

                // This check runs after the Message check. For error code "174", ErrorMessage
                // overrides any Message, including with null if ErrorMessage is absent.
                if (errorRes != null && errorRes.ErrorCode == "174")
                {
                    errorResponse.ErrorMessage = errorRes.ErrorMessage;
                }
                return errorResponse;
            }
         }
        catch (Exception ex)
        {
            ex.LogError();
            return errorResponse;
        }
    }

    /// <summary>
    /// Get details of Contact
    /// </summary>
    /// <returns>CustomerContactsResponse</returns>
    public async Task<ServiceResponse<CustomerContactsResponse>> GetContactDetails()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.GetContactInformation,
            RequestType = WebServiceRequestType.GET
        };

        // The format call already gives the path, so the interpolation around it adds nothing. For
        // user "u1" the path is "customers/contactinfo/v1/u1".
        string service = $"{string.Format("customers/contactinfo/v1/{0}", BusinessFacade.Instance.UserName)}";

        return await InvokeWebService<CustomerContactsResponse>(serviceUrlInfo, service);
    }
    #endregion

    #region Get Contact Confirmation Status

    /// <summary>
    /// Get Contact details confirmation status
    /// </summary>
    /// <returns>bool </returns>
    public async Task<ServiceResponse<bool>> GetContactConfirmationStatus()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.GetContactConfirmationStatus,
            RequestType = WebServiceRequestType.POST,
        };

        // The user name is sent wrapped in a ValueRequest as the POST body, not in the URL.
        ValueRequest<string> wsRequest = new(BusinessFacade.Instance.UserName);
        return await InvokeWebService<bool>(serviceUrlInfo, "customers/getcontactconfirmationstatus/v1", wsRequest);
    }
    #endregion

    #region Update Confirmation Status

    /// <summary>
    /// Update Contact details confirmation status
    /// </summary>
    /// <returns>bool </returns>
    public async Task<ServiceResponse<bool>> ConfirmContactDetails()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.ContactUpdateConfirmation,
            RequestType = WebServiceRequestType.POST,
        };

        // Same body shape as the status query. Only the endpoint differs.
        ValueRequest<string> wsRequest = new ValueRequest<string>(BusinessFacade.Instance.UserName);

        return await InvokeWebService<bool>(serviceUrlInfo, "customers/contactconfirmation/v1", wsRequest);
    }
    #endregion

    #region Get RSS Feeds

    /// <summary>
    /// Get the latest RSS feed item
    /// </summary>        
    /// <returns>FeedItem</returns>
    public async Task<ServiceResponse<FeedItem>> GetRSSFeeds()
    {
        // Every failure in the feed fetch returns this apology message. No service error text is
        // passed on.
        var errorResponse = new ServiceResponse<FeedItem>()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };
        try
        {
            // DNS points this request at a separate blog host instead of the default service host.
            // The token is attached here as well.
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.GetRSSFeeds,
                RequestType = WebServiceRequestType.GET,
                DNS= "blog.example",
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationToken,
                IsSecure = true,
                Timeout = 120000
            };
            var responseString = await WebServiceHandler.RequestRSSFeedAsync("feed", serviceUrlInfo);
            // A reply that parses as a whole integer is taken as a status code, not feed XML, and
            // treated as failure.
            if (string.IsNullOrWhiteSpace(responseString) || int.TryParse(responseString, out _))
            {
                return errorResponse;
            }

            // A feed with no item element yields null, which is reported with the same generic
            // error.
            var resultFeedItem = await ParseFeed(responseString);
            if (resultFeedItem == null)
            {
                return errorResponse;
            }
            return new ServiceResponse<FeedItem>() { IsSuccess = true, Result = resultFeedItem };
        }
        catch (Exception ex)
        {
            ex.LogError();
            return errorResponse;
        }
    }

    /// <summary>
    /// Returns only the first item element of the RSS document, or null if there is none. Parsing
    /// runs on the thread pool through Task.Run.
    /// </summary>
    private async Task<FeedItem> ParseFeed(string rss)
    {
        XNamespace dc = "http://purl.org/dc/elements/1.1/";
        return await Task.Run(() =>
        {
            // Malformed XML throws here. The exception comes back through the awaited task and is
            // caught by GetRSSFeeds.
            var xDoc = XDocument.Parse(rss);
            var element = xDoc.Descendants("item").FirstOrDefault();
            if (element != null)
            {

                XElement descriptionElm = element.Element("description");
                XElement imageElm = element.Element("enclosure");
                XElement authorImageElm = element.Element("author");
                // Each missing child element gives null for its field instead of throwing.
                return new FeedItem
                {
                    Title = element.Element("title")?.Value,
                    Description = descriptionElm is not null ? WebUtility.HtmlDecode(descriptionElm.Value) : null,
                    Link = (element.Element("link"))?.Value,
                    PublishDate = element.Element("pubDate")?.Value,
                    Image = imageElm is null ? null : (string)imageElm.Attribute("url"),
                    Author = element.Element(dc + "creator")?.Value,
                    AuthorImage = authorImageElm == null ? null : (string)authorImageElm.Element("img")?.Attribute("src"),
                    IsAuthorImageVisible = authorImageElm != null
                };
            }
            return null;
        });
    }

    #endregion

    #region Get TPA Details

    /// <summary>
    /// Get details of TPA
    /// </summary>
    /// <returns>ServiceResponse  TPAServiceResponse</returns>
    public async Task<ServiceResponse<TPAServiceResponse>> GetTPADetails()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.TPADetails,
            RequestType = WebServiceRequestType.POST
        };
        // The request lists only the current customer's restricted-annuity policies. It may carry
        // no policy numbers at all.
        TPAServiceRequest tpaServiceRequest = GetTPAServiceRequest();

        var response = await InvokeWebService<List<TPAServiceResponseArray>>(serviceUrlInfo, "customers/policies/policytpadetails/v1", tpaServiceRequest);

        // Only a null Result is treated as failure. The helper's own IsSuccess and error message
        // are not consulted here.
        if (response.Result == null)
        {
            return new ServiceResponse<TPAServiceResponse> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
        }

        // The raw array from the service is wrapped in the response type callers expect.
        var tpaServiceResult = new TPAServiceResponse() { TPAResponseArray = response.Result };

        return new ServiceResponse<TPAServiceResponse>() { IsSuccess = true, Result = tpaServiceResult };
    }

    /// <summary>
    /// Collects the numbers of the current customer's policies that qualify for the TPA lookup.
    /// </summary>
    private TPAServiceRequest GetTPAServiceRequest()
    {
        // A policy qualifies when its trimmed, upper-cased annuity type is in
        // LSWVTG_RESTRICTED_ANNUITIES and its EmployerId is not "9999E". A null annuity type is
        // tested as null.
        var query = BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(p =>
            Constants.LSWVTG_RESTRICTED_ANNUITIES.Contains(p.AnnuityType?.Trim().ToUpper()) &&
            p.EmployerId != "9999E");

        IEnumerable<string> allPolicyNumbers = query?.Select(p => p.PolicyNumber);

        // When no policy qualifies, an empty request with PolicyNumbers not set is returned, and
        // the service is still called.
        if (allPolicyNumbers != null && allPolicyNumbers.Count() > 0)
        {
            TPAServiceRequest tpaServiceRequest = new TPAServiceRequest()
            {
                PolicyNumbers = allPolicyNumbers.ToList()
            };
            return tpaServiceRequest;
        }
        return new TPAServiceRequest();
    }
    #endregion

    #region Email Notification
    /// <summary>
    /// Sends the caller's email request to a user-specific endpoint. It reads the raw reply the
    /// same way as the address and contact updates.
    /// </summary>
    public async Task<ServiceResponse<string>> SendEmail(SendEmailRequest sendEmailRequest)
    {
        var errorResponse = new ServiceResponse<string>()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };
        try
        {
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.SendEmailNotification,
                RequestType = WebServiceRequestType.POST,
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationToken,
                IsSecure = true
            };
            var service = string.Format("customers/{0}/notifications/v2", BusinessFacade.Instance.UserName);
            var serviceRequest = JsonConvert.SerializeObject(sendEmailRequest);
            var responseString = await WebServiceHandler.RequestDataAsync(service, serviceUrlInfo, serviceRequest);

            // An empty reply is checked first, so the ToLower below never runs on null.
            if (string.IsNullOrWhiteSpace(responseString))
            {
                return errorResponse;
            }
            else if (responseString.ToLower().Contains("authentication failed"))
            {
                return new ServiceResponse<string> { ErrorMessage = "Session Timeout" };
            }
            else if (responseString == "true")
            {
                return new ServiceResponse<string>() { IsSuccess = true, Result = "SUCCESS" };
            }
            else
            {
                // A reply that is not JSON throws inside Json.NET and returns the default message
                // through the catch.
                var errorRes = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
                if (errorRes is { Message: not null })
                {
                    errorResponse.ErrorMessage = errorRes.Message;
                }

                return errorResponse;
            }
        }
        catch (Exception ex)
        {
            ex.LogError();
            return errorResponse;
        }
    }
    #endregion

    #region Paperless Preferences

    /// <summary>
    /// Reads the paperless setting for the current user, sending the user name as the POST body.
    /// </summary>
    public async Task<ServiceResponse<GetPaperlessPreferenceResponse>> GetPaperlessPreference()
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.GetPaperlessPreference,
            RequestType = WebServiceRequestType.POST
        };

        ValueRequest<string> wsRequest = new(BusinessFacade.Instance.UserName);
        return await InvokeWebService<GetPaperlessPreferenceResponse>(serviceUrlInfo, "notifications/getpaperlesspreferences", wsRequest);
    }

    /// <summary>
    /// Stores the chosen paperless option. The current user is recorded both as owner and as
    /// creator.
    /// </summary>
    public async Task<ServiceResponse<bool>> UpdatePaperlessPreference(bool paperlessOption)
    {
        ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo()
        {
            Operation = ServiceType.UpdatePaperlessPreference,
            RequestType = WebServiceRequestType.POST,
        };

        UpdatePaperlessPreferenceRequest updatePaperlessPreferenceRequest = new()
        {
            UserId = BusinessFacade.Instance.UserName,
            CreatedBy = BusinessFacade.Instance.UserName,
            PaperLess = paperlessOption,
            DataSource = "MOBILEAPP_CUSTOMER"
        };

        return await InvokeWebService<bool>(serviceUrlInfo, "notifications/addupdatepaperlesspreferences", updatePaperlessPreferenceRequest);
    }
    #endregion

    #endregion

}
