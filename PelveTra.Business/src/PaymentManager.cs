/*
 * Builds the payment cards a customer sees for each active policy, and sends the payment requests
 * behind them. FetchBankMasterDetails loads the bank and payment tree, decrypts its wallet fields
 * and caches it on the current customer. GetPaymentInfoList then resets ScheduledPaymentInfoList
 * and runs the premium, per-loan and payoff builders, and each of these passes every card through
 * GetPaymentInfo. There, GetBankDetails picks the wallet and recurring payment, and a chain of
 * rule helpers and dictionary builders sets the card's texts and flags. MakePayment,
 * UpdateAutoPayment and DeleteScheduledPayment edit a card's single-policy BankMaster and send it
 * through ManagePayment, and UpdateProcessedPayment then patches the cached cards and merges the
 * response into the cached BankMaster. All shared state lives on BusinessFacade.Instance, and
 * transaction history, bank lookup, account verification and draft-date queries are thin service
 * wrappers alongside.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Graphics;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Business
{
    /// <summary>
    /// The class declares only constants, so every cache it reads or writes lives on
    /// BusinessFacade.Instance. Two instances of this manager therefore see and change the same
    /// card lists and the same cached BankMaster.
    /// </summary>
    public class PaymentManager : BaseManager, IPaymentManager
    {
        #region Constant Veariables

        /// <summary>
        /// FormatParams uses this separator to join policy numbers or transaction types into a
        /// single request or query value.
        /// </summary>
        private const string COMMA_SEPARATOR = ",";
        /// <summary>
        /// This key and the eight below name the entries of the dictionary each GetPaymentData
        /// builder returns. GetPaymentInfo reads all nine back with the indexer, so a builder that
        /// left one out would make that lookup throw KeyNotFoundException.
        /// </summary>
        private const string PAYMENT_TYPE = "paymentType";
        private const string PAYMENT_DUE_TEXT = "paymentDueText";
        private const string PAYMENT_DUE_DATE_TEXT = "paymentDueDateText";
        private const string PAYMENT_DUE_DATE_FORMATTED = "paymentDueDateFormatted";
        private const string PAYMENT_DUE_AMOUNT = "paymentDueAmount";
        private const string OVER_DUE_TEXT = "overDueText";
        private const string OVER_DUE_COLOR = "overDueColor";
        /// <summary>
        /// The two flag keys store bool.ToString() text rather than a bool, because the dictionary
        /// holds only strings.
        /// </summary>
        private const string SETUP_AUTOPAYMENT_ALLOWED = "setupAutoPaymentAllowed";
        private const string IS_ADVANCE_PAYMENT_TEXT_VISIBLE = "isAdvancePaymentTextVisible";

        #endregion



        #region Fetch BankMaster Details

        /// <summary>
        /// Returns the customer's BankMaster, either from the cache or from the payment-search
        /// service. GetPaymentInfoList calls it with the default, so card building reuses the
        /// cache, while passing freshFetch as true forces a new request and replaces what is
        /// cached.
        /// </summary>
        public async Task<ServiceResponse<BankMaster>> FetchBankMasterDetails(bool freshFetch = false)
        {
            // If no policy is active, the call fails without a request. An empty policy list also
            // reaches this branch, because All is true on an empty sequence.
            if (BusinessFacade.Instance.CurrentCustomer.PolicyList.All(p => p.IsInactive || p.IsNoInfo || p.IsRestricted))
            {
                // This response sets neither IsSuccess nor Result, so callers see the failure only
                // through ErrorMessage and the default false flag.
                return new ServiceResponse<BankMaster>()
                {
                    ErrorMessage = "No active policies"
                };
            }

            // This reads the cache once. The local variable is reassigned further down, so the
            // value returned and the cached value end up as the same object.
            var bankMasterDetails = BusinessFacade.Instance.CurrentCustomer.BankMasterDetails;
            // The cached BankMaster is returned unless freshFetch is set. Wallet fields in the
            // cache are already decrypted.
            if (!freshFetch && bankMasterDetails != null)
            {
                return new ServiceResponse<BankMaster>()
                {
                    IsSuccess = true,
                    Result = bankMasterDetails
                };
            }

            // The whole policy list is passed on unfiltered. GetBankMasterRequest drops the
            // inactive, no-info, restricted and new-business policies itself while building the
            // request.
            var response = await FetchBankMasterInfo(BusinessFacade.Instance.CurrentCustomer.PolicyList);
            // A success with a null Result counts as a failure, and nothing is cached. The
            // service's own message is passed through, which is how GetPaymentInfoList can
            // recognise a session timeout.
            if (!response.IsSuccess || response.Result == null)
            {
                return new ServiceResponse<BankMaster>()
                {
                    ErrorMessage = response.ErrorMessage
                };
            }

            // Decryption runs once, on fresh data only, before caching. A cached result decrypted
            // again would fail or corrupt the values.
            response.Result.Payors?.ForEach(payor => payor.Wallets?.ForEach(wallet =>
            {
                // The three wallet fields are overwritten in place on the response object, and
                // that object becomes the cached instance a few lines below.
                wallet.BankTrnRtngNbr = wallet.BankTrnRtngNbr.Decrypt();
                wallet.BankAcctOrCrdNumber = wallet.BankAcctOrCrdNumber.Decrypt();
                wallet.BankAcctOrCrdIndc = wallet.BankAcctOrCrdIndc.Decrypt();
            }));

            // This replaces the whole cached BankMaster, including any payors that
            // UpdateProcessedPayment merged in earlier.
            bankMasterDetails = BusinessFacade.Instance.CurrentCustomer.BankMasterDetails = response.Result;

            return new ServiceResponse<BankMaster>()
            {
                IsSuccess = true,
                Result = bankMasterDetails
            };
        }

        /// <summary>
        /// Wraps the payment-search POST. Every failure path, including a thrown exception, returns
        /// the same generic error message and never a null response.
        /// </summary>
        private async Task<ServiceResponse<BankMaster>> FetchBankMasterInfo(IList<Policy> policies)
        {
            // This is built before the try block so that the guard and the catch path both return
            // the same object.
            var errorResponse = new ServiceResponse<BankMaster>()
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                // This guards only null or empty input. A list in which every policy is filtered
                // out still sends a request with no policy numbers.
                if (policies == null || policies.Count() < 1)
                {
                    return errorResponse;
                }

                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = ServiceType.RETRIEVEPAYMENTINFO,
                    RequestType = WebServiceRequestType.POST
                };
                // The user name is inserted into the path exactly as it is stored, without any
                // encoding.
                var serviceUrl = string.Format("customers/{0}/policies/paymentsearch/v3", BusinessFacade.Instance.UserName);
                var request = GetBankMasterRequest(policies);

                // The service response is returned unchanged, so its IsSuccess and ErrorMessage
                // reach FetchBankMasterDetails exactly as the service set them.
                var response = await InvokeWebService<BankMaster>(serviceUrlInfo, serviceUrl, request);
                return response;
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the shared error response below instead
                // of rethrowing.
                Logger.LogError(ex);
            }
            return errorResponse;
        }

        /// <summary>
        /// Builds one request entry for each eligible policy, with the policy number encrypted and
        /// the system code sent as plain text. The entries keep the order of the customer's policy
        /// list.
        /// </summary>
        private BankMasterRequest GetBankMasterRequest(IList<Policy> policies)
        {
            var bankMasterRequest = new BankMasterRequest
            {
                PolicyNumbers = new List<BankMasterPolicyRequest>()
            };
            foreach (var policy in policies)
            {
                // These are the same inactive, no-info and restricted filters used elsewhere, plus
                // the new-business system codes.
                if (policy.IsInactive || policy.IsNoInfo || policy.IsRestricted || Constants.SystemCode.NB_CODES.Contains(policy.SystemCode))
                {
                    continue;
                }

                // This writes to the shared Policy object, so the mapped code stays in effect for
                // every later use of this policy, not just this request.
                if (policy.SystemCode?.Trim().ToUpper() == "VTG15")
                {
                    policy.SystemCode = "VTG";
                }

                // Each entry carries only the encrypted number and the possibly remapped system
                // code. No other policy data is sent in this request.
                var item = new BankMasterPolicyRequest()
                {
                    AdminPolicyNumber = policy.PolicyNumber.Encrypt(),
                    AdminSysCd = policy.SystemCode
                };
                bankMasterRequest.PolicyNumbers.Add(item);
            }
            return bankMasterRequest;
        }

        #endregion



        #region Fetch Payment Info

        /// <summary>
        /// Returns the payment cards for the current customer, building them when the cache is
        /// empty. The result is stored in PaymentInfoList, and UpdateProcessedPaymentInfo later
        /// edits entries in that list in place.
        /// </summary>
        public async Task<ServiceResponse<List<PaymentInfo>>> GetPaymentInfoList()
        {
            try
            {
                // A non-empty cached list is returned as is. A cached empty list is rebuilt on
                // every call.
                if (BusinessFacade.Instance.PaymentInfoList != null && BusinessFacade.Instance.PaymentInfoList.Count > 0)
                {
                    return new ServiceResponse<List<PaymentInfo>>()
                    {
                        IsSuccess = true,
                        Result = BusinessFacade.Instance.PaymentInfoList
                    };
                }

                // This call uses the cached BankMaster when one exists. A rebuild after
                // PaymentInfoList is emptied therefore does not query the service again unless
                // BankMasterDetails was cleared as well.
                var bankMasterServiceResponse = await FetchBankMasterDetails();
                // Only a session timeout stops here. Any other failure continues with a null
                // BankMaster, and each card is built without bank details.
                if (!bankMasterServiceResponse.IsSuccess && bankMasterServiceResponse.ErrorMessage == "Session Timeout")
                {
                    return new ServiceResponse<List<PaymentInfo>>()
                    {
                        ErrorMessage = "Session Timeout"
                    };
                }

                // This is null whenever the fetch failed for a reason other than a timeout. The
                // builders and GetBankDetails accept a null BankMaster and then produce cards with
                // no account on file.
                var bankMasterDetails = bankMasterServiceResponse.Result;
                // The scheduled list is recreated before the builders run because GetBankDetails
                // appends to it during each GetPaymentInfo call. Clearing it later would drop
                // those entries.
                BusinessFacade.Instance.ScheduledPaymentInfoList = new List<PaymentInfo>();

                var paymentList = new List<PaymentInfo>();
                // The query is deferred, so each builder enumerates it again against the current
                // PolicyList, and all three passes apply the same active filter.
                var activePolicies = BusinessFacade.Instance.CurrentCustomer.PolicyList
                                                    .Where(item => !item.IsInactive && !item.IsNoInfo && !item.IsRestricted);
                // The order here sets the display order: premiums first, then per-loan entries,
                // then payoff entries. UpdateProcessedPaymentInfo later matches the first entry by
                // number and type, so this order also decides which entry is updated.
                var premiumPaymentInfoList = GetPremiumPaymentInfoList(activePolicies, bankMasterDetails);
                if (premiumPaymentInfoList.Count > 0)
                {
                    paymentList.AddRange(premiumPaymentInfoList);
                }

                var van14LoanPaymentInfoList = GetVan14LoanPaymentInfoList(activePolicies, bankMasterDetails);
                if (van14LoanPaymentInfoList.Count > 0)
                {
                    paymentList.AddRange(van14LoanPaymentInfoList);
                }

                var otherLoanPaymentInfoList = GetOtherLoanPaymentInfoList(activePolicies, bankMasterDetails);
                if (otherLoanPaymentInfoList.Count > 0)
                {
                    paymentList.AddRange(otherLoanPaymentInfoList);
                }

                // The list is cached before it is returned, so later calls and
                // UpdateProcessedPaymentInfo work on this same list object rather than on a copy.
                BusinessFacade.Instance.PaymentInfoList = paymentList;
                return new ServiceResponse<List<PaymentInfo>>()
                {
                    IsSuccess = true,
                    Result = paymentList
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            // Callers receive null, not an error response, when an exception occurs.
            return null;
        }

        /// <summary>
        /// Builds one PREMIUM DUE card for each active policy that has PolicyDetails.
        /// GetPaymentInfo may relabel the card as CONTRIBUTION or NET DUE, or drop it by returning
        /// null.
        /// </summary>
        private List<PaymentInfo> GetPremiumPaymentInfoList(IEnumerable<Models.Policy> policyList, BankMaster bankMasterDetails)
        {
            var premiumPaymentInfoList = new List<PaymentInfo>();
            foreach (var policy in policyList.Where(item => item.PolicyDetails != null))
            {
                // LSWVTG annuities use the last premium date. Other policies prefer the next
                // scheduled date and fall back to the next payment date when it is empty.
                var paymentDueDate = policy.IsAnnuity && policy.SystemCode == "LSWVTG"
                    ? policy.PolicyDetails.LastPremiumDate
                    : string.IsNullOrEmpty(policy.PolicyDetails.NextScheduledPaymentDate) ?
                        policy.PolicyDetails.NextPaymentDate : policy.PolicyDetails.NextScheduledPaymentDate;
                // The raw date is formatted here, and GetPaymentInfo then applies ToDateFormat
                // again to this already formatted value.
                var paymentDueDateFormatted = paymentDueDate.ToDateFormat();
                // INS whole life shows the net due from PolicyManagerHandler. Every other policy
                // shows the next scheduled amount.
                var paymentDueAmount = ((policy.SystemCode.ToUpper() == "INS" && policy.IsWholeLife)
                    ? PolicyManagerHandler.GetNetDue(policy) : policy.PolicyDetails.NextScheduledPaymentAmount).ToAmountFormat();
                // Frequency is returned as an out value so that no-billing detection and the
                // card's frequency come from the same field.
                var hasNoBilling = HasNoBilling(policy, paymentDueAmount, out string frequency);

                // The empty loan code marks this as a non-loan card. HasValidDataForPayment's
                // zero-amount check therefore applies to premium cards only when the system code
                // is INS.
                var premiumPaymentInfo = GetPaymentInfo(policy, bankMasterDetails, string.Empty, "PREMIUM DUE",
                    paymentDueDateFormatted, paymentDueAmount, frequency, hasNoBilling);
                if (premiumPaymentInfo != null)
                {
                    premiumPaymentInfoList.Add(premiumPaymentInfo);
                }
            }
            return premiumPaymentInfoList;
        }

        /// <summary>
        /// Walks every loan of each active policy that has a non-empty LoansList. The loan code
        /// passed along lets GetBankDetails match recurring and one-time payments to that specific
        /// loan.
        /// </summary>
        private List<PaymentInfo> GetVan14LoanPaymentInfoList(IEnumerable<Models.Policy> policyList, BankMaster bankMasterDetails)
        {
            var van14LoanPaymentInfoList = new List<PaymentInfo>();
            foreach (var policy in policyList.Where(p => p.PolicyDetails != null && p.PolicyDetails.LoansList != null && p.PolicyDetails.LoansList.Count > 0))
            {
                foreach (var loan in policy.PolicyDetails.LoansList)
                {
                    // Only active or defaulted loans produce a card. A defaulted loan shows the
                    // payoff amount instead of the installment due.
                    if (loan.IsActive || loan.IsDefault)
                    {
                        var paymentDueDateFormatted = loan.NextpaymentDate;
                        // The amount is taken in its formatted form, so HasValidDataForPayment can
                        // compare it directly with the formatted zero and drop loans that have
                        // nothing due.
                        var paymentDueAmount = loan.DueAmountFormatted;
                        if (loan.IsDefault)
                        {
                            paymentDueAmount = loan.PayoffAmountFormatted;
                        }

                        // hasNoBilling keeps its default of false, so loan cards never take the
                        // no-billing path in GetPaymentData and always reach the LOAN DUE builder.
                        var loanPaymentInfo = GetPaymentInfo(policy, bankMasterDetails, loan.LoanCode, "LOAN DUE",
                            paymentDueDateFormatted, paymentDueAmount, loan.PaymentFrequency);
                        if (loanPaymentInfo != null)
                        {
                            van14LoanPaymentInfoList.Add(loanPaymentInfo);
                        }
                    }
                }
            }
            return van14LoanPaymentInfoList;
        }

        /// <summary>
        /// Adds one payoff card for each active non-LSWVTG policy with a positive LoanPayoff. The
        /// same policy can also have per-loan cards from the previous builder, because the two
        /// passes do not exclude each other.
        /// </summary>
        private List<PaymentInfo> GetOtherLoanPaymentInfoList(IEnumerable<Models.Policy> policyList, BankMaster bankMasterDetails)
        {
            var otherLoanPaymentInfoList = new List<PaymentInfo>();
            // These policies get a card without a date, amount or frequency.
            // HasValidDataForPayment lets loan cards through with an empty date, and the amount is
            // then filled from LoanPayoff for life one-time payments.
            foreach (var policy in policyList.Where(p => p.SystemCode != "LSWVTG" && p.PolicyDetails?.LoanPayoff > 0))
            {
                // The date, amount and frequency are all passed empty. GetPaymentDataForLoanDue
                // fills the amount from LoanPayoff when there is no auto payment, and a matching
                // recurring payment found in GetBankDetails later overrides frequency, date and
                // amount.
                var loanPaymentInfo = GetPaymentInfo(policy, bankMasterDetails, string.Empty, "LOAN DUE", string.Empty, string.Empty, string.Empty);
                if (loanPaymentInfo != null)
                {
                    otherLoanPaymentInfoList.Add(loanPaymentInfo);
                }
            }
            return otherLoanPaymentInfoList;
        }

        /// <summary>
        /// Turns one policy and one payment type into a card. It validates the input, finds the
        /// wallet and payment, computes flags and texts, and returns null when the card should not
        /// be shown. It is public, so a caller can use it outside the list builders with any
        /// BankMaster, including null.
        /// </summary>
        public PaymentInfo GetPaymentInfo(Models.Policy policy, BankMaster bankMasterDetails, string loanCode, string paymentType, string paymentDueDate, string paymentDueAmount, string paymentFrequency, bool hasNoBilling = false)
        {
            // These trimmed, upper-cased copies are used for every system-code and product-class
            // comparison below. policy.SystemCode itself is left untouched.
            var productClass = policy.ProductClass?.Trim().ToUpper();
            var systemCode = policy.SystemCode?.Trim().ToUpper();
            var paymentDueDateFormatted = paymentDueDate.ToDateFormat();
            // Cards with zero INS or loan amounts, placeholder due dates or expired initial
            // premiums are dropped here. Returning null lets each list builder skip them.
            if (!HasValidDataForPayment(policy, systemCode, paymentType, paymentDueAmount, loanCode, paymentDueDateFormatted))
            {
                return null;
            }

            // Besides its outputs, this call appends matching one-time and initial payments to
            // ScheduledPaymentInfoList. The loan-interest check further down depends on those
            // entries being present.
            GetBankDetails(bankMasterDetails, policy, paymentType, loanCode, out var currentBankMasterDetails, out var bankAccountDetails, out var currentPayment, out var isProcessing);
            // The BankAccountDetails from GetBankDetails is never null. When no wallet holds the
            // policy, its name and number stay empty, so this returns false even if a payment were
            // set.
            var isAutoPayment = IsAutoPayment(currentPayment, bankAccountDetails);
            var isPaymentSkipped = IsPaymentSkipped(currentPayment);
            // This reads the single-policy copy. When a wallet was found, its first payor, first
            // wallet and first policy are this policy's entries, and when none was found the copy
            // is null and the result is false.
            var isSuspendedPolicy = IsSuspendedPolicy(currentBankMasterDetails, policy.PolicyNumber);
            var bankAccount = GetBankAccountName(bankAccountDetails);
            // This is computed from the incoming type. The 403 rule applies only to PREMIUM DUE or
            // CONTRIBUTION, so it is always false for loan cards.
            var isplanType403 = IsplanType403(policy, systemCode, paymentType);
            var isGroupRemittance = IsGroupRemittance(policy, paymentType);
            // Group remittance is always shown as auto payment and never as processing, whatever
            // the bank data says.
            if (isGroupRemittance)
            {
                isAutoPayment = true;
                isProcessing = false;
            }

            // Setup eligibility is judged from the due date and frequency as passed in, before
            // GetPaymentData or an on-file recurring payment can change them.
            var isSetupAutoPaymentAllowed = IsSetupAutoPaymentAllowed(policy, paymentType, paymentDueDate, paymentFrequency, isplanType403, isSuspendedPolicy);
            var isCancelAutoPaymentAllowed = IsCancelAutoPaymentAllowed(systemCode, paymentType);

            // overDueDays is positive after the due date and negative before it. The builders use
            // it for past-due text and colors and for the 90-day advance-payment rule.
            var overDueColor = GetPaymentDueColor(paymentDueDateFormatted, out int overDueDays);
            var isLSWAnnuityLoan = IsLSWAnnuityLoan(systemCode, paymentType, loanCode);

            // This passes the literal "Amount Due" as the default due text and false as the
            // starting advance-text flag. Each branch may override both.
            var paymentData = GetPaymentData(policy, systemCode, paymentType, paymentDueDate, paymentDueAmount, overDueDays, overDueColor, "Amount Due", string.Empty, false, isSetupAutoPaymentAllowed, isAutoPayment, hasNoBilling, isplanType403, isLSWAnnuityLoan);
            // A null result means an SPD annuity, a no-billing 403 plan, or a payment type that
            // matches no branch. In all of these cases no card is shown.
            if (paymentData == null) return null;

            // The dictionary can change the type, for example to CONTRIBUTION for annuities. Every
            // later check sees that new value.
            paymentType = paymentData[PAYMENT_TYPE];
            paymentDueDateFormatted = paymentData[PAYMENT_DUE_DATE_FORMATTED];
            paymentDueAmount = paymentData[PAYMENT_DUE_AMOUNT];
            overDueColor = paymentData[OVER_DUE_COLOR];
            // The flags round-trip through bool.ToString(), so the comparison must stay exactly
            // "True".
            isSetupAutoPaymentAllowed = paymentData[SETUP_AUTOPAYMENT_ALLOWED] == "True";
            var paymentDueDateText = paymentData[PAYMENT_DUE_DATE_TEXT];
            var paymentDueText = paymentData[PAYMENT_DUE_TEXT];
            var overDueText = paymentData[OVER_DUE_TEXT];
            var isAdvancePaymentTextVisible = paymentData[IS_ADVANCE_PAYMENT_TEXT_VISIBLE] == "True";

            // This receives the type after GetPaymentData, so a card relabeled as CONTRIBUTION can
            // never be treated as a loan-interest payment.
            var hasLoanInterestPayment = CheckIfPolicyHasLoanInterestPayment(policy, paymentType, isAutoPayment);
            var paymentTypePrimaryTitle = GetPaymentTypePrimaryTitle(policy, paymentType, hasLoanInterestPayment);
            var paymentTypeSecondaryTitle = GetPaymentTypeSecondaryTitle(policy, paymentType, isAutoPayment, hasLoanInterestPayment);
            // The draft day is worked out from the raw due date passed in, not from the value
            // GetPaymentData returned.
            var draftDay = GetDraftDay(currentPayment, isplanType403, isGroupRemittance, paymentDueDate);
            // An existing recurring payment overrides frequency, date and amount with what is on
            // file. The due-date text prefix computed above still applies.
            if (currentPayment != null)
            {
                // PaymentFreq is numeric. Its text form goes to Helpers.GetPaymentFrequency, which
                // turns it into the frequency label shown on the card.
                paymentFrequency = Helpers.GetPaymentFrequency(currentPayment.PaymentFreq.ToString(), true);
                paymentDueDateFormatted = currentPayment.DraftDate.ToDateFormat();
                paymentDueAmount = currentPayment.PaymentAmount.ToAmountFormat();
            }

            // This runs on the type from GetPaymentData, so CONTRIBUTION cards count as premium
            // payments here.
            var isPremiumPayment = IsPremiumPayment(policy, systemCode, paymentType, isSuspendedPolicy);
            var isLoanPayment = IsLoanPayment(policy, paymentType, isSuspendedPolicy);
            // The NET DUE relabeling runs after the premium and loan checks, so those checks still
            // see PREMIUM DUE. Anything that reads PaymentType later sees NET DUE instead.
            paymentType = PaymentTypeIfNetDue(systemCode, paymentType, productClass);
            var isBalancedOpportunityPolicy = policy.IsBalancedOpportunityPolicy;
            var isVariableProduct = IsVariableProduct(policy);
            // Any one of these conditions, or a login from outside the allowed countries, makes
            // the card read-only for payments.
            var isPaymentRestricted = IsPaymentRestricted(isplanType403, isAdvancePaymentTextVisible, isVariableProduct,
                                                          isBalancedOpportunityPolicy, isSuspendedPolicy);
            var isPaymentAllowed = !isPaymentRestricted;
            var isMakeAdditionalPaymentVisible = CanMakeAdditionalPayment(systemCode, paymentType, isPaymentRestricted, isAutoPayment);
            GetPaymentAllowedCases(isPaymentAllowed, isMakeAdditionalPaymentVisible, isSetupAutoPaymentAllowed, isPremiumPayment, isLoanPayment, isAutoPayment,
                out bool isMakeOTPAllowed, out bool isEditRGPAllowedGray, out bool isEditRGPAllowedGreen);
            // LoanCode is normalized to an empty string. SetupAutoPaymentAllowed also excludes
            // reinstatement policies, while IsMakeRecurringPaymentVisible uses the setup flag
            // without that exclusion.
            return new PaymentInfo
            {
                PolicyNumber = policy.PolicyNumber,
                PolicyType = policy.ProductClass,
                SystemCode = policy.SystemCode,
                PaymentType = paymentType,
                IsLSWAnnuityLoan = isLSWAnnuityLoan,
                PaymentTypePrimaryTitle = paymentTypePrimaryTitle,
                PaymentTypeSecondaryTitle = paymentTypeSecondaryTitle,
                PaymentTypeSecondaryTitleImage = GetPaymentTypeSecondaryTitleImage(paymentTypeSecondaryTitle),
                PaymentTypeSecondaryTitleColor = Color.FromArgb(GetPaymentTypeSecondaryTitleColor(paymentTypeSecondaryTitle)),
                PaymentDueDateText = paymentDueDateText + " " + paymentDueDateFormatted,
                PaymentDueDate = paymentDueDateFormatted,
                PaymentDueText = paymentDueText,
                PaymentDueAmount = paymentDueAmount,
                RequiredPremium = policy.PolicyDetails.RequiredPremium.ToAmountFormat(),
                HasLoanInterestPayment = hasLoanInterestPayment,
                LoanInterestAmount = GetLoanInterestAmount(policy),
                OverDueText = overDueText,
                OverDueColor = Color.FromArgb(overDueColor),
                BankMasterDetails = currentBankMasterDetails,
                AccountDetails = bankAccountDetails,
                BankAccount = bankAccount,
                DraftDay = draftDay,
                Frequency = paymentFrequency,
                IsPaymentAllowed = isPaymentAllowed,
                IsMakeAdditionalPaymentVisible = isMakeAdditionalPaymentVisible,
                IsMakeRecurringPaymentVisible = isSetupAutoPaymentAllowed,
                SetupAutoPaymentAllowed = isSetupAutoPaymentAllowed && !policy.IsReinstatementPolicy,
                CancelAutoPaymentAllowed = isCancelAutoPaymentAllowed,
                IsPremiumPayment = isPremiumPayment,
                IsLoanPayment = isLoanPayment,
                LoanCode = loanCode ?? string.Empty,
                IsAutoPayment = isAutoPayment,
                IsProcessing = isProcessing,
                IsSkipped = isPaymentSkipped,
                IsSuspendedPolicy = isSuspendedPolicy,
                IsBOPProduct = isBalancedOpportunityPolicy,
                Is403bLabelVisible = isplanType403,
                IsVariableProductWithPhonePriv = IsVariableProductWithPhonePriv(policy, isplanType403),
                IsVariableProductWithoutPhonePriv = IsVariableProductWithoutPhonePriv(policy, isplanType403),
                IsEditPaymentTextVisible = IsEditPaymentTextVisible(isProcessing, isGroupRemittance),
                IsGroupRemittanceTextVisible = IsGroupRemittanceTextVisible(isGroupRemittance, isplanType403),
                IsAdvancePaymentTextVisible = IsAdvancePaymentTextVisible(policy, isAdvancePaymentTextVisible),
                MakePaymentText = MakePaymentText(isAutoPayment),
                EditAutoPaymentText = EditAutoPaymentText(isAutoPayment),
                IsMakeOTPAllowed = isMakeOTPAllowed,
                IsEditRGPAllowedGray = isEditRGPAllowedGray,
                IsEditRGPAllowedGreen = isEditRGPAllowedGreen
            };
        }

        /// <summary>
        /// Picks the draft day shown on the card. An on-file payment's draft date comes first, then
        /// the due date for 403 or group remittance cards, and "-" otherwise. For example, a group
        /// remittance card with no payment on file shows its formatted due date.
        /// </summary>
        private string GetDraftDay(Payment currentPayment, bool isplanType403, bool isGroupRemittance, string paymentDueDate)
        {
            // 403 and group remittance cards show the due date as draft day when no payment is on
            // file. Other cards show "-".
            var draftDay = (isplanType403 || isGroupRemittance) ? paymentDueDate.ToDateFormat() : string.Empty;
            if (currentPayment != null && !string.IsNullOrWhiteSpace(currentPayment.DraftDate))
            {
                draftDay = currentPayment.DraftDate.ToDateFormat();
            }
            return string.IsNullOrWhiteSpace(draftDay) ? "-" : draftDay;
        }

        /// <summary>
        /// Returns false for every card that should be hidden. GetPaymentInfo calls it before the
        /// bank lookup, so a hidden card adds nothing to ScheduledPaymentInfoList.
        /// </summary>
        private bool HasValidDataForPayment(Models.Policy policy, string systemCode, string paymentType, string paymentDueAmount, string loanCode, string paymentDueDateFormatted)
        {
            // A zero amount is compared as a formatted string, so the check depends on
            // ToAmountFormat producing the same text for both values.
            if (systemCode.Equals("INS") || !string.IsNullOrEmpty(loanCode))
            {
                if (paymentDueAmount == 0.0M.ToAmountFormat())
                {
                    return false;
                }
            }

            // The due-date check is skipped only for non-LSWVTG loan cards, which may legitimately
            // have no date.
            if (!IsLoanDueOtherThanLswvtg(systemCode, paymentType) && IsEmptyPaymentDueDate(paymentDueDateFormatted))
            {
                return false;
            }

            // An initial premium whose acceptance date has already passed gets no card.
            if (IsInitialPremium(policy, systemCode) && policy.PolicyDetails.AcceptanceDate.ToDate() < DateTime.Today)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// GetPaymentInfo passes the single-policy copy from GetBankDetails. In that copy, the
        /// first payor's first wallet is the one holding this policy whenever a match was found.
        /// </summary>
        private bool IsSuspendedPolicy(BankMaster currentBankMasterDetails, string policyNumber)
        {
            if (!HasBankPolicy(currentBankMasterDetails))
            {
                return false;
            }

            // Only the first payor's first wallet is searched. A suspension recorded in any other
            // wallet is not seen.
            var currentPolicy = currentBankMasterDetails.Payors[0].Wallets[0].Policies.FirstOrDefault(pol => pol.AdminPolicyNumber == policyNumber);
            return (currentPolicy != null && !string.IsNullOrWhiteSpace(currentPolicy.SuspCode));
        }

        /// <summary>
        /// Returns the card's due-date color and hands back the day count through dueDays, so
        /// GetPaymentData can use the same number for the overdue and advance rules.
        /// </summary>
        private string GetPaymentDueColor(string paymentDueDateFormatted, out int dueDays)
        {
            // Every caller in this class relies on this sign: positive means past due, and
            // negative means the due date is still ahead.
            dueDays = PolicyManagerHandler.GetPaymentDueDays(paymentDueDateFormatted);
            // Any positive day count, meaning the date has passed, is shown in red.
            return dueDays > 0 ? "#D0021B" : "#3F403C";
        }

        /// <summary>
        /// Dispatches to one of three builders and returns its nine-entry dictionary, or null when
        /// none applies. The no-billing check comes first, so a no-billing premium card never
        /// reaches the premium builder.
        /// </summary>
        private Dictionary<string, string> GetPaymentData(Models.Policy policy, string systemCode, string paymentType,
                                                         string paymentDueDate, string paymentDueAmount,
                                                         int overDueDays, string overDueColor, string paymentDueText,
                                                         string overDueText, bool isAdvancePaymentTextVisible,
                                                         bool setupAutoPaymentAllowed, bool isAutoPayment,
                                                         bool hasNoBilling, bool isplanType403, bool isLSWAnnuityLoan)
        {
            Dictionary<string, string> paymentResult = null;
            // No-billing non-403 cards without auto payment take this path before the type checks.
            // The premium and loan branches then never see them.
            if (IsNoBillingRestrictedLobOtp(isAutoPayment, hasNoBilling, isplanType403))
            {
                paymentResult = GetPaymentDataForNoBillingRestrictedLobOtp(policy, paymentType, paymentDueDate, paymentDueAmount,
                                                                           overDueDays, overDueColor, paymentDueText, overDueText,
                                                                           isAdvancePaymentTextVisible, setupAutoPaymentAllowed);
            }
            else if (paymentType == "PREMIUM DUE")
            {
                paymentResult = GetPaymentDataForPremiumDue(policy, paymentType, paymentDueDate, paymentDueAmount,
                                                                         overDueDays, overDueColor, paymentDueText, overDueText,
                                                                         isAdvancePaymentTextVisible, setupAutoPaymentAllowed,
                                                                         isAutoPayment, isplanType403);
            }
            else if (paymentType == "LOAN DUE")
            {
                paymentResult = GetPaymentDataForLoanDue(policy, systemCode, paymentType, paymentDueDate, paymentDueAmount,
                                                                      overDueDays, overDueColor, overDueText,
                                                                      isAdvancePaymentTextVisible, setupAutoPaymentAllowed,
                                                                      isAutoPayment, isLSWAnnuityLoan);
            }
            return paymentResult;
        }

        /// <summary>
        /// Builds the card texts for unbilled cards that have no auto payment. The overdue text and
        /// color pass through unchanged, because this path has no past-due handling.
        /// </summary>
        private Dictionary<string, string> GetPaymentDataForNoBillingRestrictedLobOtp(Models.Policy policy, string paymentType, string paymentDueDate, string paymentDueAmount, int overDueDays, string overDueColor, string paymentDueText, string overDueText, bool isAdvancePaymentTextVisible, bool setupAutoPaymentAllowed)
        {
            if (policy.IsSPDAnnuity)
            {
                return null;
            }

            // The date label defaults to Planned Premium, while the due text keeps the caller's
            // default unless the annuity branch below replaces it.
            var paymentDueDateText = "Planned Premium";
            var paymentDueDateFormatted = paymentDueDate.ToDateFormat();
            // More than 90 days ahead of the due date counts as paying too early. overDueDays is
            // negative before the due date, so -91 triggers the text.
            if (IsTermWholeLife(policy) && overDueDays < -90)
            {
                isAdvancePaymentTextVisible = true;
            }

            if (policy.IsAnnuity)
            {
                paymentType = "CONTRIBUTION";
                // A zero amount keeps the Planned Premium text and the original amount, but the
                // type is still CONTRIBUTION.
                if (paymentDueAmount != 0.0M.ToAmountFormat())
                {
                    paymentDueText = paymentDueDateText = "Last Contribution ";
                    // Annuity dates use a day-month-year pattern with dashes instead of the
                    // default date format.
                    paymentDueDateFormatted = paymentDueDate.ToDateFormat("dd-MMM-yyyy", '-');
                    paymentDueAmount = policy.PolicyDetails.ContributionAmount.ToAmountFormat();
                }
            }

            return new Dictionary<string, string>
                {
                    { PAYMENT_TYPE, paymentType },
                    { PAYMENT_DUE_TEXT, paymentDueText},
                    { PAYMENT_DUE_DATE_TEXT, paymentDueDateText },
                    { PAYMENT_DUE_DATE_FORMATTED, paymentDueDateFormatted },
                    { PAYMENT_DUE_AMOUNT, paymentDueAmount },
                    { OVER_DUE_TEXT, overDueText },
                    { OVER_DUE_COLOR, overDueColor },
                    { SETUP_AUTOPAYMENT_ALLOWED, setupAutoPaymentAllowed.ToString() },
                    { IS_ADVANCE_PAYMENT_TEXT_VISIBLE, isAdvancePaymentTextVisible.ToString() }
                };
        }

        /// <summary>
        /// Builds the card texts for PREMIUM DUE cards. Annuities are relabeled CONTRIBUTION and
        /// show the contribution amount, and past-due term and whole life cards get past-due text.
        /// </summary>
        private Dictionary<string, string> GetPaymentDataForPremiumDue(Models.Policy policy, string paymentType, string paymentDueDate, string paymentDueAmount, int overDueDays, string overDueColor, string paymentDueText, string overDueText, bool isAdvancePaymentTextVisible, bool setupAutoPaymentAllowed, bool isAutoPayment, bool isplanType403)
        {
            if (policy.IsSPDAnnuity)
            {
                return null;
            }

            // The policy's payment type is trimmed and upper-cased, so the no-billing comparison
            // ignores case and surrounding spaces.
            var policyPaymentType = policy.PolicyDetails.PaymentType?.Trim().ToUpper();
            // A no-billing or no-remittance 403 plan gets no card. Any other 403 plan is treated
            // as auto payment, only for the advance-text check below.
            if (isplanType403)
            {
                if (IsNoBillingPayment(policyPaymentType))
                {
                    return null;
                }
                // Only this local copy changes. The card's real auto-payment flag in
                // GetPaymentInfo is not affected.
                isAutoPayment = true;
            }

            var paymentDueDateFormatted = paymentDueDate.ToDateFormat();
            // The date label depends on the product: Premium Due for term, Due Date for whole
            // life, and Planned Premium for everything else.
            paymentDueText = GetPaymentDueText(policy, paymentDueText, out string paymentDueDateText);

            if (policy.IsAnnuity)
            {
                paymentType = "CONTRIBUTION";
                paymentDueText = paymentDueDateText = "Last Contribution ";
                paymentDueDateFormatted = paymentDueDate.ToDateFormat("dd-MMM-yyyy", '-');
                paymentDueAmount = policy.PolicyDetails.ContributionAmount.ToAmountFormat();
            }

            // Overdue term or whole life policies cannot set up auto payment. Other product types
            // keep the flag.
            if (overDueDays > 0)
            {
                // This replaces both the overdue text and the color. Policies that are neither
                // term nor whole life get an empty text and the non-red color even when overdue.
                GetOverDueData(policy, out overDueText, out overDueColor);
                if (IsTermWholeLife(policy))
                {
                    setupAutoPaymentAllowed = false;
                }
            }

            // The advance text is set when a term or whole life card without auto payment is more
            // than 90 days before its due date.
            if (CannotPayInAdvance(IsTermWholeLife(policy), isAutoPayment, overDueDays))
            {
                isAdvancePaymentTextVisible = true;
            }

            return new Dictionary<string, string>
                {
                    { PAYMENT_TYPE, paymentType },
                    { PAYMENT_DUE_TEXT, paymentDueText},
                    { PAYMENT_DUE_DATE_TEXT, paymentDueDateText },
                    { PAYMENT_DUE_DATE_FORMATTED, paymentDueDateFormatted },
                    { PAYMENT_DUE_AMOUNT, paymentDueAmount },
                    { OVER_DUE_TEXT, overDueText },
                    { OVER_DUE_COLOR, overDueColor },
                    { SETUP_AUTOPAYMENT_ALLOWED, setupAutoPaymentAllowed.ToString() },
                    { IS_ADVANCE_PAYMENT_TEXT_VISIBLE, isAdvancePaymentTextVisible.ToString() }
                };
        }

        /// <summary>
        /// Builds the card texts for LOAN DUE cards. Life loans without auto payment show the full
        /// payoff, and other loans keep the given amount and get overdue text when they are
        /// annuities.
        /// </summary>
        private Dictionary<string, string> GetPaymentDataForLoanDue(Models.Policy policy, string systemCode, string paymentType, string paymentDueDate,
                                                                                    string paymentDueAmount, int overDueDays, string overDueColor, string overDueText,
                                                                                    bool isAdvancePaymentTextVisible, bool setupAutoPaymentAllowed,
                                                                                    bool isAutoPayment, bool isLSWAnnuityLoan)
        {
            // The amount label and the date label both start from the same product-based text.
            var paymentDueText = policy.IsLife ? "Loan Payoff" : "Payment Due";
            var paymentDueDateText = paymentDueText;
            // A life loan without auto payment always shows the full payoff and never the overdue
            // text. Overdue days only matter in the other branch.
            if (IsLifeOneTimePayment(policy.IsLife, isAutoPayment))
            {
                paymentDueAmount = policy.PolicyDetails.LoanPayoff.ToAmountFormat();
            }
            else
            {
                // For example, 1 gives "Overdue 1 day" and 3 gives "Overdue 3 days". For
                // non-annuities the text stays empty, but the "s" is still appended when days
                // exceed 1.
                overDueText = IsAnnuityOverDue(policy.IsAnnuity, overDueDays) ? string.Format("Overdue {0} day", overDueDays) : string.Empty;
                if (overDueDays > 1)
                {
                    overDueText += "s";
                }

                // A loan that is not yet due uses a non-overdue color that differs from the one
                // GetPaymentDueColor returns.
                overDueColor = (overDueDays > 0) ? "#D0021B" : "#616365";
                if (overDueDays > 0 && systemCode == "LSWVTG")
                {
                    setupAutoPaymentAllowed = false;
                }
            }

            if (isLSWAnnuityLoan)
            {
                paymentDueDateText = "Payment due by";
            }

            // On this path the advance rule applies to annuities, not to term or whole life as on
            // the premium path.
            if (CannotPayInAdvance(policy.IsAnnuity, isAutoPayment, overDueDays))
            {
                isAdvancePaymentTextVisible = true;
            }
            return new Dictionary<string, string>
                {
                    { PAYMENT_TYPE, paymentType },
                    { PAYMENT_DUE_TEXT, paymentDueText },
                    { PAYMENT_DUE_DATE_TEXT, paymentDueDateText },
                    { PAYMENT_DUE_DATE_FORMATTED, paymentDueDate.ToDateFormat() },
                    { PAYMENT_DUE_AMOUNT, paymentDueAmount },
                    { OVER_DUE_TEXT, overDueText },
                    { OVER_DUE_COLOR, overDueColor },
                    { SETUP_AUTOPAYMENT_ALLOWED, setupAutoPaymentAllowed.ToString() },
                    { IS_ADVANCE_PAYMENT_TEXT_VISIBLE, isAdvancePaymentTextVisible.ToString() }
                };
        }

        /// <summary>
        /// Decides whether a loan card is shown as an interest payment. Only VTG and INS policies
        /// can qualify, and each checks ScheduledPaymentInfoList so the card is hidden when that
        /// interest is already scheduled.
        /// </summary>
        private bool CheckIfPolicyHasLoanInterestPayment(Models.Policy policy, string paymentType, bool isAutoPayment)
        {
            if (paymentType != "LOAN DUE")
            {
                return false;
            }

            var systemCode = policy.SystemCode.Trim().ToUpper();

            if (systemCode == "VTG")
            {
                // A MinValue result skips the whole date window, and the method then returns
                // false.
                var issueDate = policy.PolicyDetails.PolicyIssueDate.ToDate();
                if (issueDate != DateTime.MinValue)
                {
                    // The policy anniversary is taken in the current year. For example, with an
                    // issue date of 10 Feb and today 20 Jan, the date is 10 Feb this year. A Feb
                    // 29 issue date throws in a non-leap year, and the caller's try/catch handles
                    // it.
                    var payDueDate = new DateTime(DateTime.Now.Year, issueDate.Month, issueDate.Day);
                    // When more than 335 days have passed since this year's anniversary, the next
                    // one is used. For example, an anniversary on 5 Jan with today on 10 Dec is
                    // 339 days, so the date becomes 5 Jan next year.
                    if ((DateTime.Now - payDueDate).Days > 335)
                    {
                        payDueDate = payDueDate.AddYears(1);
                    }

                    // This depends on GetPaymentInfoList having rebuilt ScheduledPaymentInfoList
                    // first, and on GetBankDetails having filled it for this policy before this
                    // call.
                    var infoCount = BusinessFacade.Instance.ScheduledPaymentInfoList?.Count(info => info.PaymentType == "LOAN DUE" && info.PaymentDueAmount == policy.PolicyDetails.LoanAccruedInterest.ToAmountFormat());
                    // The card is shown only inside a 30-day window before the anniversary date.
                    // On the date itself it is shown only before the four PM cut-off. It is not
                    // shown if a scheduled loan payment for exactly the accrued interest amount
                    // already exists.
                    return ((payDueDate.Date > DateTime.Now.Date || (payDueDate.Date == DateTime.Now.Date && !BusinessFacade.Instance.IsPastFourPMToday)) && payDueDate.AddDays(-30).Date < DateTime.Now.Date
                            && infoCount == 0);
                }
            }
            else if (systemCode == "INS")
            {
                // For INS, an interest payment counts only while the last interest status reads
                // BILLED. It also requires that no scheduled premium entry matches the next
                // interest amount exactly.
                return policy.PolicyDetails.LastLoanInterestStatus.Trim().ToUpper() == "BILLED"
                    && BusinessFacade.Instance.ScheduledPaymentInfoList?.Count(info => info.PaymentType == "PREMIUM DUE" && info.PaymentDueAmount == policy.PolicyDetails.NextLoanInterestDueAmount.ToAmountFormat()) == 0;
            }
            return false;
        }

        /// <summary>
        /// Returns the formatted interest figure that the interest checks compare against. VTG uses
        /// accrued interest, INS uses the next interest due, and any other system gets null.
        /// </summary>
        private string GetLoanInterestAmount(Models.Policy policy)
        {
            var systemCode = policy.SystemCode.Trim().ToUpper();
            if (systemCode == "VTG")
            {
                return policy.PolicyDetails.LoanAccruedInterest.ToAmountFormat();
            }
            else if (systemCode == "INS")
            {
                return policy.PolicyDetails.NextLoanInterestDueAmount.ToAmountFormat();
            }
            return null;
        }

        /// <summary>
        /// Picks the card title. Loan interest wins first, then the life titles, and then
        /// CONTRIBUTION. Any other type on a non-life policy yields LOAN.
        /// </summary>
        private string GetPaymentTypePrimaryTitle(Models.Policy policy, string paymentType, bool hasLoanInterestPayment)
        {
            if (hasLoanInterestPayment)
            {
                return "LOAN INTEREST";
            }
            else if (policy.IsLife)
            {
                // The title is computed in mixed case and then upper-cased, for example "NET
                // AMOUNT".
                return (paymentType == "PREMIUM DUE" ? (policy.IsWholeLife ? "Net Amount" : "Premium") : "Loan").ToUpper();
            }

            return (paymentType == "CONTRIBUTION" ? "CONTRIBUTION" : "Loan").ToUpper();
        }

        /// <summary>
        /// The text returned here also selects the icon and the color below, so a new title has to
        /// be added to both switches as well.
        /// </summary>
        private string GetPaymentTypeSecondaryTitle(Models.Policy policy, string paymentType, bool isAutoPayment, bool hasLoanInterestPayment)
        {
            if (hasLoanInterestPayment)
            {
                return "Payment Due";
            }
            else if (policy.IsLife)
            {
                // A life loan card without auto payment gets an empty subtitle, which maps to the
                // clock icon and the default color.
                return isAutoPayment ? "Auto Payment" : (paymentType == "LOAN DUE" ? string.Empty : "Payment Due");
            }
            else if (policy.SystemCode == "LSWVTG" && paymentType == "CONTRIBUTION" && policy.PolicyDetails.BillOptionCode == "L")
            {
                return "Payroll Contribution";
            }
            return isAutoPayment ? "Auto Payment" : "Payment Due";
        }

        private string GetPaymentTypeSecondaryTitleImage(string title)
        {
            // These titles must match GetPaymentTypeSecondaryTitle exactly. Any other value falls
            // back to the clock icon.
            return title switch
            {
                "Auto Payment" => "autopayment_icon.png",
                "Payroll Contribution" => "contribution_icon.png",
                _ => "clock_icon.png",
            };
        }

        /// <summary>
        /// Uses the same title keys as the icon switch. GetPaymentInfo parses the returned hex text
        /// with Color.FromArgb.
        /// </summary>
        private string GetPaymentTypeSecondaryTitleColor(string title)
        {
            return title switch
            {
                "Auto Payment" => "#3389A3",
                "Payroll Contribution" => "#78468F",
                _ => "#E07424",
            };
        }

        /// <summary>
        /// Sets the date label by product and, for whole life excess-premium products, replaces the
        /// due text with Net Due. When both term and whole life flags are set, the whole life label
        /// wins because it is assigned last.
        /// </summary>
        private string GetPaymentDueText(Models.Policy policy, string paymentDueText, out string paymentDueDateText)
        {
            paymentDueDateText = "Planned Premium";
            if (policy.IsTermLife)
            {
                paymentDueDateText = "Premium Due";
            }

            if (policy.IsWholeLife)
            {
                paymentDueDateText = "Due Date";
                if (PolicyManagerHandler.IsExcessPremiumProduct(policy))
                {
                    paymentDueText = "Net Due";
                }
            }
            return paymentDueText;
        }

        /// <summary>
        /// Only term and whole life policies get the past-due text and the overdue color. Any other
        /// policy gets an empty text and the default color.
        /// </summary>
        private void GetOverDueData(Models.Policy policy, out string overDueText, out string overDueColor)
        {
            overDueText = IsTermWholeLife(policy) ? "Past due" : string.Empty;
            overDueColor = IsTermWholeLife(policy) ? "#D0021B" : "#3F403C";
        }

        /// <summary>
        /// Treats a formatted zero amount, a blank frequency, or either of the two no-billing
        /// labels as no billing. LSWVTG reads the contribution frequency, and every other system
        /// reads the payment frequency.
        /// </summary>
        public bool HasNoBilling(Models.Policy policy, string paymentDueAmount, out string frequency)
        {
            frequency = policy.SystemCode == "LSWVTG" ? policy.PolicyDetails.ContributionFrequency : policy.PolicyDetails.PaymentFrequency;
            return paymentDueAmount == 0.0M.ToAmountFormat() || string.IsNullOrWhiteSpace(frequency)
                                || frequency.Trim().ToUpper() == "NO BILLING" || frequency.Trim().ToUpper() == "NOT BILLED";
        }

        /// <summary>
        /// Runs the setup checks in sequence. Variable products and inactive statuses come first,
        /// then country, 403, suspension and date rules, then annuity loans, and for premiums the
        /// policy's payment type.
        /// </summary>
        private bool IsSetupAutoPaymentAllowed(Models.Policy policy, string paymentType, string paymentDueDate, string paymentFrequency, bool isplanType403, bool isSuspendedPolicy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();
            // The status comparison uses the upper-cased value, so ACTIVE_STATUS_CODES must
            // contain upper-case entries.
            if (IsVariableProduct(policy) || !Constants.ACTIVE_STATUS_CODES.Contains(policy.PolicyStatus?.ToUpper()))
            {
                return false;
            }

            var isAutoPaymentAllowed = CanSetupAutoPayment(policy, systemCode, paymentType, paymentDueDate, paymentFrequency, isplanType403, isSuspendedPolicy);
            if (!isAutoPaymentAllowed)
            {
                return false;
            }

            // LSWVTG loans can never set up auto payment, even when every date rule passes.
            if (IsAnnuityLoan(systemCode, paymentType))
            {
                return false;
            }

            if (paymentType == "PREMIUM DUE")
            {
                // This calls ToUpper without a null check. A null payment type throws here, unlike
                // the trimmed lookups elsewhere.
                var policyPaymentType = policy.PolicyDetails.PaymentType.ToUpper();
                isAutoPaymentAllowed &= HasBillingAndNotGroupRemittancePayment(policyPaymentType);
            }
            return isAutoPaymentAllowed;
        }

        /// <summary>
        /// Blocks setup outside the allowed countries, for 403 plans and for suspended policies
        /// before any date is examined.
        /// </summary>
        private bool CanSetupAutoPayment(Models.Policy policy, string systemCode, string paymentType, string paymentDueDate, string paymentFrequency, bool isplanType403, bool isSuspendedPolicy)
        {
            if (!BusinessFacade.Instance.IsLoginInsideAllowedCountries || isplanType403 || isSuspendedPolicy)
            {
                return false;
            }

            // Without a date, only VTG or INS loans, or non-INS premiums with a no-billing
            // frequency, can set up auto payment.
            if (string.IsNullOrWhiteSpace(paymentDueDate))
            {
                // && binds tighter than ||, so the frequency check applies only to the premium
                // case.
                return IsVtgTradLoan(systemCode, paymentType)
                    || IsPremiumOtherThanTrad(systemCode, paymentType) && IsNoBillingFrequency(paymentFrequency);
            }
            return CanSetupAutoPaymentBasedOnDate(policy, systemCode, paymentType, paymentDueDate);
        }

        /// <summary>
        /// For example, a VTG annuity due yesterday passes the past-date check and, not being INS,
        /// returns true. An INS premium due tomorrow still needs a paid-to date of today or later.
        /// </summary>
        private bool CanSetupAutoPaymentBasedOnDate(Models.Policy policy, string systemCode, string paymentType, string paymentDueDate)
        {
            var paymentEnteredDueDate = paymentDueDate.ToDate();
            // A past due date blocks setup except for LSWVTG premiums and VTG annuities. INS also
            // requires the paid-to date to be today or later.
            if (paymentEnteredDueDate < DateTime.Today && !IsAnnuityPremium(systemCode, paymentType) && !IsVtgAnnuity(policy, systemCode))
            {
                return false;
            }

            if (systemCode != "INS")
            {
                return true;
            }
            return policy.PolicyDetails.PaidToDate.ToDate() >= DateTime.Today;
        }

        /// <summary>
        /// Cancel is allowed in every case except a login outside the allowed countries and LSWVTG
        /// loans. It does not look at status, dates or 403 plans.
        /// </summary>
        private bool IsCancelAutoPaymentAllowed(string systemCode, string paymentType)
        {
            if (!BusinessFacade.Instance.IsLoginInsideAllowedCountries)
            {
                return false;
            }

            if (IsAnnuityLoan(systemCode, paymentType))
            {
                return false;
            }
            return true;
        }

        private void GetPaymentAllowedCases(bool isPaymentAllowed, bool isMakeAdditionalPaymentVisible, bool setupAutoPaymentAllowed,
                                                            bool isPremiumPayment, bool isLoanPayment, bool isAutoPayment,
                                                            out bool isMakeOTPAllowed, out bool isEditRGPAllowedGray,
                                                            out bool isEditRGPAllowedGreen)
        {
            // When autopay is on, the OTP button follows the additional-payment flag, otherwise it
            // follows isPaymentAllowed. The gray edit button shows only alongside OTP, and the
            // green one only without it, so at most one of them is true.
            var isAllowed = isPaymentAllowed && (isPremiumPayment || isLoanPayment);
            // For example, with auto payment off and setup allowed, OTP follows isPaymentAllowed.
            // If that is true, gray edit is true and green edit is false. If payment is
            // restricted, OTP is false and green edit shows instead.
            var editAllowed = isAutoPayment ? isAllowed : setupAutoPaymentAllowed;

            isMakeOTPAllowed = isAutoPayment ? isMakeAdditionalPaymentVisible : isPaymentAllowed;
            isEditRGPAllowedGray = isMakeOTPAllowed ? editAllowed : false;
            isEditRGPAllowedGreen = isMakeOTPAllowed ? false : editAllowed;
        }

        /// <summary>
        /// A policy is variable when its interest type trims to V. A null interest type is not
        /// variable.
        /// </summary>
        private bool IsVariableProduct(Models.Policy policy)
        {
            return (policy.InterestType?.Trim() == "V");
        }

        /// <summary>
        /// Loan cards are never group remittance, so GetPaymentInfo's forced auto-payment state
        /// never applies to them.
        /// </summary>
        private bool IsGroupRemittance(Models.Policy policy, string paymentType)
        {
            return policy.PolicyDetails.PaymentType?.Trim().ToUpper() == "GROUP REMITTANCE" && paymentType != "LOAN DUE";
        }

        /// <summary>
        /// A per-system list of restricted annuity types decides 403 status. A null AnnuityType or
        /// a loan card always gives false.
        /// </summary>
        private bool IsplanType403(Models.Policy policy, string systemCode, string paymentType)
        {
            if (policy.PolicyDetails.AnnuityType != null && (paymentType == "PREMIUM DUE" || paymentType == "CONTRIBUTION"))
            {
                return systemCode == "LSWVTG" && Constants.LSWVTG_RESTRICTED_ANNUITIES.Contains(policy.PolicyDetails.AnnuityType.Trim().ToUpper())
                    || systemCode == "VTG" && Constants.VTG_RESTRICTED_ANNUITIES.Contains(policy.PolicyDetails.AnnuityType.Trim().ToUpper());
            }

            return false;
        }

        /// <summary>
        /// This flag and the next are mutually exclusive. At most one of them is true, and both are
        /// false for non-variable products and for 403 plans.
        /// </summary>
        private bool IsVariableProductWithPhonePriv(Models.Policy policy, bool isplanType403)
        {
            return IsVariableProduct(policy) && policy.PolicyDetails?.PhonePrivileges == "Y" && !isplanType403;
        }

        private bool IsVariableProductWithoutPhonePriv(Models.Policy policy, bool isplanType403)
        {
            return IsVariableProduct(policy) && policy.PolicyDetails?.PhonePrivileges != "Y" && !isplanType403;
        }

        /// <summary>
        /// The edit text is hidden outside the allowed countries, while a payment is processing,
        /// and for group remittance cards.
        /// </summary>
        private bool IsEditPaymentTextVisible(bool isProcessing, bool isGroupRemittance)
        {
            return BusinessFacade.Instance.IsLoginInsideAllowedCountries && !(isProcessing || isGroupRemittance);
        }

        private bool IsGroupRemittanceTextVisible(bool isGroupRemittance, bool isplanType403)
        {
            return isGroupRemittance && !isplanType403;
        }

        /// <summary>
        /// Variable and balanced opportunity products never show the advance text, even when a
        /// builder set the flag.
        /// </summary>
        private bool IsAdvancePaymentTextVisible(Models.Policy policy, bool isAdvancePaymentTextVisible)
        {
            return isAdvancePaymentTextVisible && !IsVariableProduct(policy) && !policy.IsBalancedOpportunityPolicy;
        }

        private bool IsLoanDueOtherThanLswvtg(string systemCode, string paymentType)
        {
            return paymentType.Equals("LOAN DUE") && !systemCode.Equals("LSWVTG");
        }

        private bool IsLifeOneTimePayment(bool isLife, bool isAutoPayment)
        {
            return isLife && !isAutoPayment;
        }

        private bool IsAnnuityOverDue(bool isAnnuity, int overDueDays)
        {
            return isAnnuity && overDueDays > 0;
        }


        private bool IsEmptyPaymentDueDate(string paymentDueDateFormatted)
        {
            // These placeholder and status strings count as no date. Cards that need a date are
            // dropped for them.
            return paymentDueDateFormatted == "00000000" || paymentDueDateFormatted.Trim().ToUpper() == "PAID UP"
                    || paymentDueDateFormatted.Trim().ToUpper() == "WAIVED" || paymentDueDateFormatted == "99999999";
        }

        /// <summary>
        /// Only cards with no auto payment, no billing and no 403 plan take the no-billing path in
        /// GetPaymentData.
        /// </summary>
        private bool IsNoBillingRestrictedLobOtp(bool isAutoPayment, bool hasNoBilling, bool isplanType403)
        {
            return !isAutoPayment && hasNoBilling && !isplanType403;
        }

        private bool IsAutoPayment(Payment payment, BankAccountDetails bankAccountDetails)
        {
            // Auto payment requires an RG-type payment on file and a bank account with both a name
            // and a number.
            return payment != null && payment.PaymentType.Contains("RG")
                   && !string.IsNullOrWhiteSpace(bankAccountDetails.EditBankName)
                   && !string.IsNullOrWhiteSpace(bankAccountDetails.BankAccountNumber);
        }

        /// <summary>
        /// The skipped flag is stored as text, and only a case-insensitive TRUE counts as skipped.
        /// </summary>
        private bool IsPaymentSkipped(Payment payment)
        {
            return payment != null && payment.IsSkipped?.Trim().ToUpper() == "TRUE";
        }

        /// <summary>
        /// A policy is treated as an initial premium when it has VTG status code W or INS status
        /// code 1.
        /// </summary>
        private bool IsInitialPremium(Models.Policy policy, string systemCode)
        {
            return (systemCode == "VTG" && policy.PolicyStatusCode == "W"
                    || systemCode == "INS" && policy.PolicyStatusCode == "1");
        }

        /// <summary>
        /// A premium card is PREMIUM DUE or CONTRIBUTION and is not suspended, balanced
        /// opportunity, 403, variable or group remittance. The NET DUE relabel has not happened yet
        /// when GetPaymentInfo calls this.
        /// </summary>
        private bool IsPremiumPayment(Models.Policy policy, string systemCode, string paymentType, bool isSuspendedPolicy)
        {
            return ((paymentType == "PREMIUM DUE" || paymentType == "CONTRIBUTION")
                       && !isSuspendedPolicy && !policy.IsBalancedOpportunityPolicy
                       && !IsplanType403(policy, systemCode, paymentType)
                       && !IsVariableProduct(policy) && !IsGroupRemittance(policy, paymentType));
        }

        /// <summary>
        /// Loan cards share the suspended, balanced opportunity and variable exclusions, but not
        /// the 403 or group remittance ones.
        /// </summary>
        private bool IsLoanPayment(Models.Policy policy, string paymentType, bool isSuspendedPolicy)
        {
            return paymentType == "LOAN DUE" && !isSuspendedPolicy
                        && !policy.IsBalancedOpportunityPolicy && !IsVariableProduct(policy);
        }

        /// <summary>
        /// Builds the account label shown on the card: bank name, masked number, and Checking or
        /// Savings. It returns "-" when the name or the number is blank.
        /// </summary>
        private string GetBankAccountName(BankAccountDetails bankAccountDetails)
        {
            return (bankAccountDetails != null
                        && (!string.IsNullOrWhiteSpace(bankAccountDetails.EditBankName) && !string.IsNullOrWhiteSpace(bankAccountDetails.BankAccountNumber)))
                        ? bankAccountDetails.EditBankName + " "
                                    + Helpers.MaskAccountNumber(bankAccountDetails.BankAccountNumber) + " "
                                    + GetBankAccountType(bankAccountDetails.AccountType)
                        : "-";
        }

        private bool IsTermWholeLife(Models.Policy policy)
        {
            return policy.IsTermLife || policy.IsWholeLife;
        }

        private bool IsVtgAnnuity(Models.Policy policy, string systemCode)
        {
            return systemCode == "VTG" && policy.IsAnnuity;
        }

        /// <summary>
        /// Returns true for every LSWVTG card that is not a loan, including CONTRIBUTION cards.
        /// </summary>
        private bool IsAnnuityPremium(string systemCode, string paymentType)
        {
            return (systemCode == "LSWVTG" && paymentType != "LOAN DUE");
        }

        private bool IsAnnuityLoan(string systemCode, string paymentType)
        {
            return (systemCode == "LSWVTG" && paymentType == "LOAN DUE");
        }

        /// <summary>
        /// Differs from IsAnnuityLoan only by also requiring a non-empty loan code.
        /// </summary>
        private bool IsLSWAnnuityLoan(string systemCode, string paymentType, string loanCode)
        {
            return (systemCode == "LSWVTG" && paymentType == "LOAN DUE" && !string.IsNullOrEmpty(loanCode));
        }

        /// <summary>
        /// Only INS whole life cards that are not loans are relabeled. productClass is expected to
        /// be trimmed and upper-cased already, as GetPaymentInfo does.
        /// </summary>
        private string PaymentTypeIfNetDue(string systemCode, string paymentType, string productClass)
        {
            return (systemCode == "INS" && productClass == "WHOLE LIFE" && paymentType != "LOAN DUE")
                            ? "NET DUE" : paymentType;
        }

        /// <summary>
        /// Returns true for VTG or INS loan cards only.
        /// </summary>
        private bool IsVtgTradLoan(string systemCode, string paymentType)
        {
            return (systemCode == "VTG" || systemCode == "INS") && paymentType == "LOAN DUE";
        }

        /// <summary>
        /// The additional-payment button needs auto payment and no restriction. For INS it is
        /// allowed only on loan cards.
        /// </summary>
        private bool CanMakeAdditionalPayment(string systemCode, string paymentType, bool isPaymentRestricted, bool isAutoPayment)
        {
            return !isPaymentRestricted && isAutoPayment && (systemCode != "INS" || paymentType == "LOAN DUE");
        }

        private bool IsPremiumOtherThanTrad(string systemCode, string paymentType)
        {
            return (paymentType == "PREMIUM DUE" || paymentType == "CONTRIBUTION") && (systemCode != "INS");
        }

        /// <summary>
        /// For example, a due date 100 days ahead gives -100, which is below -90, so the advance
        /// text shows for an applicable card without auto payment. At -90 exactly it does not show.
        /// </summary>
        private bool CannotPayInAdvance(bool isApplicableProduct, bool isAutoPayment, int overDueDays)
        {
            return isApplicableProduct && !isAutoPayment && overDueDays < -90;
        }

        private bool IsPaymentRestricted(bool isplanType403, bool isAdvancePaymentTextVisible, bool isVariableProduct,
                                                            bool isBalancedOpportunityPolicy, bool isSuspendedPolicy)
        {
            return !BusinessFacade.Instance.IsLoginInsideAllowedCountries || isplanType403 || isAdvancePaymentTextVisible
                    || isVariableProduct || isBalancedOpportunityPolicy || isSuspendedPolicy;
        }

        /// <summary>
        /// Compares the trimmed, upper-cased frequency against the two no-billing labels.
        /// </summary>
        private bool IsNoBillingFrequency(string paymentFrequency)
        {
            return paymentFrequency.Trim().ToUpper() == "NO BILLING" || paymentFrequency.Trim().ToUpper() == "NOT BILLED";
        }

        /// <summary>
        /// Expects a payment type that is already trimmed and upper-cased. An exact match with
        /// either label is required.
        /// </summary>
        private bool IsNoBillingPayment(string policyPaymentType)
        {
            return policyPaymentType == "NO BILLING" || policyPaymentType == "NO REMITTANCE";
        }

        private bool HasBillingAndNotGroupRemittancePayment(string policyPaymentType)
        {
            return !string.IsNullOrWhiteSpace(policyPaymentType) && policyPaymentType != "NO BILLING"
                                                                 && policyPaymentType != "NO REMITTANCE"
                                                                 && policyPaymentType != "GROUP REMITTANCE";
        }

        private string MakePaymentText(bool isAutoPayment)
        {
            return isAutoPayment ? "Make Additional Payment" : "Pay Now";
        }

        private string EditAutoPaymentText(bool isAutoPayment)
        {
            return isAutoPayment ? "Update Auto-payment" : "Setup Auto-payment";
        }

        public string GetBankAccountType(string accountType)
        {
            // Anything other than C or CHECKING, including an unknown code, maps to Savings. A
            // null value throws.
            return (accountType.ToUpper() == "C" || accountType.ToUpper() == "CHECKING")
                        ? "Checking"
                        : "Savings";
        }

        /// <summary>
        /// Short-code form of GetBankAccountType, used when a wallet's AccountType is written into
        /// a request.
        /// </summary>
        public string GetBankAccountTypeCode(string accountType)
        {
            return (accountType.ToUpper() == "C" || accountType.ToUpper() == "CHECKING") ? "C" : "S";
        }

        /// <summary>
        /// Compares two account types given as either a code or a word, ignoring case and
        /// surrounding spaces. For example, "c" and "Checking" match. A blank input or an unknown
        /// type gives false.
        /// </summary>
        public bool HasAccountTypeMatch(string accountType1, string accountType2)
        {
            if (string.IsNullOrWhiteSpace(accountType1) || string.IsNullOrWhiteSpace(accountType2))
            {
                return false;
            }
            
            accountType2 = accountType2.Trim().ToUpper();
            switch (accountType1.Trim().ToUpper())
            {
                case "C" or "CHECKING":
                    return (accountType2 == "C" || accountType2 == "CHECKING");

                case "S" or "SAVINGS":
                    return (accountType2 == "S" || accountType2 == "SAVINGS");
            }
            return false;
        }

        /// <summary>
        /// Finds the first wallet holding the policy and reports its account, a trimmed
        /// single-policy BankMaster copy, the matching recurring payment, and whether a scheduled
        /// payment is processing. Every output keeps its default when nothing is found or when an
        /// exception is logged.
        /// </summary>
        private void GetBankDetails(BankMaster bankMasterDetails, Models.Policy policy, string paymentType, string loanCode,
                                    out BankMaster currentBankMasterDetails, out BankAccountDetails bankAccountDetails, out Payment currentPayment, out bool isProcessing)
        {
            currentBankMasterDetails = null;
            // This is never null, so callers can read its fields even when no wallet holds the
            // policy.
            bankAccountDetails = new BankAccountDetails();
            currentPayment = null;
            isProcessing = false;

            try
            {
                if (!HasPayors(bankMasterDetails))
                {
                    return;
                }

                // Payors and wallets are searched in list order, and null payors or null wallet
                // lists are skipped.
                foreach (var payor in bankMasterDetails.Payors)
                {
                    if (payor != null && payor.Wallets != null)
                    {
                        foreach (var wallet in payor.Wallets)
                        {
                            var walletPayments = GetBankMasterPayments(wallet, policy.PolicyNumber, out bool isPolicyItemAvailable);
                            if (!isPolicyItemAvailable)
                            {
                                continue;
                            }

                            // The account fields are set before the payment loop, so they are kept
                            // even when a later step throws and the catch returns early.
                            bankAccountDetails.EditBankName = wallet.BankName;
                            bankAccountDetails.BankRoutingNumber = wallet.BankTrnRtngNbr;
                            bankAccountDetails.BankAccountNumber = wallet.BankAcctOrCrdNumber;
                            // This stores the word Checking or Savings, not the short code.
                            bankAccountDetails.AccountType = GetBankAccountType(wallet.AccountType);

                            var policyItem = wallet.Policies.FirstOrDefault(item => item.AdminPolicyNumber == policy.PolicyNumber);
                            // currentBankMasterDetails always has exactly one payor, one wallet
                            // and one policy. Later code indexes [0] on each level without
                            // checking.
                            currentBankMasterDetails = CreateBankMasterItem(bankMasterDetails, payor, wallet, policyItem);
                            foreach (var payment in walletPayments)
                            {
                                if (IsRecurringBMPayment(payment, paymentType, policy.SystemCode, loanCode))
                                {
                                    // A later recurring match in the same wallet overwrites an
                                    // earlier one, so the last recurring payment in list order
                                    // wins.
                                    currentPayment = payment.Clone();
                                    // The cloned payment is attached to the trimmed one-policy
                                    // copy made by CreateBankMasterItem. The customer's cached
                                    // BankMaster keeps its full payment list.
                                    currentBankMasterDetails.Payors[0].Wallets[0].Policies[0].Payments = GetCurrentPayment(currentPayment);
                                    // A recurring match neither resets isProcessing nor adds a
                                    // scheduled entry. isProcessing therefore reflects only the
                                    // last scheduled payment seen after a reset.
                                    continue;
                                }

                                // The flag is reset before each non-recurring payment, so only the
                                // last matching scheduled payment in the wallet decides it. An
                                // earlier processing payment is forgotten when a later one does
                                // not match.
                                isProcessing = false;
                                if (IsScheduledBMPayment(payment, paymentType, policy.SystemCode, loanCode, out var isInitialPremium))
                                {
                                    FillScheduledPaymentList(currentBankMasterDetails, bankAccountDetails, policy, payment, wallet, policyItem, paymentType, loanCode, isInitialPremium, out isProcessing);
                                }
                            }
                            // The search stops at the first wallet that holds the policy. Payments
                            // for the same policy in later wallets or payors are never read.
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Builds a single-path BankMaster from clones of the payor, wallet and policy. The
        /// Policies and Wallets lists are replaced on the clones, so the source lists keep all
        /// their entries. Transactions is assigned from the source and is not copied.
        /// </summary>
        private BankMaster CreateBankMasterItem(BankMaster bankMasterDetails, Payor payor, Wallet wallet, BankMasterPolicy bankPolicy)
        {
            var payorItem = payor.Clone();
            var walletItem = wallet.Clone();
            // bankPolicy comes from FirstOrDefault, and the caller reaches this only after
            // confirming that the wallet holds the policy.
            var bankPolicyItem = bankPolicy.Clone();
            walletItem.Policies = new List<BankMasterPolicy>() { bankPolicyItem };
            payorItem.Wallets = new List<Wallet>() { walletItem };

            return new BankMaster
            {
                UserID = bankMasterDetails.UserID,
                DataSrc = bankMasterDetails.DataSrc,
                Transactions = bankMasterDetails.Transactions,
                Payors = new List<Payor>() { payorItem }
            };
        }

        private List<Payment> GetCurrentPayment(Payment currentPayment)
        {
            return (currentPayment != null) ? new List<Payment>() { currentPayment } : null;
        }

        private bool IsRecurringBMPayment(Payment payment, string paymentType, string systemCode, string loanCode)
        {
            // For example, an RGLN payment with loan code L1 matches the L1 loan card on any
            // system. With no matching code, it matches VTG or INS loan cards but not LSWVTG ones.
            var bankMasterPaymentType = GetBankMasterPaymentType(payment);
            // Recurring payments match RGP for non-loan cards. RGLN matches by equal loan code, or
            // for any non-LSWVTG loan card.
            return  (bankMasterPaymentType == "RGP" && paymentType != "LOAN DUE")
                    || (bankMasterPaymentType == "RGLN" 
                                && ((!string.IsNullOrWhiteSpace(payment.LoanCode) && payment.LoanCode == loanCode)
                                    || (paymentType == "LOAN DUE" && systemCode != "LSWVTG")));
        }

        /// <summary>
        /// Decides which non-recurring payments become scheduled entries: initial-premium types or
        /// OTP for non-loan cards, and OTLN for loan cards under the same loan-code rule as RGLN.
        /// </summary>
        private bool IsScheduledBMPayment(Payment payment, string paymentType, string systemCode, string loanCode, out bool isInitialPremium)
        {
            var bankMasterPaymentType = GetBankMasterPaymentType(payment);

            // Initial-premium types never match loan cards. OTLN follows the same loan-code rule
            // as RGLN.
            isInitialPremium = (Constants.BANK_MASTER_INITIAL_PAYMENT_TYPES.Contains(bankMasterPaymentType) && paymentType != "LOAN DUE");
            bool isManualPayment = (bankMasterPaymentType == "OTP" && paymentType != "LOAN DUE")
                                   || (bankMasterPaymentType == "OTLN"
                                         && ((!string.IsNullOrWhiteSpace(payment.LoanCode) && payment.LoanCode == loanCode)
                                             || (paymentType == "LOAN DUE" && systemCode != "LSWVTG")));

            return (isInitialPremium || isManualPayment);
        }

        /// <summary>
        /// Appends one scheduled entry for each matching one-time or initial payment. Each entry
        /// gets its own clone of the single-policy BankMaster, holding only that payment.
        /// </summary>
        private void FillScheduledPaymentList(BankMaster bankMasterItem, BankAccountDetails bankAccountDetails,
                                              Models.Policy policy, Payment payment, Wallet wallet, BankMasterPolicy bankPolicy,
                                              string paymentType, string loanCode, bool isInitialPremium, out bool isProcessing)
        {
            var dueDays = PolicyManagerHandler.GetPaymentDueDays(payment.DraftDate);
            // Zero or positive days means the draft date is today or past, so the payment is
            // treated as processing.
            isProcessing = dueDays >= 0;
            var bankMasterItemClone = bankMasterItem.Clone();
            bankMasterItemClone.Payors[0].Wallets[0].Policies[0].Payments = GetCurrentPayment(payment);
            // This guards direct calls. GetPaymentInfoList has already reset the list before any
            // card is built.
            if (BusinessFacade.Instance.ScheduledPaymentInfoList == null)
            {
                BusinessFacade.Instance.ScheduledPaymentInfoList = new List<PaymentInfo>();
            }

            var paymentInfoList = BusinessFacade.Instance.ScheduledPaymentInfoList;
            paymentInfoList.Add(new PaymentInfo
            {
                PolicyNumber = policy.PolicyNumber,
                PolicyType = policy.ProductClass,
                PaymentType = isInitialPremium ? "INITIAL PREMIUM" : paymentType,
                PaymentDueDate = payment.DraftDate?.ToDateFormat(),
                PaymentDueAmount = payment.PaymentAmount.ToAmountFormat(),
                LoanInterestAmount = GetLoanInterestAmount(policy),
                LoanCode = payment.LoanCode,
                DraftDay = payment.DraftDate?.ToDateFormat(),
                BankAccount = wallet.BankName + " " + Helpers.MaskAccountNumber(wallet.BankAcctOrCrdNumber) + " " + GetBankAccountType(wallet.AccountType),
                BankMasterDetails = bankMasterItemClone,
                AccountDetails = bankAccountDetails,
                IsInitialPremium = isInitialPremium,
                IsProcessing = isProcessing,
                IsSuspendedPolicy = bankPolicy != null && !string.IsNullOrWhiteSpace(bankPolicy.SuspCode),
                IsEditPaymentTextVisible = CanEditPayment(isInitialPremium, isProcessing)
            });
        }

        /// <summary>
        /// Initial premiums are never editable. A processing payment stays editable only before the
        /// four PM cut-off, and anything else only inside the allowed countries.
        /// </summary>
        private bool CanEditPayment(bool isInitialPremium, bool isProcessing)
        {
            return BusinessFacade.Instance.IsLoginInsideAllowedCountries && !isInitialPremium
                   && (!isProcessing || (isProcessing && !BusinessFacade.Instance.IsPastFourPMToday));
        }

        /// <summary>
        /// Looks up the account on file for a policy in the cached BankMaster. Unlike the private
        /// overload, it also returns the bank id, the holder name and the last update date, and it
        /// reports whether all key fields are present.
        /// </summary>
        public bool GetBankDetails(string policyNumber, out BankAccountDetails accountDetails, out string accountHolder, out string lastUpdatedDate)
        {
            accountDetails = new BankAccountDetails();
            accountHolder = lastUpdatedDate = string.Empty;
            try
            {
                var bankMasterDetails = BusinessFacade.Instance.CurrentCustomer.BankMasterDetails;
                if (!HasPayors(bankMasterDetails))
                {
                    return false;
                }

                // Payors and wallets are scanned in order, and the first wallet that lists the
                // policy ends the search.
                foreach (var payor in bankMasterDetails.Payors)
                {
                    if (payor != null && payor.Wallets != null)
                    {
                        foreach (var wallet in payor.Wallets)
                        {
                            // Only the availability flag is used here. The returned payment list
                            // is ignored.
                            GetBankMasterPayments(wallet, policyNumber, out bool isPolicyItemAvailable);
                            if (!isPolicyItemAvailable)
                            {
                                continue;
                            }
                            accountDetails.BankId = wallet.BankId.ToString();
                            accountDetails.EditBankName = wallet.BankName;
                            accountDetails.BankRoutingNumber = wallet.BankTrnRtngNbr;
                            // The account number and its retype field both receive the wallet's
                            // number.
                            accountDetails.ReTypeAccountNumber = accountDetails.BankAccountNumber = wallet.BankAcctOrCrdNumber;
                            accountDetails.AccountType = GetBankAccountType(wallet.AccountType);
                            accountHolder = payor.ProfileName;
                            lastUpdatedDate = wallet.RecUpdatedDate;
                            // The first wallet holding the policy decides the result. It succeeds
                            // only when bank name, account number and payor name are all present.
                            return (!string.IsNullOrWhiteSpace(wallet.BankName) && !string.IsNullOrWhiteSpace(wallet.BankAcctOrCrdNumber) && !string.IsNullOrWhiteSpace(accountHolder));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return false;
        }

        #endregion


        #region Fetch Transaction History

        /// <summary>
        /// Works out which policies to query, calls the paged or the short fetch, and passes any
        /// failure message on. When an exception occurs, it returns null rather than an error
        /// response.
        /// </summary>
        public async Task<ServiceResponse<List<PolicyTransaction>>> GetTransactionHistory(TransactionFilter filter = null,
                                                                                        int startIndex = 0, bool isShort = false)
        {
            try
            {
                // A filter policy number is still dropped if that policy is inactive or not in the
                // customer's list.
                IEnumerable<string> policyNumbers = (filter != null && !string.IsNullOrWhiteSpace(filter.PolicyNumber))
                    ? new List<string>() { filter.PolicyNumber }
                    : BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(item => !Constants.SystemCode.NB_CODES.Contains(item.SystemCode))
                                                                            .Select(item => item.PolicyNumber).Distinct();
                // The list is always limited to the customer's active policies, whether the
                // numbers came from the filter or from the full policy list.
                var policyNumberList = BusinessFacade.Instance.CurrentCustomer.PolicyList
                                                                              .Where(p => policyNumbers.Contains(p.PolicyNumber) && !p.IsInactive && !p.IsNoInfo && !p.IsRestricted)
                                                                              .Select(p => p.PolicyNumber).Distinct().ToList();

                // isShort selects the GET variant, which ignores startIndex and the filter's start
                // and end dates.
                var response = isShort ? await FetchShortTransactionHistory(policyNumberList, filter) 
                                : await FetchTransactionHistory(policyNumberList, filter, startIndex);

                if (!response.IsSuccess || response.Result == null)
                {
                    // Both branches copy the same message, so a timeout reaches callers unchanged.
                    return response.ErrorMessage == "Session Timeout"
                        ? new ServiceResponse<List<PolicyTransaction>>() { ErrorMessage = "Session Timeout" }
                        : new ServiceResponse<List<PolicyTransaction>>() { ErrorMessage = response.ErrorMessage };
                }

                return new ServiceResponse<List<PolicyTransaction>>()
                {
                    IsSuccess = true,
                    Result = response.Result
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Fetches history one page of 20 items at a time, starting at startIndex. The filter's
        /// types and dates are optional.
        /// </summary>
        private async Task<ServiceResponse<List<PolicyTransaction>>> FetchTransactionHistory(List<string> policyNumbers, TransactionFilter filter, int startIndex)
        {
            var errorResponse = new ServiceResponse<List<PolicyTransaction>>()
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                // An empty or invalid policy list returns the generic error without sending a
                // request.
                if (!policyNumbers.HasValidItem())
                {
                    return errorResponse;
                }

                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = ServiceType.TRANSACTION_HISTORY,
                    RequestType = WebServiceRequestType.POST
                };
                var serviceUrl = string.Format("customers/{0}/policies/transactions/v1", BusinessFacade.Instance.UserName);
                var request = new TransactionHistoryRequest
                {
                    PolicyNumbers = policyNumbers,
                    Index = startIndex,
                    PageCount = 20
                };
                if (filter != null)
                {
                    request.TransactionType = filter.TransactionTypes.HasValidItem() ? FormatParams(filter.TransactionTypes, COMMA_SEPARATOR) : null;
                    request.StartDate = filter.StartDate;
                    request.EndDate = filter.EndDate;
                }

                var response = await InvokeWebService<TransactionHistoryResponse>(serviceUrlInfo, serviceUrl, request);
                // An empty transaction list is reported as the generic error, not as an empty
                // success.
                if (response.Result == null || !response.Result.TransactionList.HasValidItem())
                {
                    return errorResponse;
                }

                return new ServiceResponse<List<PolicyTransaction>>()
                {
                    IsSuccess = true,
                    Result = response.Result.TransactionList
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return errorResponse;
        }

        /// <summary>
        /// Fetches history with a GET whose path lists the policy numbers separated by commas,
        /// optionally filtered by type.
        /// </summary>
        private async Task<ServiceResponse<List<PolicyTransaction>>> FetchShortTransactionHistory(List<string> policyNumbers, TransactionFilter filter)
        {
            var errorResponse = new ServiceResponse<List<PolicyTransaction>>()
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                if (!policyNumbers.HasValidItem())
                {
                    return errorResponse;
                }

                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = ServiceType.TRANSACTION_HISTORY,
                    RequestType = WebServiceRequestType.GET
                };

                // FormatParams drops repeats of the first number. Other duplicates were already
                // removed by Distinct in GetTransactionHistory.
                var serviceUrlPolicyNumbersParam = FormatParams(policyNumbers.ToArray(), COMMA_SEPARATOR);
                var transactionTypeFilterParam = filter != null && filter.TransactionTypes.HasValidItem()
                                    ? $"TransactionType={FormatParams(filter.TransactionTypes, COMMA_SEPARATOR)}" : string.Empty;
                // Without a type filter, the query starts with "&". The result is always sorted by
                // date, newest first.
                var sortOrder = $"{transactionTypeFilterParam}&OrderByColumn=TransactionDate&OrderByClause=DESC";
                var serviceUrl = string.Format("customers/{0}/policies/{1}/Transactions/v1/?{2}",
                                                                BusinessFacade.Instance.UserName, serviceUrlPolicyNumbersParam, sortOrder);

                var response = await InvokeWebService<TransactionHistoryResponse>(serviceUrlInfo, serviceUrl);
                if (response.Result == null || !response.Result.TransactionList.HasValidItem())
                {
                    return errorResponse;
                }

                // Zero-amount transactions are dropped, and the rest are sorted again in
                // descending order on TransactionDateFormatted.
                var result = response.Result.TransactionList
                                .Where(t => t.TransactionAmount != 0.0M)
                                .OrderByDescending(t => t.TransactionDateFormatted).ToList();
                return new ServiceResponse<List<PolicyTransaction>>()
                {
                    IsSuccess = true,
                    Result = result
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return errorResponse;
        }

        #endregion


        #region Fetch selected Returned Payment Reason

        /// <summary>
        /// Posts the policy numbers as an anonymous object and returns the service response
        /// unchanged. There is no try/catch here, so an exception reaches the caller.
        /// </summary>
        public async Task<ServiceResponse<List<ReturnedPaymentReasonInfo>>> GetReturnedPaymentReason(List<string> policyNumbers)
        {
            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.RETURNED_PAYMENT_REASON,
                RequestType = WebServiceRequestType.POST
            };
            var request = new { PolicyNumbers = policyNumbers };

            var response = await InvokeWebService<List<ReturnedPaymentReasonInfo>>(serviceUrlInfo, "customers/policies/paymentreasoncode/v1", request);
            return response;
        }

        #endregion


        #region Fetch selected Bank Detail

        /// <summary>
        /// Looks up banks by exact routing number, and the routing number is placed into the query
        /// without encoding.
        /// </summary>
        public async Task<ServiceResponse<BankNameList>> GetBankNameInfo(string bankroute)
        {
            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.BANKNAME,
                RequestType = WebServiceRequestType.GET
            };
            var serviceUrl = $"banks/v1?routingNumber={bankroute}&searchScope=Exact";

            var response = await InvokeWebService<BankNameList>(serviceUrlInfo, serviceUrl);
            return response;
        }

        /// <summary>
        /// Maps a verification result to one of four outcomes: success with the full response, a
        /// raw soft-stop code, a hard-stop message, or a fixed down marker for every absent or
        /// incomplete result.
        /// </summary>
        public async Task<ServiceResponse<VerifyBankAccountResponse>> VerifyBankAccount(VerifyBankAccountRequest verifyBankAccountRequest)
        {
            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.VERIFYBANKDETAILS,
                RequestType = WebServiceRequestType.POST
            };

            var response = await InvokeWebService<VerifyBankAccountResponse>(serviceUrlInfo, "customers/policies/verifybankdetails/v1", verifyBankAccountRequest);
            if (response.Result == null)
            {
                return new ServiceResponse<VerifyBankAccountResponse>()
                {
                    ErrorMessage = "GIACT-DOWN"
                };
            }

            var giactResponse = response.Result.AccountResponse;
            if (giactResponse == null)
            {
                return new ServiceResponse<VerifyBankAccountResponse>()
                {
                    ErrorMessage = "GIACT-DOWN"
                };
            }

            // Soft-stop codes return the raw code, so the caller can decide. Hard-stop codes
            // return a message.
            if (Constants.ResponseCode.BANK_RESPONSE_SOFT_STOP_CODES.Contains(giactResponse.ResponseCode))
            {
                return new ServiceResponse<VerifyBankAccountResponse>()
                {
                    ErrorMessage = giactResponse.ResponseCode
                };
            }

            // Hard-stop codes are checked after soft-stop codes, so a code that appears in both
            // lists is handled as soft.
            if (Constants.ResponseCode.BANK_RESPONSE_HARD_STOP_CODES.Contains(giactResponse.ResponseCode))
            {
                var errorResponse = GetBankErrorResponse(giactResponse.ResponseCode);
                return new ServiceResponse<VerifyBankAccountResponse>()
                {
                    ErrorMessage = errorResponse
                };
            }

            // A successful check still needs a bank name and account type. Without them the result
            // is treated as the service being down.
            if (!string.IsNullOrWhiteSpace(response.Result.BankName) && !string.IsNullOrWhiteSpace(response.Result.BankAccountType))
            {
                return response;
            }
            return new ServiceResponse<VerifyBankAccountResponse>()
            {
                ErrorMessage = "GIACT-DOWN"
            };
        }

        /// <summary>
        /// Maps hard-stop codes to user-facing messages. Several codes share one message, for
        /// example the three routing-number codes.
        /// </summary>
        private string GetBankErrorResponse(string responseCode)
        {
            string errorResponse;

            switch (responseCode)
            {
                case "GS01":
                case "ND01":
                case "GN05":
                    errorResponse = "Please enter a valid routing number.";
                    break;

                case "GS02":
                    errorResponse = "The account entered is invalid.";
                    break;

                case "RT01":
                case "RT02":
                case "GP01":
                    errorResponse = "The account entered is closed or invalid.";
                    break;

                case "CA01":
                    errorResponse = "The account holder on the bank account does not match the owner of the policy.In order to use this account we need signed authorization from the account holder";
                    break;

                case "RT04":
                    errorResponse = "This account does not appear to be a valid checking or savings account.";
                    break;

                // An unlisted hard-stop code returns a null message.
                default:
                    errorResponse = null;
                    break;
            }

            return errorResponse;
        }

        #endregion


        #region Manage User Payments and Preferences

        /// <summary>
        /// Lists one entry for every payment in every wallet, tagged with its policy number and
        /// upper-cased payment type. Payments are not filtered by type or date.
        /// </summary>
        public List<PolicyTransaction> GetPaymentsUnderProcessing(BankMaster bankMasterDetails)
        {
            try
            {
                if (!HasPayors(bankMasterDetails))
                {
                    return null;
                }

                var result = new List<PolicyTransaction>();
                foreach (var payor in bankMasterDetails.Payors)
                {
                    if (payor != null && payor.Wallets != null)
                    {
                        foreach (var wallet in payor.Wallets)
                        {
                            // This uses the dictionary overload, which leaves out policies without
                            // a valid first payment.
                            var policyPayments = GetBankMasterPayments(wallet);
                            if (policyPayments == null)
                            {
                                continue;
                            }

                            foreach (var item in policyPayments)
                            {
                                foreach (var payment in item.Value)
                                {
                                    var bankPaymentType = GetBankMasterPaymentType(payment);
                                    result.Add(new PolicyTransaction
                                    {
                                        PolicyNumber = item.Key,
                                        BankPaymentType = bankPaymentType
                                    });
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Lists only the manual-type payments for one policy, marked PENDING with their draft date
        /// and amount, across every wallet that holds the policy.
        /// </summary>
        public List<PolicyTransaction> GetPaymentsUnderProcessing(Models.Policy policy, BankMaster bankMasterDetails)
        {
            try
            {
                if (!HasPayors(bankMasterDetails))
                {
                    return null;
                }

                var result = new List<PolicyTransaction>();
                foreach (var payor in bankMasterDetails.Payors)
                {
                    if (payor != null && payor.Wallets != null)
                    {
                        foreach (var wallet in payor.Wallets)
                        {
                            var walletPayments = GetBankMasterPayments(wallet, policy.PolicyNumber, out bool isPolicyItemAvailable);
                            // The wallet is skipped only when it is null, lacks policies or lacks
                            // this policy. An empty payment list adds nothing.
                            if (walletPayments == null)
                            {
                                continue;
                            }

                            foreach (var payment in walletPayments)
                            {
                                var bankPaymentType = GetBankMasterPaymentType(payment);
                                if (Constants.BANK_MASTER_MANUAL_PAYMENT_TYPES.Contains(bankPaymentType))
                                {
                                    result.Add(new PolicyTransaction
                                    {
                                        PolicyNumber = policy.PolicyNumber,
                                        TransactionType = "Pending".ToUpper(),
                                        TransactionDate = payment.DraftDate.ToDateFormat(),
                                        TransactionAmount = payment.PaymentAmount
                                    });
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Searches the cached BankMaster and returns the first payor whose wallets contain the
        /// policy, or null.
        /// </summary>
        public Payor GetBankMasterPayorForPolicy(string policyNumber)
        {
            var bankMasterDetails = BusinessFacade.Instance.CurrentCustomer.BankMasterDetails;
            if (bankMasterDetails == null || !bankMasterDetails.Payors.HasValidItem())
            {
                return null;
            }

            foreach (var payor in bankMasterDetails.Payors)
            {
                if (payor != null && payor.Wallets != null)
                {
                    foreach (var wallet in payor.Wallets)
                    {
                        if (wallet == null || !wallet.Policies.HasValidItem())
                        {
                            continue;
                        }

                        if (wallet.Policies.Any(item => item.AdminPolicyNumber == policyNumber))
                        {
                            return payor;
                        }
                    }
                }
            }
            return null;
        }

        private Dictionary<string, List<Payment>> GetBankMasterPayments(Wallet wallet)
        {
            if (wallet == null || wallet.Policies == null)
            {
                return null;
            }

            var walletPayments = new Dictionary<string, List<Payment>>();
            foreach (var policyItem in wallet.Policies)
            {
                // A policy with no valid first payment is left out of the dictionary. A duplicate
                // policy number in one wallet throws on Add.
                if (policyItem.Payments.HasValidItem(true))
                {
                    walletPayments.Add(policyItem.AdminPolicyNumber, policyItem.Payments);
                }
            }
            return walletPayments;
        }

        /// <summary>
        /// policyAvailable distinguishes a missing policy from a found policy whose Payments list
        /// may be null or empty.
        /// </summary>
        private List<Payment> GetBankMasterPayments(Wallet wallet, string policyNumber, out bool policyAvailable)
        {
            policyAvailable = false;
            if (wallet == null || wallet.Policies == null)
            {
                return null;
            }

            var policyItem = wallet.Policies.FirstOrDefault(item => item.AdminPolicyNumber == policyNumber);
            if (policyItem == null)
            {
                return null;
            }

            policyAvailable = true;
            return policyItem.Payments;
        }

        /// <summary>
        /// Normalizes a payment type for comparison. A null payment or a null type gives null.
        /// </summary>
        private string GetBankMasterPaymentType(Payment payment)
        {
            return payment?.PaymentType?.Trim().ToUpper();
        }

        private string FormatParams(string[] paramsContent, string separator)
        {
            // The first item is emitted once. Later items equal to the first are skipped, so for
            // example ["A","B","A"] becomes "A,B". An empty array throws.
            var formattedString = paramsContent[0];
            foreach (var item in paramsContent)
            {
                if (item != paramsContent[0])
                {
                    formattedString += separator + item;
                }
            }
            return formattedString;
        }

        /// <summary>
        /// Fetches the short history for one policy filtered by type and returns its three newest
        /// entries.
        /// </summary>
        public async Task<ObservableCollection<PolicyTransaction>> GetLoanTransactionsList(string policyNumber, string[] transactionTypes)
        {
            try
            {
                // An empty type array returns null before any request is made.
                if (transactionTypes.Count() <= 0)
                {
                    return null;
                }

                var response = await GetTransactionHistory(new TransactionFilter
                {
                    PolicyNumber = policyNumber,
                    TransactionTypes = transactionTypes
                }, 0, true);

                // When GetTransactionHistory returns null after an exception, this access throws
                // and the catch below returns null.
                if (!response.IsSuccess)
                {
                    return null;
                }

                // Only the three most recent transactions are kept.
                return new ObservableCollection<PolicyTransaction>(response.Result.Take(3));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }

        public string ConvertPaymentType(string paymentType)
        {
            // A trailing "s" is trimmed, so "Premiums" and "Premium" both map to Premium Payment.
            // Any other value maps to an empty string.
            var unFormattedType = paymentType.TrimEnd("s".ToCharArray());
            return unFormattedType switch
            {
                "Premium" => "Premium Payment",
                "Loan" => "Loan Repayment",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Asks the skip-draft service whether the card's auto payment is skipped, and returns the
        /// first item's IsSkipped text.
        /// </summary>
        public async Task<ServiceResponse<string>> CheckAutoPaymentIsSkippedOnce(PaymentInfo paymentInfo)
        {
            var errorResponse = new ServiceResponse<string>()
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = ServiceType.GETSKIPPAYMENTSSTATUS,
                    RequestType = WebServiceRequestType.POST
                };
                var userName = BusinessFacade.Instance.UserName;
                var serviceUrl = $"customers/{userName}/policies/payments/skipdraftdate/v1";
                // The parsed date is used only as a check here. The request itself carries only
                // the policy, the system code and the frequency.
                var planedDraftDate = paymentInfo.DraftDay.ToDate();

                // No request is sent when the draft day cannot be parsed as a date.
                if (planedDraftDate == DateTime.MinValue) return errorResponse;

                var request = new SkippedAutoPaymentCheck()
                {
                    SkipDateResponse = new List<AutoPaymentItem>
                    {
                        new AutoPaymentItem
                        {
                            PolicyNum = paymentInfo.PolicyNumber,
                            AdminSysCd = paymentInfo.SystemCode,
                            SkipPayments = new List<SkipPaymentItem>
                            {
                                new SkipPaymentItem
                                {
                                    InputFrequency = paymentInfo.Frequency
                                }
                            }
                        }
                    }
                };

                var response = await InvokeWebService<SkippedAutoPaymentCheck>(serviceUrlInfo, serviceUrl, request);
                if (response.Result == null) return errorResponse;
                var responsePayload = response.Result.SkipDateResponse;
                if (responsePayload == null || responsePayload.Count == 0) return errorResponse;
                var paymentItems = responsePayload[0].SkipPayments;
                if (paymentItems == null || paymentItems.Count == 0) return errorResponse;

                return new ServiceResponse<string>()
                {
                    IsSuccess = true,
                    Result = paymentItems[0].IsSkipped
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return errorResponse;
        }

        /// <summary>
        /// Requests the draft date that follows the card's current one. The current date is sent as
        /// yyyyMMdd, with RGLN for loans and RGP otherwise.
        /// </summary>
        public async Task<ServiceResponse<NextDraftDateResponse>> GetNextDraftDate(PaymentInfo paymentInfo)
        {
            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.GETNEXTDRAFTDATE,
                RequestType = WebServiceRequestType.POST
            };
            var userName = BusinessFacade.Instance.UserName;
            var serviceUrl = $"customers/{userName}/policies/payments/draftdate/search/v1";

            var planedDraftDate = paymentInfo.DraftDay.ToDate();
            if (planedDraftDate == DateTime.MinValue)
            {
                return new ServiceResponse<NextDraftDateResponse>()
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }

            var request = new NextDraftDateRequest()
            {
                EftRequest = new List<DraftDateRequestItem>
                {
                    new DraftDateRequestItem
                    {
                        PolNumber = paymentInfo.PolicyNumber,
                        SysCode = paymentInfo.SystemCode,
                        CurrentDraftDate = planedDraftDate.ToDateString("yyyyMMdd"),
                        PaymentType = paymentInfo.PaymentType == "LOAN DUE" ? "RGLN" : "RGP"
                    }
                }
            };
            var response = await InvokeWebService<NextDraftDateResponse>(serviceUrlInfo, serviceUrl, request);
            return response;
        }
        #endregion


        #region Manage Payment

        /// <summary>
        /// Builds a one-time payment request from the card, optionally adds a recurring payment for
        /// the same policy, and posts both in one call.
        /// </summary>
        public async Task<ServiceResponse<BankMaster>> MakePayment(PaymentInfo paymentInfo, string paymentAmount, bool isRecurringPayment)
        {
            // The request is built from the card's BankMaster, which CreateBankMasterDetails
            // modifies in place when it has a wallet.
            var bankMasterRequest = CreateBankMasterDetails(paymentInfo.PolicyNumber, paymentAmount, paymentInfo.AccountDetails, paymentInfo.BankMasterDetails, paymentInfo.ScheduledPaymentDate);
            if (bankMasterRequest == null)
            {
                return new ServiceResponse<BankMaster>()
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }

            // Payments[0] below is the one-time payment that CreateBankMasterDetails just created.
            bankMasterRequest.Payors[0].Wallets[0].Policies[0].LineOfBusinessCode = paymentInfo.LineOfBusinessCode;
            // New bank details add type 3 and overwrite the wallet's bank fields. Otherwise, a
            // closed wallet still gets type 3 once.
            if (paymentInfo.AccountDetails.IsUpdated)
            {
                AddBankDetails(bankMasterRequest, paymentInfo.AccountDetails);
            }
            else if (bankMasterRequest.Payors[0].Wallets[0].IsClosed && !bankMasterRequest.Transactions[0].TransTypes.Contains(3))
            {
                bankMasterRequest.Transactions[0].TransTypes.Add(3);
            }
            // The tax year is sent only when it is the previous calendar year.
            if (paymentInfo.TaxYear == (DateTime.Today.Year - 1).ToString())
            {
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].TaxYear = paymentInfo.TaxYear;
            }
            if (paymentInfo.PaymentType.Equals("LOAN DUE"))
            {
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].LoanCode = paymentInfo.LoanCode;
                // An INS interest-only loan payment is sent as OTP. Every other loan payment is
                // sent as OTLN.
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].PaymentType =
                    (paymentInfo.IsInterestAmount && paymentInfo.SystemCode.ToUpper() == "INS") ?
                            "OTP" : "OTLN";
            }

            // The recurring payment starts as a clone of the one-time payment and then gets its
            // own type, frequency, amount and draft date.
            if (isRecurringPayment)
            {
                //Adding secondary payment info
                var payment = bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].Clone();
                payment.PaymentType = paymentInfo.PaymentType.Equals("LOAN DUE") ? "RGLN" : "RGP";
                // A frequency that fails to parse is sent as 0.
                int.TryParse(Helpers.GetPaymentFrequencyValue(paymentInfo.Frequency), out var paymentFrequency);
                payment.PaymentFreq = paymentFrequency;

                if (IsTradMonthlyPayment(paymentInfo.SystemCode, paymentInfo.Frequency))
                {
                    // Only INS monthly payments look up the policy here, because ComPremium
                    // decides their recurring amount.
                    var currentPolicy = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(item => item.PolicyNumber == paymentInfo.PolicyNumber);
                    decimal.TryParse(paymentAmount, NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal enteredAmount);
                    // INS monthly uses the policy's ComPremium when it is positive, otherwise the
                    // entered amount. A policy missing from the customer list throws here.
                    payment.PaymentAmount = currentPolicy.PolicyDetails.ComPremium > 0 ? currentPolicy.PolicyDetails.ComPremium : enteredAmount;
                }

                // Recurring drafts use the card's DraftDate, not the date used for the one-time
                // payment.
                var draftDate = paymentInfo.DraftDate.ToDate();
                payment.DraftDate = draftDate.ToDateString("yyyyMMdd");
                payment.DraftDay = draftDate.Day.ToString();
                payment.PaymentMonth = draftDate.Month;
                // The payment year is the two-digit year, for example 2025 gives 25.
                payment.PaymentYear = int.Parse(draftDate.ToString("yy"));
                // Both payments travel in one request, and type 2 marks the recurring part.
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments.Add(payment);

                //Updating transactions type
                bankMasterRequest.Transactions[0].TransTypes.Add(2);
            }

            var response = await ManagePayment(bankMasterRequest, ServiceType.SAVE_PAYMENT, WebServiceRequestType.POST);
            return response;
        }

        /// <summary>
        /// Checks for INS and the MONTHLY frequency, ignoring case in both.
        /// </summary>
        private bool IsTradMonthlyPayment(string systemCode, string frequency)
        {
            return systemCode.ToUpper() == "INS" && !string.IsNullOrWhiteSpace(frequency) && frequency.ToUpper().Equals("MONTHLY");
        }

        /// <summary>
        /// Sends the card's own BankMaster copy, with new transaction data, to the delete endpoint
        /// as a PUT.
        /// </summary>
        public async Task<ServiceResponse<BankMaster>> DeleteScheduledPayment(PaymentInfo paymentInfo)
        {
            if (paymentInfo == null || paymentInfo.BankMasterDetails == null)
            {
                return new ServiceResponse<BankMaster>()
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }

            var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList
                                                .FirstOrDefault(item => item.PolicyNumber == paymentInfo.PolicyNumber);
            // This object is changed in place, so afterwards the card's BankMasterDetails also
            // carries the new user, source and transaction.
            var bankMasterRequest = paymentInfo.BankMasterDetails;
            bankMasterRequest.UserID = "hbcusp";
            bankMasterRequest.DataSrc = "CUSTPORT";
            bankMasterRequest.Transactions = new List<Transaction>() { new Transaction() };
            // The delete request reuses the card's BankMaster object and replaces its transactions
            // with an empty type list.
            bankMasterRequest.Transactions[0].AdminPolicyNumber = paymentInfo.PolicyNumber;
            bankMasterRequest.Transactions[0].AdminSysCd = policy.SystemCode;
            bankMasterRequest.Transactions[0].TransTypes = new List<int>();
            var response = await ManagePayment(bankMasterRequest, ServiceType.DELETE_PAYMENTS, WebServiceRequestType.PUT);
            return response;
        }
        #endregion


        #region Manage Auto Payment

        /// <summary>
        /// Method to save auto-payment details after setup or update
        /// </summary>
        /// <param name="autoPaymentInfo">Auto-payment payment details</param>
        /// <param name="transactionTypes">Payment Transaction types</param>
        /// <param name="isNewAutoPayment">Determines whether planned premium or scheduled</param>
        /// <returns>Updated payment details</returns>
        public async Task<ServiceResponse<BankMaster>> UpdateAutoPayment(PaymentInfo autoPaymentInfo, List<int> transactionTypes, bool isNewAutoPayment, bool isSkipPayment = false)
        {
            // This is returned only when an exception is caught. Service failures come back from
            // ManagePayment unchanged.
            var errorResponse = new ServiceResponse<BankMaster>()
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time.",
                IsSuccess = false,
                Result = null
            };

            try
            {
                // A new auto payment is created with POST, and an update to an existing one uses
                // PUT.
                var webRequestType = isNewAutoPayment ? WebServiceRequestType.POST : WebServiceRequestType.PUT;
                var paymentType = autoPaymentInfo.PaymentType == "LOAN DUE" ?
                                    "RGLN" : "RGP";
                var currentPolicy = BusinessFacade.Instance.CurrentCustomer.PolicyList
                                                  .FirstOrDefault(item => item.PolicyNumber == autoPaymentInfo.PolicyNumber);
                // Only "V" is relabeled as Variable. Other values are sent trimmed, and a null
                // interest type throws here.
                var variableProduct = (currentPolicy.InterestType?.Trim() == "V") ? "Variable" : currentPolicy.InterestType.Trim();

                // The card's BankMaster is edited in place, and a payor, wallet, policy and
                // payment at index zero are expected at every level.
                var bankMasterRequest = autoPaymentInfo.BankMasterDetails;
                bankMasterRequest.UserID = "hbcusp";
                bankMasterRequest.DataSrc = "CUSTPORT";
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].RecUpdatedBy = "hbcusp";
                bankMasterRequest.Payors[0].Wallets[0].RecUpdatedBy = "hbcusp";
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].AdminSysCd = currentPolicy.SystemCode;
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].BillMethod = Helpers.GetBillMethodForEFTPolicy(currentPolicy);
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].VarProdFl = variableProduct;
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].PaymentType = paymentType;
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].RecUpdatedBy = "hbcusp";
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].IsSkipPayment = isSkipPayment;
                bankMasterRequest.Transactions = new List<Transaction>() { new Transaction() };
                // The caller's list is used directly, so a type 3 added below for bank changes, or
                // a 7 from ManagePayment, also appears in that list.
                bankMasterRequest.Transactions[0].TransTypes = transactionTypes;
                bankMasterRequest.Transactions[0].AdminPolicyNumber = autoPaymentInfo.PolicyNumber;
                bankMasterRequest.Transactions[0].AdminSysCd = currentPolicy.SystemCode;
                // The loan code is sent only for LSWVTG loans, which are tracked per loan.
                if (autoPaymentInfo.PaymentType == "LOAN DUE" && currentPolicy.SystemCode.Equals("LSWVTG"))
                {
                    bankMasterRequest.Payors[0].Wallets[0].Policies[0].Payments[0].LoanCode = autoPaymentInfo.LoanCode;
                }

                if (autoPaymentInfo.AccountDetails.IsUpdated)
                {
                    AddBankDetails(bankMasterRequest, autoPaymentInfo.AccountDetails);
                }
                else if (bankMasterRequest.Payors[0].Wallets[0].IsClosed && !bankMasterRequest.Transactions[0].TransTypes.Contains(3))
                {
                    bankMasterRequest.Transactions[0].TransTypes.Add(3);
                }

                var response = await ManagePayment(bankMasterRequest, ServiceType.SAVE_AUTO_PAYMENTS, webRequestType);
                return response;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return errorResponse;
        }

        /// <summary>
        /// Shared sender for save, auto-payment and delete requests. It picks the endpoint, fills
        /// payor name and email from the customer when they are blank, sets the insured last name
        /// metadata, and posts.
        /// </summary>
        private async Task<ServiceResponse<BankMaster>> ManagePayment(BankMaster bankMasterRequest, ServiceType operation, WebServiceRequestType requestType)
        {
            var errorResponse = new ServiceResponse<BankMaster>()
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };
            try
            {
                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = operation,
                    RequestType = requestType
                };
                // Only delete uses a different path. Save and auto-payment requests share the same
                // path.
                var serviceUrl = operation != ServiceType.DELETE_PAYMENTS
                                ? $"customers/{BusinessFacade.Instance.UserName}/policies/payments/v1"
                                : $"customers/{BusinessFacade.Instance.UserName}/policies/payments/deletepayments/v1";
                var policyNumber = bankMasterRequest.Payors[0].Wallets[0].Policies[0].AdminPolicyNumber;
                var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList
                                           .FirstOrDefault(item => item.PolicyNumber == policyNumber);
                var customer = new Party(BusinessFacade.Instance.CurrentCustomer);
                // Missing profile name or email is filled from the customer. Type 7 is then added
                // unless type 3, 7, 8 or 9 is already present.
                if (string.IsNullOrWhiteSpace(bankMasterRequest.Payors[0].ProfileName))
                {
                    bankMasterRequest.Payors[0].ProfileName = customer.FullName;
                    bankMasterRequest.Payors[0].FirstName = customer.FirstName;
                    bankMasterRequest.Payors[0].MiddleName = customer.MiddleName;
                    bankMasterRequest.Payors[0].LastName = customer.LastName;
                    AddModifyBankTransType(bankMasterRequest);
                }
                if (string.IsNullOrWhiteSpace(bankMasterRequest.Payors[0].ProfileEmail))
                {
                    // GetProfileEmail takes the EM contact first and falls back to HE.
                    var customerEmail = GetProfileEmail(customer);
                    bankMasterRequest.Payors[0].ProfileEmail = customerEmail;
                    AddModifyBankTransType(bankMasterRequest);
                }
                // Every request carries the insured's last name, overwriting any existing policy
                // metadata. A policy missing from the customer list throws here.
                var insuredLastName = (policy.Insured != null && policy.Insured.Count > 0) ? policy.Insured[0]?.LastName : string.Empty;
                bankMasterRequest.Payors[0].Wallets[0].Policies[0].MetaData = new List<MetaData>(1)
                {
                    new MetaData()
                    {
                        Key = "InsuredLastName",
                        Value = insuredLastName
                    }
                };
                var response = await InvokeWebService<BankMaster>(serviceUrlInfo, serviceUrl, bankMasterRequest);
                return response;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return errorResponse;
        }

        /// <summary>
        /// Adds type 7 at most once per request. Filling both name and email still adds a single 7,
        /// because the second call finds it already present.
        /// </summary>
        private void AddModifyBankTransType(BankMaster bankMasterRequest)
        {
            if (!bankMasterRequest.Transactions[0].TransTypes.Contains(3)
                && !bankMasterRequest.Transactions[0].TransTypes.Contains(7)
                && !bankMasterRequest.Transactions[0].TransTypes.Contains(8)
                && !bankMasterRequest.Transactions[0].TransTypes.Contains(9))
            {
                bankMasterRequest.Transactions[0].TransTypes.Add(7);
            }
        }

        /// <summary>
        /// Builds the one-time payment request: one OTP payment for the policy, placed into the
        /// card's existing first wallet or into a new wallet built from the entered account.
        /// </summary>
        public BankMaster CreateBankMasterDetails(string policyNumber, string paymentAmount, BankAccountDetails bankAccountDetails, BankMaster currentbankMasterDetails, string scheduledPaymentDate = null)
        {
            var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(item => item.PolicyNumber == policyNumber);
            // The amount is parsed after trimming "$". An unparsable amount becomes 0 and is still
            // sent.
            decimal.TryParse(paymentAmount.Trim('$'), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal newPaymentAmount);
            // The company code decides the payee name, and coCd is sent on the policy entry.
            var companyCode = GetCompanyCode(policy, out string coCd);
            var paymentDate = GetPaymentDate(scheduledPaymentDate);
            var draftDate = paymentDate.ToDateString("yyyyMMdd");

            // The year is stored as two digits, the same form MakePayment uses for the recurring
            // payment.
            var paymentDetails = new Payment
            {
                AchProviderId = "CT",
                MelleliaId = string.Empty,
                PaymentAmount = newPaymentAmount,
                PayToName = companyCode,
                PaymentType = "OTP",
                RecUpdatedBy = "hbcusp",
                DataSrc = "CUSTPORT",
                DraftDate = draftDate,
                DraftDay = paymentDate.Day.ToString(),
                PaymentMonth = paymentDate.Month,
                PaymentYear = int.Parse(paymentDate.ToString("yy"))
            };
            var metaData = new MetaData
            {
                Key = "InsuredLastName",
                Value = GetInsuredLastname(policy),
            };
            var policyDetails = new BankMasterPolicy()
            {
                AdminPolicyNumber = policyNumber,
                AdminSysCd = policy.SystemCode.Trim(),
                AdminSysCdLEG = policy.ProductCode.Trim(),
                VarProdFl = (policy.InterestType.Trim().Equals("V")) ? "Variable" : policy.InterestType.Trim(),
                CoCd = coCd,
                PolStatus = policy.PolicyStatusCode.Trim(),
                RecUpdatedBy = "hbcusp",
                BillMethod = Helpers.GetBillMethodForDBPolicy(policy),
                MetaData = new List<MetaData>() { metaData },
                Payments = new List<Payment>() { paymentDetails }
            };

            var ownerParty = new Party(BusinessFacade.Instance.CurrentCustomer);
            // When a wallet exists, its first wallet is reused for this payment with transaction
            // type 1 only. Otherwise a new wallet is built and both 1 and 3 are sent.
            if (HasWallet(currentbankMasterDetails))
            {
                // An existing payor with a blank profile name is named after the current customer
                // before the request is built.
                if (string.IsNullOrEmpty(currentbankMasterDetails.Payors[0].ProfileName))
                {
                    currentbankMasterDetails.Payors[0].ProfileName = ownerParty.FullName;
                    currentbankMasterDetails.Payors[0].FirstName = ownerParty.FirstName;
                    currentbankMasterDetails.Payors[0].MiddleName = ownerParty.MiddleName;
                    currentbankMasterDetails.Payors[0].LastName = ownerParty.LastName;
                }

                // Replacing Policies modifies the BankMaster passed in, which is usually the
                // card's own copy.
                currentbankMasterDetails.Payors[0].Wallets[0].Policies = new List<BankMasterPolicy>() { policyDetails };
                currentbankMasterDetails.Payors[0].Wallets[0].RecUpdatedBy = "hbcusp";
                var transaction = new Transaction()
                {
                    AdminPolicyNumber = policyNumber,
                    AdminSysCd = policy.SystemCode,
                    TransTypes = new List<int> { 1 }
                };

                currentbankMasterDetails.UserID = "hbcusp";
                currentbankMasterDetails.DataSrc = "CUSTPORT";
                currentbankMasterDetails.Transactions = new List<Transaction>() { transaction };
                return currentbankMasterDetails;
            }

            // A new wallet gets bank id 0 and the entered account, and its account type is sent as
            // the C or S code.
            var wallet = new Wallet
            {
                BankId = 0,
                BankName = bankAccountDetails.EditBankName,
                BankTrnRtngNbr = bankAccountDetails.BankRoutingNumber,
                BankAcctOrCrdNumber = bankAccountDetails.BankAccountNumber,
                AccountType = GetBankAccountTypeCode(bankAccountDetails.AccountType),
                BankAcctOrCrdIndc = "A",
                RecUpdatedBy = "hbcusp",
                Policies = new List<BankMasterPolicy>() { policyDetails }
            };

            var payor = GetPayor(policy, ownerParty);
            payor.Wallets = new List<Wallet>() { wallet };

            var transactions = new Transaction()
            {
                AdminPolicyNumber = policyNumber,
                AdminSysCd = policy.SystemCode,
                TransTypes = new List<int> { 1, 3 }
            };

            return new BankMaster
            {
                UserID = "hbcusp",
                DataSrc = "CUSTPORT",
                Transactions = new List<Transaction>() { transactions },
                Payors = new List<Payor>() { payor }
            };
        }

        /// <summary>
        /// The statutory code LS is used only for VTG U1 policies whose statutory code is LS. Every
        /// other policy uses its company code.
        /// </summary>
        private string GetCompanyCode(Models.Policy policy, out string coCd)
        {
            coCd = (policy.SystemCode == "VTG" && policy.ProductCode == "U1"
                        && policy.StatutoryCompanyCode.Trim() == "LS")
                    ? policy.StatutoryCompanyCode.Trim() : policy.CompanyCode.Trim();
            // Only the LS company code maps to a different payee name.
            return (coCd == "LS") ? "LSW-EFT" : "WelroTia";
        }

        /// <summary>
        /// For example, an empty date at 19:30 gives tomorrow at the current time, while at 10:00
        /// it gives now.
        /// </summary>
        private DateTime GetPaymentDate(string scheduledPaymentDate)
        {
            var scheduledDate = scheduledPaymentDate.ToDate();
            var paymentDate = (scheduledDate != DateTime.MinValue) ? scheduledDate : DateTime.Now;
            // After 18:59, the date becomes tomorrow, even when a future scheduled date was given.
            return paymentDate.Hour > 18 ?
                        DateTime.Now.AddDays(1) : paymentDate;
        }

        private string GetInsuredLastname(Models.Policy policy)
        {
            return (policy.Insured == null || policy.Insured.Count <= 0 || policy.Insured[0] == null) ? string.Empty : policy.Insured[0].LastName;
        }

        /// <summary>
        /// Builds a new payor named after the owner. The address comes from the role party, and the
        /// phone and email come from the owner's contacts.
        /// </summary>
        private Payor GetPayor(Models.Policy policy, Party owner)
        {
            Payor payor = new Payor()
            {
                FirstName = owner.FirstName,
                MiddleName = owner.MiddleName,
                LastName = owner.LastName,
                ProfileName = owner.FullName,
            };

            var roleParty = GetPayorRole(policy);
            if (roleParty.Addresses != null && roleParty.Addresses.Count > 0)
            {
                payor.ProfileAddrLine1 = roleParty.Addresses[0].AddressLine1;
                payor.ProfileAddrLine2 = roleParty.Addresses[0].AddressLine2;
                payor.ProfileAddrLine3 = roleParty.Addresses[0].AddressLine3;
                payor.ProfileAddrCity = roleParty.Addresses[0].City;
                payor.ProfileAddrState = roleParty.Addresses[0].State;
                payor.ProfileAddrZip = roleParty.Addresses[0].ZipCode;
            }

            if (owner.Contacts != null && owner.Contacts.Count > 0)
            {
                var homeContact = owner.Contacts.FirstOrDefault(item => item.ContactType == "HP");
                if (homeContact != null)
                {
                    payor.ProfileHomePhn = homeContact.ContactInfo;
                }

                var workContact = owner.Contacts.FirstOrDefault(item => item.ContactType == "WP");
                if (workContact != null)
                {
                    // Work, and then mobile, overwrite the home phone. The last match among the
                    // three wins.
                    payor.ProfileHomePhn = workContact.ContactInfo;
                }

                var mobileContact = owner.Contacts.FirstOrDefault(item => Constants.ContactType.MOBILE_CONTACT_TYPES.Contains(item.ContactType));
                if (mobileContact != null)
                {
                    payor.ProfileHomePhn = mobileContact.ContactInfo;
                }

                // The email is set only when the owner has contacts. ManagePayment fills it later
                // if it is still blank.
                payor.ProfileEmail = GetProfileEmail(owner);
            }
            return payor;
        }

        private string GetProfileEmail(Party owner)
        {
            var emailContact = owner.Contacts.FirstOrDefault(item => item.ContactType == "EM");
            if (emailContact == null)
            {
                emailContact = owner.Contacts.FirstOrDefault(item => item.ContactType == "HE");
            }
            // If neither email type exists, emailContact is null and this line throws.
            return emailContact.ContactInfo;
        }

        private Party GetPayorRole(Models.Policy policy)
        {
            // LSWVTG takes the payor address from the insured, and other systems from the owner.
            // The fallback is the current customer.
            var roleParties = policy.SystemCode == "LSWVTG" ? policy.Insured : policy.Owners;
            return (roleParties != null && roleParties.Count > 0) ? roleParties[0] : new Party(BusinessFacade.Instance.CurrentCustomer);
        }

        private void AddBankDetails(BankMaster bankMasterDetails, BankAccountDetails bankAccountDetails)
        {
            // Changing the bank always adds type 3. The previous bank values are kept in metadata
            // before they are overwritten.
            bankMasterDetails.Transactions[0].TransTypes.Add(3);
            // Only the first wallet is changed, which matches the single-wallet shape of every
            // request built in this class.
            var wallet = bankMasterDetails.Payors[0].Wallets[0];
            wallet.MetaData = new List<MetaData>()
            {
                new MetaData() { Key = "PreviousBankRoutingNumber", Value = wallet.BankTrnRtngNbr },
                new MetaData() { Key = "PreviousBankName", Value = wallet.BankName },
                new MetaData() { Key = "PreviousAccountnumber", Value = wallet.BankAcctOrCrdNumber},
                new MetaData() { Key = "PreviousAccountType", Value = wallet.AccountType },
            };
            wallet.BankName = bankAccountDetails.EditBankName;
            wallet.BankTrnRtngNbr = bankAccountDetails.BankRoutingNumber;
            wallet.BankAcctOrCrdNumber = bankAccountDetails.BankAccountNumber;
            wallet.AccountType = GetBankAccountTypeCode(bankAccountDetails.AccountType);
        }

        /// <summary>
        /// After a payment call, updates the matching card and then merges the response's first
        /// payor into the cached BankMaster. Later card builds then see the change without a fresh
        /// fetch.
        /// </summary>
        public void UpdateProcessedPayment(PaymentInfo paymentInfo, ServiceType serviceType, ServiceResponse<BankMaster> serviceResult, BankAccountDetails bankAccountDetails)
        {
            try
            {
                // The card list is updated first and returns early independently of the cache
                // merge below.
                UpdateProcessedPaymentInfo(paymentInfo, serviceResult.Result, bankAccountDetails, serviceType);
                if (!HasPayors(BusinessFacade.Instance.CurrentCustomer.BankMasterDetails, checkFirstItem: true))
                {
                    return;
                }

                if (!HasPayors(serviceResult.Result, checkFirstItem: true))
                {
                    return;
                }

                var responsePayor = serviceResult.Result.Payors[0];
                if (responsePayor == null)
                {
                    return;
                }

                // Payors are matched by profile name, and a name not already present is appended
                // as a new payor.
                var payor = BusinessFacade.Instance.CurrentCustomer.BankMasterDetails.Payors
                                          .FirstOrDefault(payor => payor.ProfileName == responsePayor.ProfileName);
                if (payor == null)
                {
                    BusinessFacade.Instance.CurrentCustomer.BankMasterDetails.Payors.Add(responsePayor);
                    return;
                }

                // The matched payor is removed and then added again at the end, so the payor order
                // changes after each merge.
                BusinessFacade.Instance.CurrentCustomer.BankMasterDetails.Payors.Remove(payor);
                var updatedPayor = GetUpdatedPayor(payor, responsePayor);
                if (updatedPayor != null)
                {
                    BusinessFacade.Instance.CurrentCustomer.BankMasterDetails.Payors.Add(updatedPayor);
                }
                else
                {
                    BusinessFacade.Instance.CurrentCustomer.BankMasterDetails.Payors.Add(responsePayor);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Updates the first cached card that has the same policy, type and auto-payment flag as
        /// the card acted on. If none matches, nothing changes.
        /// </summary>
        private void UpdateProcessedPaymentInfo(PaymentInfo paymentInfo, BankMaster bankMasterDetails, BankAccountDetails bankAccountDetails, ServiceType serviceType)
        {
            if (BusinessFacade.Instance.PaymentInfoList == null)
            {
                return;
            }

            var matchPaymentInfo = BusinessFacade.Instance.PaymentInfoList
                                                          .FirstOrDefault(item => item.PolicyNumber == paymentInfo.PolicyNumber
                                                                        && item.PaymentType == paymentInfo.PaymentType && item.IsAutoPayment == paymentInfo.IsAutoPayment);
            if (matchPaymentInfo == null)
            {
                return;
            }

            // The card now holds the service response object itself, not a copy of it.
            matchPaymentInfo.BankMasterDetails = bankMasterDetails;
            matchPaymentInfo.AccountDetails = bankAccountDetails;
            // Unlike GetBankAccountName, this label has no account-type suffix.
            matchPaymentInfo.BankAccount = bankAccountDetails.EditBankName + " "
                                           + Helpers.MaskAccountNumber(bankAccountDetails.BankAccountNumber);
            matchPaymentInfo.DraftDay = paymentInfo.DraftDay.ToDateFormat();
            matchPaymentInfo.PaymentDueAmount = GetProcessedPaymentAmount(matchPaymentInfo);
            // A delete turns autopay off. A one-time payment marks the card as processing and
            // blocks setup. Any other service marks autopay as on and existing.
            switch (serviceType)
            {
                case ServiceType.DELETE_PAYMENTS:
                    matchPaymentInfo.IsAutoPayment = false;
                    break;

                case ServiceType.SAVE_PAYMENT:
                    matchPaymentInfo.IsProcessing = true;
                    matchPaymentInfo.SetupAutoPaymentAllowed = false;
                    break;
                default:
                    matchPaymentInfo.IsAutoPayment = true;
                    matchPaymentInfo.IsNewAutoPayment = false;
                    break;
            }

            UpdateOtherPaymentInfo(matchPaymentInfo, paymentInfo);
        }

        /// <summary>
        /// Copies the new account onto the first other card of the same policy that has a different
        /// type, for example the loan card after a premium payment.
        /// </summary>
        private void UpdateOtherPaymentInfo(PaymentInfo processedPayment, PaymentInfo paymentInfo)
        {
            var otherPaymenInfo = BusinessFacade.Instance.PaymentInfoList
                                                 .FirstOrDefault(item => item.PolicyNumber == paymentInfo.PolicyNumber && item.PaymentType != paymentInfo.PaymentType);
            if (otherPaymenInfo != null)
            {
                var bankMasterDetails = processedPayment.BankMasterDetails.Clone();
                // Every call removes the first payment from a cloned copy, so the shared processed
                // entry keeps its own payment list. If another entry already holds a payment, that
                // payment replaces the removed one in the copy.
                bankMasterDetails.Payors?[0].Wallets[0].Policies[0].Payments.RemoveAt(0);
                var hasExistingPayment = (otherPaymenInfo.BankMasterDetails?.Payors?[0].Wallets[0].Policies[0].Payments?.FirstOrDefault() != null);
                if (hasExistingPayment)
                {
                    var currentPayment = otherPaymenInfo.BankMasterDetails?.Payors?[0].Wallets[0].Policies[0].Payments?.FirstOrDefault();
                    bankMasterDetails.Payors?[0].Wallets[0].Policies[0].Payments.Add(currentPayment);
                }
                otherPaymenInfo.BankMasterDetails = bankMasterDetails;
                otherPaymenInfo.AccountDetails = processedPayment.AccountDetails;
                // This assignment replaces the clone built above. After it, both entries refer to
                // the same BankMaster object as the processed payment.
                otherPaymenInfo.BankMasterDetails = processedPayment.BankMasterDetails;
                otherPaymenInfo.BankAccount = processedPayment.BankAccount;
            }
        }

        /// <summary>
        /// For example, a positive parsed NewPaymentAmount of 50 gives 50 in amount format. A zero,
        /// blank or unparsable value falls back to the card's due amount.
        /// </summary>
        private string GetProcessedPaymentAmount(PaymentInfo paymentInfo)
        {
            // A positive new amount wins. Otherwise the current due amount is re-parsed, and 0 is
            // used when it cannot be parsed.
            return ((!string.IsNullOrWhiteSpace(paymentInfo.NewPaymentAmount) && decimal.TryParse(paymentInfo.NewPaymentAmount.TrimSpecialCharacters(false, true), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal newPaymentAmount)) 
                && newPaymentAmount > decimal.Zero) ? newPaymentAmount.ToAmountFormat() : (decimal.TryParse(paymentInfo.PaymentDueAmount.TrimSpecialCharacters(false, true), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal amount) ? amount.ToAmountFormat() : decimal.Zero.ToAmountFormat());
        }

        /// <summary>
        /// Merges the response's first wallet into the existing payor. It returns null when the
        /// response has no valid wallet, and the caller then adds the response payor instead.
        /// </summary>
        private Payor GetUpdatedPayor(Payor existingPayor, Payor responsePayor)
        {
            if (!responsePayor.Wallets.HasValidItem(true))
            {
                return null;
            }

            var responseWallet = responsePayor.Wallets[0];
            // Wallets are matched by BankId. A wallet that has changed is removed and re-added at
            // the end.
            var wallet = existingPayor.Wallets.FirstOrDefault(wallet => wallet.BankId == responseWallet.BankId);
            if (wallet == null)
            {
                existingPayor.Wallets.Add(responseWallet);
                return existingPayor;
            }

            //adding wallet changes
            existingPayor.Wallets.Remove(wallet);
            var modifiedWallet = GetUpdatedWallet(wallet, responseWallet);
            if (modifiedWallet != null)
            {
                existingPayor.Wallets.Add(modifiedWallet);
            }
            else
            {
                existingPayor.Wallets.Add(responseWallet);
            }
            return existingPayor;
        }

        /// <summary>
        /// Merges the response's first policy into the existing wallet. It returns null when the
        /// response has no valid policy, and the caller then adds the response wallet in place of
        /// the existing one.
        /// </summary>
        private Wallet GetUpdatedWallet(Wallet existingWallet, Wallet responseWallet)
        {
            if (!responseWallet.Policies.HasValidItem(true))
            {
                return null;
            }

            var responsePolicy = responseWallet.Policies[0];
            // Only the first policy in the response is merged. Policies are matched by admin
            // policy number.
            var policy = existingWallet.Policies.FirstOrDefault(policy => policy.AdminPolicyNumber == responsePolicy.AdminPolicyNumber);
            if (policy == null)
            {
                existingWallet.Policies.Add(responsePolicy);
                return existingWallet;
            }

            //adding policy changes
            existingWallet.Policies.Remove(policy);
            var modifiedPolicy = GetUpdatedPolicy(policy, responsePolicy);
            if (modifiedPolicy != null)
            {
                existingWallet.Policies.Add(modifiedPolicy);
            }
            else
            {
                existingWallet.Policies.Add(policy);
            }
            return existingWallet;
        }

        /// <summary>
        /// Replaces one payment by id or appends it. It returns null when the response has no valid
        /// payment, and the caller then adds the existing policy back unchanged.
        /// </summary>
        private BankMasterPolicy GetUpdatedPolicy(BankMasterPolicy existingPolicy, BankMasterPolicy responsePolicy)
        {
            if (!responsePolicy.Payments.HasValidItem(true))
            {
                return null;
            }

            var responsePayment = responsePolicy.Payments[0];
            // Payments are matched by MelleliaId. One-time requests send an empty id, so all such
            // payments match each other and replace one another.
            var payment = existingPolicy.Payments.FirstOrDefault(payment => payment.MelleliaId == responsePayment.MelleliaId);
            if (payment != null)
            {
                existingPolicy.Payments.Remove(payment);
            }
            existingPolicy.Payments.Add(responsePayment);
            return existingPolicy;
        }

        /// <summary>
        /// Requires a valid first policy in the first wallet of the first payor, which is the shape
        /// that IsSuspendedPolicy indexes.
        /// </summary>
        private bool HasBankPolicy(BankMaster bankMasterDetails)
        {
            return (HasWallet(bankMasterDetails) && bankMasterDetails.Payors[0].Wallets[0].Policies.HasValidItem(true));
        }

        private bool HasWallet(BankMaster bankMasterDetails)
        {
            // checkFirstItem makes these helpers require a valid first element, because callers
            // index [0] at each level.
            return (HasPayors(bankMasterDetails, true) && bankMasterDetails.Payors[0].Wallets.HasValidItem(true));
        }

        private bool HasPayors(BankMaster bankMasterDetails, bool checkFirstItem = false)
        {
            return (bankMasterDetails != null && bankMasterDetails.Payors.HasValidItem(checkFirstItem));
        }
        #endregion
    }
}
