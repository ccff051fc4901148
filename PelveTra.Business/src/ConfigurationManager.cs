/*
 * Keeps app settings and per-customer flags in local repositories, and serves feature settings
 * from remote configuration. Stored rows are keyed by BusinessFacade.Instance.UserName, so a user
 * name must be set before most calls. Master and mobile configuration are fetched through
 * InvokeWebService and cached on BusinessFacade. The version check, maintenance alert, allowed
 * countries, inbox templates, product content and fund configuration all read from those caches.
 * Push registration links the stored PUSH_DEVICE_TOKEN setting to a server call guarded by the
 * RegisterDevice login flag. Deep links lead to page navigation or WeakReferenceMessenger
 * messages, and ClearLoginData drops the caches and session state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Devices;

using CommunityToolkit.Mvvm.Messaging;

using PelveTra.DataAccess;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Business;

public class ConfigurationManager : BaseManager, IConfigurationManager
{
    #region Keys

    /// <summary>
    /// Keys of the dictionary returned by GetInboxMessageTemplate.
    /// </summary>
    private const string APP_TITLE = "App_Title";
    private const string APP_MESSAGE = "App_Message";
    /// <summary>
    /// Product class names accepted by GetProductContent. Some map to themselves and others map to
    /// the short display names further down.
    /// </summary>
    private const string ANNUITY_FIXED = "AnnuityFixed";
    private const string ANNUITY_INDEXED = "AnnuityIndexed";
    private const string INDEXED_UNIVERSAL_LIFE = "Indexed Universal Life";
    private const string TERM_LIFE = "Term Life";
    private const string UNIVERSAL_LIFE = "Universal Life";
    private const string WHOLE_LIFE = "Whole Life";
    /// <summary>
    /// Short display names that GetProductContent matches against DisplayName in
    /// ProductDetailsList.
    /// </summary>
    private const string UL = "UL";
    private const string TERM = "Term";
    private const string IUL = "IUL";

    #endregion

    #region Properties

    /// <summary>
    /// Each repository is resolved from DependencyProvider on first access and kept in its backing
    /// field for later calls.
    /// </summary>
    private IConfigurationRepository configurationRepo;
    private IConfigurationRepository ConfigurationRepo => configurationRepo
        ?? (configurationRepo = DependencyProvider.Instance.GetInstance<IConfigurationRepository>());

    private ICustomerLoginRepository customerLoginRepo;
    private ICustomerLoginRepository CustomerLoginRepo => customerLoginRepo
        ?? (customerLoginRepo = DependencyProvider.Instance.GetInstance<ICustomerLoginRepository>());

    private INBPolicyInfoRepository nbPolicyInfoRepo;
    private INBPolicyInfoRepository NBPolicyInfoRepo => nbPolicyInfoRepo
        ?? (nbPolicyInfoRepo = DependencyProvider.Instance.GetInstance<INBPolicyInfoRepository>());

    private IPolicyDocumentsInfoRepository policyDocumentsInfoRepo;
    private IPolicyDocumentsInfoRepository PolicyDocumentsInfoRepo => policyDocumentsInfoRepo
        ?? (policyDocumentsInfoRepo = DependencyProvider.Instance.GetInstance<IPolicyDocumentsInfoRepository>());

    private IBaseRepository<DismissedReturnedPaymentInfo> returnedPaymentInfoRepo;
    private IBaseRepository<DismissedReturnedPaymentInfo> ReturnedPaymentInfoRepo => returnedPaymentInfoRepo
        ?? (returnedPaymentInfoRepo = DependencyProvider.Instance.GetInstance<IBaseRepository<DismissedReturnedPaymentInfo>>());

    #endregion

    #region Methods

    /// <summary>
    /// Returns an empty string rather than null when the key is not stored, so callers test the
    /// result with IsNullOrWhiteSpace.
    /// </summary>
    public string GetConfigurationItemValue(string key)
    {
        var configuration = GetConfigurationItem(key);
        if (configuration is null)
        {
            return string.Empty;
        }

        return configuration.Value;
    }

    /// <summary>
    /// Updates the stored row when the key exists and creates one otherwise. The count returned by
    /// SaveItem is discarded.
    /// </summary>
    public void SaveConfigurationItem(string key, string value)
    {
        var configuration = GetConfigurationItem(key);
        if (configuration is null)
        {
            configuration = new Configuration
            {
                Key = key,
                Value = value
            };
        }
        else
        {
            configuration.Value = value;
        }

        _ = ConfigurationRepo.SaveItem(configuration);
    }

    private Configuration GetConfigurationItem(string key)
    {
        return ConfigurationRepo.GetConfigurationItemByKey(key);
    }
    
    /// <summary>
    /// Loads or creates the current user's login record and applies one flag change before saving.
    /// A newly created record starts with the current local time as LoginTime.
    /// </summary>
    public int SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType updateType)
    {
        var customerLogin = CustomerLoginRepo.GetCustomerLoginDetails(BusinessFacade.Instance.UserName);
        if (customerLogin is null)
        {
            customerLogin = new CustomerLogin
            {
                CustomerId = BusinessFacade.Instance.UserName,
                LoginTime = DateTime.Now
            };
        }

        return UpdateCustomerLogin(customerLogin, updateType);
    }

    /// <summary>
    /// Each update type changes one field, and a value not listed in the switch saves the record
    /// unchanged. Returns the repository's SaveItem result.
    /// </summary>
    private int UpdateCustomerLogin(CustomerLogin customerLogin, CustomerLoginRepositoryUpdateType updateType)
    {
        switch (updateType)
        {
            case CustomerLoginRepositoryUpdateType.DismissAutoPaymentFeature:
                customerLogin.HasAutoPaymentFeatureDismissed = true;
                break;
            case CustomerLoginRepositoryUpdateType.RegisterDevice:
                // Runs before the flag is set. The other customers' registrations are reset first,
                // and then only the current user's record is marked as registered.
                CustomerLoginRepo.ResetOtherCustomersDeviceRegistration(BusinessFacade.Instance.UserName);
                customerLogin.HasDeviceRegistered = true;
                break;
            case CustomerLoginRepositoryUpdateType.FeedbackActionTaken:
                customerLogin.HasFeedbackActionTaken = true;
                break;
            case CustomerLoginRepositoryUpdateType.UpdateLoginCount:
                // ShouldDisplayFeedbackCard reads this count and needs it to be at least three.
                customerLogin.LoginCount++;
                break;
            case CustomerLoginRepositoryUpdateType.SetupWelcome:
                customerLogin.HasWelcomeSetupDone = true;
                break;
        }

        return CustomerLoginRepo.SaveItem(customerLogin);
    }

    /// <summary>
    /// Uses the same load-or-create step as SaveCustomerLoginDetails, but clears
    /// HasWelcomeSetupDone so the welcome setup counts as not done.
    /// </summary>
    public int ResetWelcomeSetUpDetails()
    {
        var customerLogin = CustomerLoginRepo.GetCustomerLoginDetails(BusinessFacade.Instance.UserName);
        if (customerLogin is null)
        {
            customerLogin = new CustomerLogin
            {
                CustomerId = BusinessFacade.Instance.UserName,
                LoginTime = DateTime.Now
            };
        }

        customerLogin.HasWelcomeSetupDone = false;
        return CustomerLoginRepo.SaveItem(customerLogin);
    }

    /// <summary>
    /// Reports whether the chosen flag equals value. With no record the answer is false for either
    /// value. Types without a mapped flag read as false, so asking about FeedbackActionTaken with
    /// value false returns true even when that flag is set.
    /// </summary>
    public bool CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType updateType, bool value = true)
    {
        var customerLogin = CustomerLoginRepo.GetCustomerLoginDetails(BusinessFacade.Instance.UserName);
        if (customerLogin is null)
        {
            return false;
        }
     
        var isDone = updateType switch
        {
            CustomerLoginRepositoryUpdateType.DismissAutoPaymentFeature => customerLogin.HasAutoPaymentFeatureDismissed,
            CustomerLoginRepositoryUpdateType.RegisterDevice => customerLogin.HasDeviceRegistered,
            CustomerLoginRepositoryUpdateType.SetupWelcome => customerLogin.HasWelcomeSetupDone,
            _ => false,
        };

        return isDone == value;
    }

    /// <summary>
    /// Always inserts a new row for the current user, built from the returned payment's policy
    /// number, payment type, loan code and transaction date.
    /// </summary>
    public int SaveReturnedPaymentInfo(ReturnedPaymentInfo item)
    {
        var returnedPayment = new DismissedReturnedPaymentInfo
        {
            CustomerId = BusinessFacade.Instance.UserName,
            PolicyNumber = item.PolicyNumber,
            PaymentType = item.PaymentType,
            LoanCode = item.LoanCode,
            TransactionDate = item.RetunredTransDate
        };

        return ReturnedPaymentInfoRepo.SaveItem(returnedPayment);
    }

    /// <summary>
    /// Returns null when the repository has no valid items. It returns an empty list when items
    /// exist but none belong to the current customer.
    /// </summary>
    public List<DismissedReturnedPaymentInfo> GetDismissedReturnedPaymentCardsList()
    {
        var items = ReturnedPaymentInfoRepo.GetItems();
        if (!items.HasValidItem())
        {
            return null;
        }

        return items.Where(p => p.CustomerId == BusinessFacade.Instance.UserName).Distinct().ToList();
    }

    /// <summary>
    /// True from the third counted login onward, until the feedback action is recorded. Without a
    /// login record it is false.
    /// </summary>
    public bool ShouldDisplayFeedbackCard()
    {
        var customerLogin = CustomerLoginRepo.GetCustomerLoginDetails(BusinessFacade.Instance.UserName);
        return (customerLogin is not null && customerLogin.LoginCount >= 3 && !customerLogin.HasFeedbackActionTaken);
    }

    /// <summary>
    /// Blank tokens are ignored. A changed token replaces the stored PUSH_DEVICE_TOKEN.
    /// Registration is then started on a background task whether or not the token changed, and its
    /// result is discarded.
    /// </summary>
    public void SaveNotificationDeviceToken(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            return;
        }

        string tokenValue = GetConfigurationItemValue("PUSH_DEVICE_TOKEN");
        if (token != tokenValue)
        {
            SaveConfigurationItem("PUSH_DEVICE_TOKEN", token);
        }

        _ = Task.Run(async () => { return await RegisterDeviceForPushNotification(); });
    }

    /// <summary>
    /// Returns the server's non-empty result string on success and null otherwise. Exceptions are
    /// logged and also yield null.
    /// </summary>
    public async Task<string> RegisterDeviceForPushNotification()
    {
        try
        {
            // Register Device on server only once upon first login after fresh install
            if (CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType.RegisterDevice, true))
            {
                return null;
            }

            // Reads the token saved by SaveNotificationDeviceToken. Without one there is nothing
            // to register.
            string deviceToken = GetConfigurationItemValue("PUSH_DEVICE_TOKEN");
            if (string.IsNullOrWhiteSpace(deviceToken))
            {
                return null;
            }

            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.RegisterDevice,
                RequestType = WebServiceRequestType.POST
            };

            // Every platform other than iOS is reported as fcm.
            string platformValue = DeviceInfo.Platform == DevicePlatform.iOS ? "apns" : "fcm";
            var registrationRequest = new DeviceRegistrationRequest
            {
                UserName = BusinessFacade.Instance.UserName,
                Platform = platformValue,
                Handle = deviceToken
            };

            var serviceResponse = await InvokeWebService<string>(serviceUrlInfo, "customers/mobileapp/registerdeviceforpushnotification", registrationRequest);
            // A failed or empty response leaves the RegisterDevice flag unset, so the next token
            // save tries registration again. After a success the flag is saved, and later calls
            // return null at the first check.
            if (!serviceResponse.IsSuccess || string.IsNullOrWhiteSpace(serviceResponse.Result))
            {
                return null;
            }

            // Reset all other customers registered device in local device
            SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.RegisterDevice);
            return serviceResponse.Result;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }

    /// <summary>
    /// The fixed keywords are matched exactly and case-sensitively. Any other non-blank link is
    /// parsed as a query string by NavigateToDeepLink, and blank links do nothing.
    /// </summary>
    public async Task RespondToDeepLink(string deepLink)
    {
        if (string.IsNullOrWhiteSpace(deepLink))
        {
            return;
        }

        var navigator = DependencyProvider.Instance.GetInstance<INavigationService>();
        switch (deepLink)
        {
            case "landing":
                await navigator.NavigateTo(PageName.Landing);
                break;
            case "payments":
                await navigator.NavigateTo(PageName.PaymentOptionsContentPage);
                break;
            case "contacts":
                await navigator.NavigateTo(PageName.VoicePinModificationContentPage);
                break;
            case "inbox":
            case "pushmessage":
                await navigator.NavigateTo(PageName.InboxPage);
                break;
            default:
                await NavigateToDeepLink(deepLink, navigator);
                break;
        }
    }

    /// <summary>
    /// Needs a SectionName parameter. The registration section navigates directly. Every other
    /// section also needs a PolicyNumber that belongs to the current customer and is then sent as a
    /// StringValueChangedMessage instead of navigating. Exceptions are logged and swallowed.
    /// </summary>
    private async Task NavigateToDeepLink(string deepLink, INavigationService navigator)
    {
        try
        {
            var parameterDict = Helpers.ExtractParametersFromQueryString(deepLink);
            if (!parameterDict.ContainsKey("SectionName"))
            {
                return;
            }

            // Lower-cased so that section matching ignores the case of the parameter value.
            string sectionName = parameterDict["SectionName"].ToLower();
            switch (sectionName)
            {
                case "registration":
                    await navigator.NavigateTo(PageName.RegistrationPage);
                    return;
            }

            if (!parameterDict.ContainsKey("PolicyNumber"))
            {
                return;
            }

            // Reads CurrentCustomer, which ClearLoginData sets to null.
            bool containsInPolicyList = BusinessFacade.Instance.CurrentCustomer.PolicyList.Any(item => item.PolicyNumber == parameterDict["PolicyNumber"]);
            if (!containsInPolicyList)
            {
                // A policy outside the customer's list produces a deeplinkerror message and no
                // further message.
                WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("deeplinkerror", "change"));
                return;
            }

            // Documents and statements share one message name. The reload variant is chosen when
            // PolicyInfoContentPage is the current page. Any other section leaves the name empty,
            // and the message is still sent with that empty name.
            string messageName = string.Empty;
            if (sectionName == "documents" || sectionName == "statements")
            {
                messageName = navigator.CurrentPage == PageName.PolicyInfoContentPage ? "statementsreload" : "statements";
            }
            else if (sectionName == "bills")
            {
                messageName = navigator.CurrentPage == PageName.PolicyInfoContentPage ? "billsreload" : "bills";
            }

            WeakReferenceMessenger.Default.Send(new StringValueChangedMessage(messageName, parameterDict["PolicyNumber"]));
        }
        catch(Exception exception)
        {
            Logger.LogError(exception);
        }
    }

    /// <summary>
    /// Creates or updates the record for the current user and policy and marks the agent popup as
    /// shown. HasAgentPopupShownForNBPolicy reads the same flag.
    /// </summary>
    public int SaveNBPolicyInfo(string policyNumber)
    {
        var nbPolicyInfo = NBPolicyInfoRepo.GetNBPolicyInfo(BusinessFacade.Instance.UserName, policyNumber);
        if (nbPolicyInfo is null)
        {
            nbPolicyInfo = new NBPolicyInfo
            {
                CustomerId = BusinessFacade.Instance.UserName,
                PolicyNumber = policyNumber
            };
        }

        nbPolicyInfo.HasAgentPopupShown = true;
        return NBPolicyInfoRepo.SaveItem(nbPolicyInfo);
    }

    /// <summary>
    /// False when no record exists for this user and policy.
    /// </summary>
    public bool HasAgentPopupShownForNBPolicy(string policyNumber)
    {
        var nbPolicyInfo = NBPolicyInfoRepo.GetNBPolicyInfo(BusinessFacade.Instance.UserName, policyNumber);
        if (nbPolicyInfo is null)
        {
            return false;
        }

        return nbPolicyInfo.HasAgentPopupShown;
    }

    /// <summary>
    /// Returns 0 without touching storage when HasValidItem rejects the list. Each document becomes
    /// an unread row for the current user, dated today at midnight, and the count from SaveAll is
    /// returned.
    /// </summary>
    public int SavePolicyDocuments(List<Document> docs)
    {
        if (!docs.HasValidItem())
        {
            return 0;
        }

        var policyDocumentList = new List<PolicyDocumentsInfo>();
        docs.ForEach(doc =>
        {
            policyDocumentList.Add(new PolicyDocumentsInfo
            {
                CustomerId = BusinessFacade.Instance.UserName,
                DocumentId = doc.DocumentID,
                DocumentDate = DateTime.Now.Date,
                IsRead = false
            });
        });

        return PolicyDocumentsInfoRepo.SaveAll(policyDocumentList);
    }

    /// <summary>
    /// Matches on DocumentId alone across all stored rows and returns the first hit. Returns null
    /// when storage has no valid items or nothing matches.
    /// </summary>
    public PolicyDocumentsInfo GetDocumentInfoByID(string documentId)
    {
        var items = PolicyDocumentsInfoRepo.GetItems();
        if (!items.HasValidItem())
        {
            return null;
        }

        return items.FirstOrDefault(d => d.DocumentId == documentId);
    }

    /// <summary>
    /// Creates a row dated today when none is found, then marks it read. Within this class, only
    /// this method sets IsRead to true.
    /// </summary>
    public int UpdateDocumentAsRead(string documentId)
    {
        var documentInfo = GetDocumentInfoByID(documentId);
        if (documentInfo is null)
        {
            documentInfo = new PolicyDocumentsInfo
            {
                CustomerId = BusinessFacade.Instance.UserName,
                DocumentId = documentId,
                DocumentDate = DateTime.Now.Date
            };
        }

        documentInfo.IsRead = true;
        return PolicyDocumentsInfoRepo.SaveItem(documentInfo);
    }

    public bool HasPolicyDocumentViewed(string documentId)
    {
        var items = PolicyDocumentsInfoRepo.GetItems();
        if (!items.HasValidItem())
        {
            return false;
        }

        // Only a stored row for this user that is marked read counts as viewed; rows saved with
        // IsRead false by SavePolicyDocuments do not.
        return items.Any(item => item.CustomerId == BusinessFacade.Instance.UserName && item.DocumentId == documentId && item.IsRead);
    }

    /// <summary>
    /// Delegates to the repository for the current user. Which rows count as old is decided there.
    /// </summary>
    public int RemoveOldPolicyDocumentsInfo()
    {
        return PolicyDocumentsInfoRepo.RemoveOldPolicyDocuments(BusinessFacade.Instance.UserName);
    }

    /// <summary>
    /// Returns false without a network call during the 24 hours after an upgrade was skipped. For
    /// example, a skip stored at 10:00 suppresses the check until 10:00 the next day. Otherwise it
    /// compares the configured store version with the build version, and any failure yields false.
    /// </summary>
    public async Task<bool> IsNewVersionAvailable()
    {
        try
        {
            string skippedValue = GetConfigurationItemValue("UPGRADE_SKIPPED_TIME");
            if (!string.IsNullOrWhiteSpace(skippedValue))
            {
                var skippedTime = skippedValue.ToDate();
                if (skippedTime.AddHours(24) > DateTime.Now)
                {
                    return false;
                }
            }

            string currentVersion = Helpers.GetAppBuildVersion();
            if (string.IsNullOrWhiteSpace(currentVersion))
            {
                return false;
            }

            var appConfig = await GetCustomerAppMobileConfiguration();
            if (appConfig is null)
            {
                return false;
            }

            var appVersion = appConfig.VersionInfo;
            if (appVersion is null)
            {
                return false;
            }

            string appStoreVersion = appVersion.AppStoreVersion;
            // Set before the comparison, so it is updated even when no newer version exists.
            BusinessFacade.Instance.IsAppUpdateMandatory = appVersion.IsAppUpgradeMandatory;
            return CompareAppVersions(appStoreVersion, currentVersion);
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return false;
        }
    }

    /// <summary>
    /// Compares dot-separated parts left to right as Int16 values and returns true at the first
    /// store part that is larger. For 1.2.10 against 1.2.9 it sees 1=1, then 2=2, then 10&gt;9, so
    /// true. Equal versions give false, and so does 1.2.3 against 1.2, which runs out of current
    /// parts. 1.2 against 1.2.3 ends the loop and also gives false.
    /// </summary>
    private bool CompareAppVersions(string appStoreVersion, string currentVersion)
    {
        // Both versions must be numeric once special characters and the dots are trimmed, or the
        // comparison reports no update.
        if (string.IsNullOrWhiteSpace(appStoreVersion) || !double.TryParse(appStoreVersion.TrimSpecialCharacters().Replace(".", ""), out _))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(currentVersion) || !double.TryParse(currentVersion.TrimSpecialCharacters().Replace(".", ""), out _))
        {
            return false;
        }

        // Each part later goes through Convert.ToInt16, which throws for a part that is not a
        // number within -32768 to 32767. The catch in IsNewVersionAvailable turns that exception
        // into false.
        string[] appStoreArray = appStoreVersion.Trim().Split('.');
        string[] currentArray = currentVersion.Trim().Split('.');

        int counter = 0;
        foreach (string value in appStoreArray)
        {
            if (counter >= currentArray.Count())
            {
                return false;
            }

            if (Convert.ToInt16(value) > Convert.ToInt16(currentArray[counter]))
            {
                return true;
            }
            else if (Convert.ToInt16(value) < Convert.ToInt16(currentArray[counter]))
            {
                return false;
            }

            counter++;
        }

        return false;
    }

    /// <summary>
    /// Returns the alert text only while the current time lies inside the start-to-end window, with
    /// both ends inclusive. A start or end that converts to DateTime.MinValue counts as no window.
    /// Missing configuration or any failure yields null.
    /// </summary>
    public async Task<string> GetAppMaintenanceAlert()
    {
        try
        {
            var customerMobileConfig = await GetCustomerAppMobileConfiguration();
            if (customerMobileConfig is null)
            {
                return null;
            }

            var maintenanceInfo = customerMobileConfig.MaintanenceInfo;
            if (maintenanceInfo is null)
            {
                return null;
            }

            var startDate = maintenanceInfo.StartDate.ToDateTime();
            var endDate = maintenanceInfo.EndDate.ToDateTime();

            if (startDate == DateTime.MinValue || endDate == DateTime.MinValue)
            {
                return null;
            }

            if (startDate <= DateTime.Now && endDate >= DateTime.Now)
            {
                return maintenanceInfo.AlertText;
            }

            return null;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }

    /// <summary>
    /// Reads from the cached master configuration. Returns null when the configuration or its
    /// restriction section is missing or the fetch fails.
    /// </summary>
    public async Task<List<string>> GetSelfServiceAllowedCountries()
    {
        try
        {
            var cacheConfig = await GetCustomerAppMasterConfiguration();
            if (cacheConfig is null || cacheConfig.AntifruadRestrictionConfiguration is null)
            {
                return null;
            }

            return cacheConfig.AntifruadRestrictionConfiguration.AllowedCountryList;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }

    /// <summary>
    /// Defaults to enabled: missing mobile configuration, a missing feature block or an exception
    /// all return true. Only an explicit flag in the configuration turns tracking off.
    /// </summary>
    public async Task<bool> IsUserActivityTrackingEnabled()
    {
        try
        {
            var configuration = await GetCustomerAppMobileConfiguration();
            if (configuration is null)
            {
                return true;
            }

            var features = configuration.Enablefeature;
            if (features is null)
            {
                return true;
            }

            return features.EnableUserActivity;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return true;
        }
    }

    #region Inbox message templates

    /// <summary>
    /// Finds the first inbox template with the given event id and returns its title and message
    /// under App_Title and App_Message. Returns null when the configuration, the list or a matching
    /// event is missing.
    /// </summary>
    public async Task<Dictionary<string, string>> GetInboxMessageTemplate(int eventId)
    {
        try
        {
            var masterConfig = await GetCustomerAppMasterConfiguration();
            if (masterConfig is null || 
                masterConfig.InboxConfiguration is null || 
                masterConfig.InboxConfiguration.InboxMessageList is null)
            {
                return null;
            }

            var item = masterConfig.InboxConfiguration.InboxMessageList.FirstOrDefault(item => item.EventId == eventId);
            if (item is null)
            {
                return null;
            }

            return new Dictionary<string, string>
            {
                { APP_TITLE, item.AppTitle },
                { APP_MESSAGE, item.AppMessage }
            };
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }
    #endregion

    #region Product

    /// <summary>
    /// Get Product content based on input product class
    /// </summary>
    /// <param name="productClass">Product Class</param>
    /// <returns>Json Product Content</returns>
    public async Task<string> GetProductContent(string productClass)
    {
        try
        {
            var masterConfig = await GetCustomerAppMasterConfiguration();
            if (masterConfig is null ||
                masterConfig.PolicyProductConfiguration is null ||
                masterConfig.PolicyProductConfiguration.ProductDetailsList is null)
            {
                return null;
            }
            // Maps the incoming product class to the DisplayName used in ProductDetailsList. Whole
            // Life and both annuity classes keep their own names, and the other classes use the
            // short forms. An unknown class maps to an empty string.
            string product = string.Empty;
            switch (productClass)
            {
                case WHOLE_LIFE:
                    product = WHOLE_LIFE;
                    break;
                case UNIVERSAL_LIFE:
                    product = UL;
                    break;
                case TERM_LIFE:
                    product = TERM;
                    break;

                case INDEXED_UNIVERSAL_LIFE:
                    product = IUL;
                    break;

                case ANNUITY_FIXED:
                    product = ANNUITY_FIXED;
                    break;

                case ANNUITY_INDEXED:
                    product = ANNUITY_INDEXED;
                    break;

                default:
                    product = string.Empty;
                    break;
            }

            var productDetails = masterConfig.PolicyProductConfiguration.ProductDetailsList.FirstOrDefault(item => item.DisplayName == product);

            // Any exception, including one raised when no entry matches, is logged and returns
            // null.
            return productDetails.ProductDetailsContent;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }

    #endregion

    #region Fund

    /// <summary>
    /// Tries the cached master configuration first. When that copy lacks a loan section, it forces
    /// one refetch with reload set to true and returns null if the section is still missing.
    /// </summary>
    public async Task<RequestFundConfiguration> GetFundConfiguration()
    {
        try
        {
            var masterConfig = await GetCustomerAppMasterConfiguration();
            if (masterConfig is null || masterConfig.RequestLoanConfiguration is null)
            {
                masterConfig = await GetCustomerAppMasterConfiguration(true);
            }

            if (masterConfig is null || masterConfig.RequestLoanConfiguration is null)
            {
                return null;
            }

            return masterConfig.RequestLoanConfiguration;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }

    #endregion

    #region App Configuration

    /// <summary>
    /// Serves the copy cached on BusinessFacade unless reload is true. Only a successful, non-null
    /// response is cached, so a failed fetch returns null and the next call tries the service
    /// again.
    /// </summary>
    public async Task<CustomerAppMasterConfiguration> GetCustomerAppMasterConfiguration(bool reload = false)
    {
        try
        {
            if (!reload && BusinessFacade.Instance.CustomerAppMasterConfiguration != null)
            {
                return BusinessFacade.Instance.CustomerAppMasterConfiguration;
            }

            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.MasterConfiguration,
                RequestType = WebServiceRequestType.GET
            };

            var serviceResponse = await InvokeWebService<CustomerAppMasterConfiguration>(serviceUrlInfo, "customers/getconfiguration");
            if (!serviceResponse.IsSuccess || serviceResponse.Result is null)
            {
                return null;
            }

            BusinessFacade.Instance.CustomerAppMasterConfiguration = serviceResponse.Result;
            return serviceResponse.Result;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }

    /// <summary>
    /// Uses the same caching as the master configuration but has no reload option. ClearLoginData
    /// clears this cache.
    /// </summary>
    public async Task<CustomerAppMobileConfiguration> GetCustomerAppMobileConfiguration()
    {
        try
        {
            if (BusinessFacade.Instance.CustomerAppMobileConfiguration != null)
            {
                return BusinessFacade.Instance.CustomerAppMobileConfiguration;
            }

            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.MobileConfiguration,
                RequestType = WebServiceRequestType.GET
            };

            var serviceResponse = await InvokeWebService<CustomerAppMobileConfiguration>(serviceUrlInfo, "customers/mobileapp/getversion/v2");
            if (!serviceResponse.IsSuccess || serviceResponse.Result is null)
            {
                return null;
            }

            BusinessFacade.Instance.CustomerAppMobileConfiguration = serviceResponse.Result;
            return serviceResponse.Result;
        }
        catch (Exception exception)
        {
            Logger.LogError(exception);
            return null;
        }
    }
    #endregion

    #region Clear Data

    /// <summary>
    /// Always removes PDF files and resets session caches, including both configuration caches, so
    /// they are fetched again. clearLoginInfo also drops identity and tokens. isAccountDeleted also
    /// removes the saved user name and refresh token from secure storage, along with the
    /// remember-me, last-login, MFA and biometrics settings.
    /// </summary>
    public void ClearLoginData(bool clearLoginInfo = true, bool isAccountDeleted = false)
    {
        Helpers.RemovePdfFiles();

        // Cancels running policy tasks before their token source is discarded, so they can still
        // be signalled to stop.
        BusinessFacade.Instance.PolicyTaskCancellationTokenSource?.Cancel();
        BusinessFacade.Instance.PolicyTaskCancellationTokenSource = null;
        BusinessFacade.Instance.CustomerTask = null;
        BusinessFacade.Instance.PolicyTasks = null;
        BusinessFacade.Instance.DeepLink = null;
        BusinessFacade.Instance.CurrentCustomer = null;
        BusinessFacade.Instance.LoginCountry = null;
        BusinessFacade.Instance.LastPasswordReset = null;
        BusinessFacade.Instance.PolicyFundAllocationList = null;
        BusinessFacade.Instance.PaymentInfoList = null;
        BusinessFacade.Instance.ScheduledPaymentInfoList = null;
        BusinessFacade.Instance.ReturnedPaymentInfoList = null;
        BusinessFacade.Instance.NotificationMedia = null;
        BusinessFacade.Instance.PendingLoanRequest = null;
        BusinessFacade.Instance.CustomerTransactionsHistory = null;
        BusinessFacade.Instance.CustomerAppMasterConfiguration = null;
        BusinessFacade.Instance.CustomerAppMobileConfiguration = null;

        // Passing false keeps UserName, so repository calls keyed by it still target the same
        // customer.
        if (clearLoginInfo)
        {
            BusinessFacade.Instance.UserName = null;
            BusinessFacade.Instance.AuthenticationToken = null;
            BusinessFacade.Instance.SessionID = null;
            BusinessFacade.Instance.MfaUserContacts = null;
            BusinessFacade.Instance.UserAccountList = null;
            BusinessFacade.Instance.ProfileContacts = null;
        }

        if (isAccountDeleted)
        {
            SecureStorageHandler.Delete("USER_NAME");
            SecureStorageHandler.Delete("REFRESH_TOKEN");

            ConfigurationRepo.DeleteConfigurationItemByKey("REMEMBER_ME");
            ConfigurationRepo.DeleteConfigurationItemByKey("LAST_CREDS_LOGIN_DATE");
            ConfigurationRepo.DeleteConfigurationItemByKey("LAST_MFA_DATE");
            ConfigurationRepo.DeleteConfigurationItemByKey("BIOMETRICS_LOGIN_ENABLED");
        }
    }

    #endregion
    #endregion
}
