/*
 * Drives the home screen after login. Init first makes sure the current customer is loaded,
 * sharing one in-flight load through BusinessFacade.Instance.CustomerTask. It then fills the
 * returned-payment alerts, the auto-payment promotion, the feedback card, and the new-business and
 * policy cards with their documents, answers any pending deep link, and loads the RSS feed and TPA
 * agent cards last. The returned-payment and auto-payment work runs on background tasks, and the
 * returned-payment task is registered in BusinessFacade.Instance.PolicyTasks. Whichever of that
 * task and FillPolicyCardList finishes second puts the returned-payment banners on the active
 * policy cards. Commands skip their work while the shared Navigator.IsBusy flag is set. Dismissing
 * the auto-payment card or a returned-payment alert is saved through ConfigurationHandler, and the
 * setup methods read those records on later loads.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
// Constants.Color (imported by the using static below) would make Color ambiguous.
using Color = Microsoft.Maui.Graphics.Color;
using Microsoft.Maui.Controls;

using static PelveTra.Utilities.AnalyticsService;
using static PelveTra.Utilities.Constants;

namespace PelveTra.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        #region Private Members
        /// <summary>
        /// A rating of 4 or 5 on the 1–5 scale built in SetupFeedbackCard turns the selected
        /// circles green and offers a store review. A rating of 1–3 turns them orange and leads to
        /// the in-app feedback page.
        /// </summary>
        private const int GOOD_RATING = 4;
        /// <summary>
        /// Transaction types requested from the history service. Only "Returned Payment" entries
        /// become alerts. The premium and loan repayment entries let FillReturnedPaymentReason tell
        /// whether a later payment of the same kind has already followed a return.
        /// </summary>
        private static readonly string[] paymentTypes = { "Premium Payment", "Loan Repayment", "Returned Payment" };
        /// <summary>
        /// Holds the last rating chosen in OnFeedbackRatingSelected.
        /// ExecuteCloseFeedbackPopupCommand reads it to choose between the store review and the
        /// feedback page.
        /// </summary>
        private int feedbackRating;
        /// <summary>
        /// The RSS and TPA loaders each set their own flag when they finish and set Animate from
        /// the other's flag. The skeleton animation therefore turns off only once the second of the
        /// two has finished. The RSS loader sets its flag only on success.
        /// </summary>
        private bool isRSSFeedLoadingCompleted;
        private bool isTPACardLoadingCompleted;
        /// <summary>
        /// Holds the one payment record when the payment-info list has exactly one entry, and is
        /// null otherwise. With a record present, SetupAutoPaymentCommand opens the payment page
        /// for it directly instead of the selection page. Init resets it on every run.
        /// </summary>
        private PaymentInfo autoPaymentEligibleItem;
        private bool isPolicyCardsLoading;
        private bool isInactivePolicyCardsLoading;
        private ObservableCollection<PolicyCard> reinstatementPolicyCardList;
        private bool hasReinstatementPolicies;
        private ObservableCollection<PolicyActivationCard> policyActivationCardList;
        private bool hasActivationPendingPolicies;
        private ObservableCollection<PolicyCard> activePolicyCardList;
        private bool hasActivePolicies;
        private ObservableCollection<PolicyCard> inactivePolicyCardList;
        private bool hasInactivePolicies;
        private bool isAutoPaymentFeatureCardVisible;
        private ObservableCollection<ReturnedPaymentInfo> returnedPaymentInfoList;
        private bool hasReturnedPayments;
        private FeedItem rssFeed;
        private bool isRSSFeedCardVisible;
        private bool isTPAAgentInfoSkeletonVisible;
        private ObservableCollection<FeedbackRating> feedbackRatingList;
        private bool isFeedbackCardVisible;
        private bool isShowFeedbackPopup;
        private string feedbackPopupMessage;
        private string feedbackPopupButtonText;
        private bool isStarImageVisible;
        private bool hasProductContent;
        #endregion Private Members

        #region Properties

        #region PolicyCard
        /// <summary>
        /// Init raises both loading flags before any data is fetched. It clears them after the
        /// policy cards and documents load, and again in its finally block.
        /// </summary>
        public bool IsPolicyCardsLoading { get => isPolicyCardsLoading; set { isPolicyCardsLoading = value; OnPropertyChanged(nameof(IsPolicyCardsLoading)); } }
        public bool IsInactivePolicyCardsLoading { get => isInactivePolicyCardsLoading; set { isInactivePolicyCardsLoading = value; OnPropertyChanged(nameof(IsInactivePolicyCardsLoading)); } }
        public ObservableCollection<PolicyCard> ReinstatementPolicyCardList { get => reinstatementPolicyCardList; set { reinstatementPolicyCardList = value; OnPropertyChanged(nameof(ReinstatementPolicyCardList)); } }
        public bool HasReinstatementPolicies { get => hasReinstatementPolicies; set { hasReinstatementPolicies = value; OnPropertyChanged(nameof(HasReinstatementPolicies)); } }
        public ObservableCollection<PolicyActivationCard> PolicyActivationCardList { get => policyActivationCardList; set { policyActivationCardList = value; OnPropertyChanged(nameof(PolicyActivationCardList)); } }
        public bool HasActivationPendingPolicies { get => hasActivationPendingPolicies; set { hasActivationPendingPolicies = value; OnPropertyChanged(nameof(HasActivationPendingPolicies)); } }
        /// <summary>
        /// FillPolicyCardList replaces this whole collection. The returned-payment banner update
        /// and the document update then change the cards inside it in place.
        /// </summary>
        public ObservableCollection<PolicyCard> ActivePolicyCardList { get => activePolicyCardList; set { activePolicyCardList = value; OnPropertyChanged(nameof(ActivePolicyCardList)); } }
        public bool HasActivePolicies { get => hasActivePolicies; set { hasActivePolicies = value; OnPropertyChanged(nameof(HasActivePolicies)); } }
        public ObservableCollection<PolicyCard> InactivePolicyCardList { get => inactivePolicyCardList; set { inactivePolicyCardList = value; OnPropertyChanged(nameof(InactivePolicyCardList)); } }
        public bool HasInactivePolicies { get => hasInactivePolicies; set { hasInactivePolicies = value; OnPropertyChanged(nameof(HasInactivePolicies)); } }
        #endregion PolicyCard

        #region ReturnedPayment
        public bool IsAutoPaymentFeatureCardVisible { get => isAutoPaymentFeatureCardVisible; set { isAutoPaymentFeatureCardVisible = value; OnPropertyChanged(nameof(IsAutoPaymentFeatureCardVisible)); } }
        /// <summary>
        /// The setter also recomputes HasReturnedPayments, so the alert section's visibility
        /// follows the list. Assigning null hides the section.
        /// </summary>
        public ObservableCollection<ReturnedPaymentInfo> ReturnedPaymentInfoList { get => returnedPaymentInfoList; set { returnedPaymentInfoList = value; OnPropertyChanged(nameof(ReturnedPaymentInfoList)); HasReturnedPayments = value != null && ReturnedPaymentInfoList.HasValidItem(); } }
        public bool HasReturnedPayments { get => hasReturnedPayments; set { hasReturnedPayments = value; OnPropertyChanged(nameof(HasReturnedPayments)); } }
        #endregion ReturnedPayment

        #region RSSFeed
        /// <summary>
        /// Filled by FillRSSFeeds. ReadArticleCommand opens the Link of this item.
        /// </summary>
        public FeedItem RssFeed { get => rssFeed; set { rssFeed = value; OnPropertyChanged(nameof(RssFeed)); } }
        public bool IsRSSFeedCardVisible { get => isRSSFeedCardVisible; set { isRSSFeedCardVisible = value; OnPropertyChanged(nameof(IsRSSFeedCardVisible)); } }
        #endregion RSSFeed

        #region AgentDetails
        /// <summary>
        /// Shown from the start of Init until FillTPAAgentCardDetails finishes, whether or not any
        /// TPA data turns up.
        /// </summary>
        public bool IsTPAAgentInfoSkeletonVisible { get => isTPAAgentInfoSkeletonVisible; set { isTPAAgentInfoSkeletonVisible = value; OnPropertyChanged(nameof(IsTPAAgentInfoSkeletonVisible)); } }
        #endregion AgentDetails

        #region Feedback
        public ObservableCollection<FeedbackRating> FeedbackRatingList { get => feedbackRatingList; set { feedbackRatingList = value; OnPropertyChanged(nameof(FeedbackRatingList)); } }
        public bool IsFeedbackCardVisible { get => isFeedbackCardVisible; set { isFeedbackCardVisible = value; OnPropertyChanged(nameof(IsFeedbackCardVisible)); } }
        /// <summary>
        /// OnFeedbackRatingSelected sets the popup's message, button text and star image together
        /// from the chosen rating, then opens the popup.
        /// </summary>
        public bool IsShowFeedbackPopup { get => isShowFeedbackPopup; set { isShowFeedbackPopup = value; OnPropertyChanged(nameof(IsShowFeedbackPopup)); } }
        public string FeedbackPopupMessage { get => feedbackPopupMessage; set { feedbackPopupMessage = value; OnPropertyChanged(nameof(FeedbackPopupMessage)); } }
        public string FeedbackPopupButtonText { get => feedbackPopupButtonText; set { feedbackPopupButtonText = value; OnPropertyChanged(nameof(FeedbackPopupButtonText)); } }
        public bool IsStarImageVisible { get => isStarImageVisible; set { isStarImageVisible = value; OnPropertyChanged(nameof(IsStarImageVisible)); } }
        public bool HasProductContent { get => hasProductContent; set { hasProductContent = value; OnPropertyChanged(nameof(HasProductContent)); } }
        #endregion Feedback

        #endregion Properties

        #region Init & Visibility Methods
        /// <summary>
        /// Init is async void, so nothing can await it or see its failures; exceptions are caught
        /// and logged here instead. The order of steps matters. The customer must be loaded before
        /// any step reads CurrentCustomer.PolicyList. The returned-payment and auto-payment steps
        /// only start background work and return at once, so their results arrive while the policy
        /// cards are still loading.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                // Puts the home tab's icon, colour and accessibility text into their selected
                // state.
                HomeImage = "home_white.png";
                HomeColor = Color.FromArgb("#FFFFFF");
                AccessbilityHome = "Home link selected 1 of 3";

                IsTPAAgentInfoSkeletonVisible = true;
                autoPaymentEligibleItem = null;
                // A chained assignment sets all three flags to true. Animate keeps the skeleton
                // cards moving until both the RSS and TPA loaders have finished.
                IsPolicyCardsLoading = IsInactivePolicyCardsLoading = Animate = true;

                // This short await hands control back to the caller, so the loading flags can take
                // effect before the heavier work starts.
                await Task.Delay(10);

                // A customer counts as not loaded when it is missing or has a blank PartyId.
                if (BusinessFacade.Instance.CurrentCustomer == null || string.IsNullOrWhiteSpace(BusinessFacade.Instance.CurrentCustomer.PartyId))
                {
                    if (BusinessFacade.Instance.CustomerTask != null && !BusinessFacade.Instance.CustomerTask.IsCompleted)
                    {
                        // Another caller has already started loading the customer, so this waits
                        // for that load rather than starting a second request, without blocking the
                        // calling thread.
                        await BusinessFacade.Instance.CustomerTask;
                    }
                    else
                    {
                        // The task is stored before it is awaited, so a concurrent caller that
                        // reaches the check above finds it incomplete and waits on it instead of
                        // starting a second load.
                        BusinessFacade.Instance.CustomerTask = GetUserPolicyInformation();
                        await BusinessFacade.Instance.CustomerTask;
                    }
                }

                // Returned-payment work can finish before or after FillPolicyCardList. For that
                // reason both paths call UpdateReturnedPaymentBannerOnPolicyCards, whichever
                // finishes second.
                CheckForReturnedPayments();

                DisplayAutoPaymentFeatureCard();

                SetupFeedbackCard();

                // New-business cards come straight from the loaded policy list, with no service
                // call.
                FillNBPolicyCardList();

                await FillPolicyCardList();

                // Documents are attached to the cards in ActivePolicyCardList, so this step must
                // run after FillPolicyCardList. It is skipped when there are no active policies.
                await FetchPolicyDocuments();

                // The flags are cleared here so the cards appear before deep-link handling and the
                // feed loaders, which can take longer.
                IsInactivePolicyCardsLoading = IsPolicyCardsLoading = false;

                // A deep link to a policy's statements or bills opens that policy's details; one to
                // a policy the user does not own shows an error.
                WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);
                // Unregistering first stops a second handler from being added when Init runs again
                // on this instance. WeakReferenceMessenger holds the recipient only weakly, so the
                // registration does not keep this view model alive.
                WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, async (r, m) =>
                {
                    // m.Value carries the policy number, and the identifier is passed on as the
                    // deep-link target of the policy card command.
                    if (m.Identifier == "statements" || m.Identifier == "bills")
                    {
                        try
                        {
                            // The handler is an async lambda that no caller awaits, so its
                            // failures are caught and logged here.
                            await ExecutePolicyCardCommand(m.Value, m.Identifier);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex);
                        }
                    }
                    else if (m.Identifier == "deeplinkerror")
                    {
                        ErrorMessage = "The linked policy is not on your account.";
                        DisplayError = true;
                    }
                });

                // The messenger handler is registered before this call, so a message sent while
                // the deep link is being answered finds the handler in place.
                await NavigateToDeepLink();

                // Cleared only after NavigateToDeepLink, because that method reads this flag to
                // discard push-message links on a fresh login.
                BusinessFacade.Instance.IsNewUserLogin = false;

                SetAgentCardVisibility(PageName.Home);

                await FillRSSFeeds();

                // The RSS feed and TPA details load one after the other. Each one sets Animate
                // from the other's completion flag.
                await FillTPAAgentCardDetails();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Clears the spinners even when an exception stops Init partway through.
                IsInactivePolicyCardsLoading = IsPolicyCardsLoading = false;
            }
        }

        /// <summary>
        /// Logs the home-display event only when the user arrives from a page outside the four
        /// listed. For example, coming back from a policy details page logs the event, while
        /// arriving from Login or re-appearing on Home does not.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            PageHeader = "Summit Mutual";
            PageHeaderLeftButton = "nlglogo_short.png";

            if (Navigator.CurrentPage != PageName.AddProcessStatus 
                && Navigator.CurrentPage != PageName.ForgotLogin 
                && Navigator.CurrentPage != PageName.Home 
                && Navigator.CurrentPage != PageName.Login)
            {
                UAEventsLogHandler.LogUAEvent((int)UserActivityEventId.HomeDisplay);
            }
            // Set after the check, so the check above compares against the page the user came
            // from.
            Navigator.CurrentPage = PageName.Home;

            LogScreenToGoogleAnalytics("Home");
        }


        #endregion Init Methods

        #region Returned Payment Methods
        /// <summary>
        /// The "ReturnedPayments" key in PolicyTasks makes the fetch run once per facade instance.
        /// The first call starts a pipeline: fetch the transaction history, keep the returns, match
        /// them to return reasons, drop returns already made up by scheduled payments, then sort,
        /// store, fill the cards and update the banners. Later calls rebuild the cards from the
        /// stored list, and only once the stored task has completed.
        /// </summary>
        private void CheckForReturnedPayments()
        {
            // Returns without registering a task, so a later Init with policies loaded can still
            // start the fetch.
            if (!BusinessFacade.Instance.CurrentCustomer.PolicyList.HasValidItem())
            {
                return;
            }

            if (BusinessFacade.Instance.PolicyTasks.ContainsKey("ReturnedPayments"))
            {
                Task task = BusinessFacade.Instance.PolicyTasks["ReturnedPayments"];
                // If the task is still running, nothing is filled here; the running task fills the
                // cards itself when it reaches the end.
                if (task != null && task.IsCompleted && BusinessFacade.Instance.ReturnedPaymentInfoList.HasValidItem())
                {
                    FillReturnedPaymentCardList();
                }
                return;
            }

            // StartNew with .Result runs the blocking service call on a pool thread. ContinueWith
            // with an async lambda yields a Task<Task>. The outer task stored here completes when
            // the continuation reaches its first pending await, before the rest of the chain has
            // finished.
            BusinessFacade.Instance.PolicyTasks.Add("ReturnedPayments", Task.Factory.StartNew(() =>
            {
                TransactionFilter transactionFilter = new TransactionFilter { TransactionTypes = paymentTypes };
                return PaymentHandler.GetTransactionHistory(transactionFilter).Result;
            }).ContinueWith(async response =>
            {
                // Reading Result rethrows, wrapped in an AggregateException, if the fetch task
                // faulted.
                var serviceResponse = response.Result;
                if (serviceResponse == null || !serviceResponse.IsSuccess || !serviceResponse.Result.HasValidItem())
                {
                    return;
                }

                // The full list, including repayments, is kept so FillReturnedPaymentReason can
                // look for payments made after each return.
                List<PolicyTransaction> allTransactionsList = serviceResponse.Result;

                // For example, a history of two premium payments, one loan repayment and one
                // "Returned Payment" leaves one entry here.
                List<PolicyTransaction> returnedPaymentsList = serviceResponse.Result.Where(x => x.TransactionType == "Returned Payment").ToList();
                if (!returnedPaymentsList.HasValidItem())
                {
                    return;
                }

                List<ReturnedPaymentInfo> returnedPaymentList = await FillReturnedPaymentReason(returnedPaymentsList, allTransactionsList);
                if (!returnedPaymentList.HasValidItem())
                {
                    return;
                }

                returnedPaymentList = await CheckIfReturnedPaymentsWereAdjusted(returnedPaymentList);
                if (!returnedPaymentList.HasValidItem())
                {
                    return;
                }

                // Newest returns come first. The list is stored on the facade, so later Init calls
                // reuse it without fetching again.
                BusinessFacade.Instance.ReturnedPaymentInfoList = returnedPaymentList.OrderByDescending(t => t.TransactionDateFormatted).ToList();

                FillReturnedPaymentCardList();

                // If the policy cards were filled before this task finished, the banners are
                // applied here. Otherwise FillPolicyCardList applies them when it finds this
                // stored list.
                if (ActivePolicyCardList.HasValidItem())
                {
                    UpdateReturnedPaymentBannerOnPolicyCards();
                }
            }));
        }

        /// <summary>
        /// Requests return reasons for the policies that have returns and keeps only the allowed
        /// payment types. Each reason is matched to a returned transaction by policy and amount,
        /// and a match is skipped if a later payment of the same kind exists. The method returns
        /// null when the reason call fails or returns no items. If an exception occurs, it returns
        /// whatever was built before the exception.
        /// </summary>
        private async Task<List<ReturnedPaymentInfo>> FillReturnedPaymentReason(List<PolicyTransaction> returnedPaymentsList, List<PolicyTransaction> allTransactionsList)
        {
            List<ReturnedPaymentInfo> paymentList = new List<ReturnedPaymentInfo>();

            try
            {
                // Distinct means a policy with several returns is requested only once.
                var returnedPaymentPolicies = returnedPaymentsList.Select(item => item.PolicyNumber).Distinct().ToList();
                var returnedPaymentReasonInfo = await PaymentHandler.GetReturnedPaymentReason(returnedPaymentPolicies);
                if (returnedPaymentReasonInfo == null || !returnedPaymentReasonInfo.IsSuccess || !returnedPaymentReasonInfo.Result.HasValidItem())
                {
                    return null;
                }

                //Filter only required Payment Types
                var filteredReturnedPaymentReasonInfo = returnedPaymentReasonInfo.Result.Where(r => ALLOWED_RETURNED_PAYMENT_TYPES.Contains(r.PaymentType)).ToList();
                filteredReturnedPaymentReasonInfo.ForEach(item =>
                {
                    // The key is policy, legend and loan code, so there is at most one card per
                    // combination. The first reason in service order wins.
                    if (paymentList.Any(p => p.PolicyNumber == item.PolicyNumber && p.PaymentTypeLegend == item.PaymentTypeLegend && p.LoanCode == item.LoanCode))
                    {
                        return;
                    }

                    // Reasons whose amount does not parse as a decimal produce no card.
                    if (decimal.TryParse(item.PaymentAmount, out decimal paymentAmount))
                    {
                        // A reason matches on its full amount or on its split amount. For example,
                        // a reason of 150.00 with a split of 75.00 matches a returned transaction
                        // of 75.00 on the same policy. The first matching transaction is used.
                        var returnedPayment = returnedPaymentsList.FirstOrDefault(r => r.PolicyNumber == item.PolicyNumber 
                            && (r.TransactionAmount == paymentAmount || (decimal.TryParse(item.SplitAmount, out decimal splitAmount) && r.TransactionAmount == splitAmount)));
                        if (returnedPayment != null)
                        {
                            // A legend of "LOAN" in any letter case maps to "Loan Repayment";
                            // every other legend is treated as "Premium Payment".
                            string paymentType = item.PaymentTypeLegend.ToUpper().Equals("LOAN") ? "Loan Repayment" : "Premium Payment";
                            // For example, a premium return dated 3 March followed by a premium
                            // payment dated 10 March on the same policy produces no card, because
                            // the later payment made up for the return.
                            if (!allTransactionsList.Any(t => t.PolicyNumber == returnedPayment.PolicyNumber && t.TransactionType == paymentType && t.TransactionDateFormatted > returnedPayment.TransactionDateFormatted))
                            {
                                // PolicyType comes from the customer's own policy entry.
                                // RetunredTransDate holds the reason's TransDate. The adjustment
                                // check and the dismissal matching both use that date.
                                var returnedPaymentItem = new ReturnedPaymentInfo
                                {
                                    PolicyNumber = item.PolicyNumber,
                                    PolicyType = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(p => p.PolicyNumber == item.PolicyNumber).ProductClass,
                                    ReturnedAmount = returnedPayment.TransactionAmount.ToAmountFormat(),
                                    TransactionDate = returnedPayment.TransactionDate,
                                    PaymentType = item.PaymentType,
                                    ReasonCode = item.ReturnCode,
                                    ReturnReason = item.AddendaInfo,
                                    LoanCode = item.LoanCode,
                                    RetunredTransDate = item.TransDate
                                };

                                // Whether the card offers a payment is decided per card, from the
                                // policy's rules in CheckIfPaymentAllowed.
                                returnedPaymentItem.IsPaymentAllowed = CheckIfPaymentAllowed(returnedPaymentItem, item.PolicyNumber);

                                paymentList.Add(returnedPaymentItem);
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return paymentList;
        }

        /// <summary>
        /// Removes returns that a scheduled payment already covers: same policy, same payment type,
        /// dated on or after the return. It reads BusinessFacade.Instance.ScheduledPaymentInfoList
        /// after calling GetPaymentInfoList. When the response or either list is empty, the input
        /// list comes back unchanged.
        /// </summary>
        private async Task<List<ReturnedPaymentInfo>> CheckIfReturnedPaymentsWereAdjusted(List<ReturnedPaymentInfo> returnedPaymentList)
        {
            if (BusinessFacade.Instance.PolicyTasks != null)
            {
                // This waits for every pending policy task but the "ReturnedPayments" task, which
                // is the one running this method: waiting on it too would never end when the
                // calls before this point complete at once. It blocks the calling thread.
                Task.WaitAll(BusinessFacade.Instance.PolicyTasks.Where(item => item.Key != "ReturnedPayments").Select(item => item.Value).ToArray());
            }

            var response = await PaymentHandler.GetPaymentInfoList();
            if (response == null || !response.Result.HasValidItem() || !BusinessFacade.Instance.ScheduledPaymentInfoList.HasValidItem())
            {
                return returnedPaymentList;
            }

            List<ReturnedPaymentInfo> adjustedReturnedPayments = new List<ReturnedPaymentInfo>();
            returnedPaymentList.ForEach(item =>
            {
                // For example, a loan return dated 5 May with a scheduled loan payment on 12 May
                // for the same policy counts as adjusted.
                if (BusinessFacade.Instance.ScheduledPaymentInfoList.Any(payment => payment.PolicyNumber == item.PolicyNumber 
                    && payment.PaymentTypeGeneric == item.PaymentTypeLegend && payment.PaymentDate >= item.RetunredTransDate.ToDate()))
                {
                    adjustedReturnedPayments.Add(item);
                }
            });

            if (!adjustedReturnedPayments.HasValidItem())
            {
                return returnedPaymentList;
            }
            else
            {
                // Except drops the adjusted entries, which are the same objects as in the input.
                // Because Except is a set operation, it also collapses any repeated entries.
                return returnedPaymentList.Except(adjustedReturnedPayments).ToList();
            }
        }

        /// <summary>
        /// Hides alerts the user dismissed. Each alert is matched against the saved dismissals on
        /// policy, payment type, loan code and return date, which CloseReturnedPaymentAlertCard
        /// records through ConfigurationHandler.
        /// </summary>
        private void FillReturnedPaymentCardList()
        {
            var dismissedReturnedPaymentCards = ConfigurationHandler.GetDismissedReturnedPaymentCardsList();
            var cards = dismissedReturnedPaymentCards.HasValidItem() ? BusinessFacade.Instance.ReturnedPaymentInfoList.Where(item => !dismissedReturnedPaymentCards.Any(d => d.PolicyNumber == item.PolicyNumber && d.PaymentType == item.PaymentType && d.LoanCode == item.LoanCode && d.TransactionDate == item.RetunredTransDate)).ToList()
                : BusinessFacade.Instance.ReturnedPaymentInfoList;

            ObservableCollection<ReturnedPaymentInfo> list = new ObservableCollection<ReturnedPaymentInfo>();
            foreach (ReturnedPaymentInfo card in cards)
            {
                list.Add(card);
            }
            // Assigning through the property also recomputes HasReturnedPayments.
            ReturnedPaymentInfoList = list;
        }

        /// <summary>
        /// Rules are checked in order, and the first one that applies returns false. A loan return
        /// is blocked when the payoff is zero or less, except on LSWVTG. A premium return is
        /// blocked for balanced-opportunity policies, SPD annuities, a waived due date and
        /// restricted annuity types. It is also blocked for the listed status codes once the
        /// acceptance date has passed.
        /// </summary>
        private bool CheckIfPaymentAllowed(ReturnedPaymentInfo paymentItem, string policyNumber)
        {
            // A login from outside the allowed countries blocks payment on every returned-payment
            // card.
            if (!BusinessFacade.Instance.IsLoginInsideAllowedCountries)
            {
                return false;
            }

            var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(item => item.PolicyNumber == policyNumber);

            if (policy.InterestType?.Trim() == "V")
            {
                return false;
            }

            if (paymentItem.PaymentTypeLegend == "Loan")
            {
                // For example, an LSWVTG loan with a payoff of 0 stays payable, while a loan with
                // a payoff of 0 on any other system is blocked.
                if (policy.SystemCode?.ToUpper() != "LSWVTG" && policy.LoanPayoff <= 0)
                {
                    return false;
                }
            }
            else
            {
                if (policy.IsBalancedOpportunityPolicy)
                {
                    return false;
                }

                if (policy.IsSPDAnnuity)
                {
                    return false;
                }

                // The due date comes from GetPaymentDueDate, and its formatted text is compared
                // with "WAIVED".
                if (GetPaymentDueDate(policy).ToDateFormat() == "WAIVED")
                {
                    return false;
                }

                var systemCode = policy.SystemCode?.Trim().ToUpper();
                var annuityType = policy.AnnuityType?.Trim().ToUpper();
                // System code and annuity type are trimmed and upper-cased first, so stored values
                // with extra spaces or lower case still match the restricted lists.
                if ((systemCode == "LSWVTG" && LSWVTG_RESTRICTED_ANNUITIES.Contains(annuityType)) || (systemCode == "VTG" && VTG_RESTRICTED_ANNUITIES.Contains(annuityType)))
                {
                    return false;
                }

                // For example, a VTG policy with status W accepted yesterday is blocked, while one
                // accepted today stays payable.
                if ((systemCode == "VTG" && policy.PolicyStatusCode == "W") || (systemCode == "INS" && policy.PolicyStatusCode == "1"))
                {
                    if (policy.AcceptanceDate.ToDate() < DateTime.Today)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion Returned Payment Methods

        #region Auto Payment Methods
        /// <summary>
        /// Does nothing once the card has been closed, because
        /// ExecuteCloseAutoPaymentFeatureCardCommand saves the same record type checked here.
        /// Otherwise it asks for the payment-info list on a pool thread. The card is shown when any
        /// record lacks auto-payment but allows setting it up.
        /// </summary>
        private void DisplayAutoPaymentFeatureCard()
        {
            if (ConfigurationHandler.CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType.AutoPaymentFeatureCard))
            { 
                return;
            }

            Task.Factory.StartNew(() =>
            {
                if (BusinessFacade.Instance.PolicyTasks != null)
                {
                    // Blocks the pool thread until every task now in PolicyTasks has completed,
                    // including the returned-payment task, before the payment-info call starts.
                    Task.WaitAll(BusinessFacade.Instance.PolicyTasks.Values.ToArray());
                }
                return PaymentHandler.GetPaymentInfoList().Result;
            })
            .ContinueWith(response =>
            {
                var serviceResponse = response.Result;
                if (serviceResponse != null && serviceResponse.IsSuccess && serviceResponse.Result != null)
                {
                    // With exactly one record it is stored, and the setup command goes straight to
                    // that payment. With two or more the field is null, and the setup command
                    // opens the selection page.
                    autoPaymentEligibleItem = serviceResponse.Result.Count == 1 ? serviceResponse.Result[0] : null;
                    IsAutoPaymentFeatureCardVisible = serviceResponse.Result.Any(item => !item.IsAutoPayment && item.SetupAutoPaymentAllowed);
                }
            });
        }
        #endregion Auto Payment Methods

        #region Feedback Methods
        /// <summary>
        /// When ConfigurationHandler says to show the card, it builds five rating buttons numbered
        /// 1 to 5, all in the neutral grey colours that OnFeedbackRatingSelected resets unselected
        /// buttons to.
        /// </summary>
        private void SetupFeedbackCard()
        {
            IsFeedbackCardVisible = ConfigurationHandler.ShouldDisplayFeedbackCard();
            if (!IsFeedbackCardVisible)
            {
                return;
            }

            var feedbackRatingList = new List<FeedbackRating>();
            for (int i = 1; i <= 5; i++)
            {
                feedbackRatingList.Add(new FeedbackRating { Rating = i, BackgroundColor = Color.FromArgb("#F1F1F1"), TextColor = Color.FromArgb("#3F403C") });
            }

            ObservableCollection<FeedbackRating> list = new ObservableCollection<FeedbackRating>();
            foreach (FeedbackRating rating in feedbackRatingList)
            {
                list.Add(rating);
            }
            FeedbackRatingList = list;
        }

        #endregion Feedback Methods

        #region PolicyCard Methods

        #region NewBusiness
        private void FillNBPolicyCardList()
        {
            // A policy counts as new business when its system code is in NB_CODES.
            var nbPolicies = BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(item => Constants.SystemCode.NB_CODES.Contains(item.SystemCode));
            // Where never returns null, so the result rests on Count, which enumerates the filter.
            HasNewBusinessPolicies = nbPolicies != null && nbPolicies.Count() > 0;
            if (!HasNewBusinessPolicies)
            {
                return;
            }

            NewBusinessPolicyList = GetNewBusinessPolicyList(nbPolicies.ToList());
        }

        #endregion NewBusiness

        #region PolicyActivation
        /// <summary>
        /// Works only for the user name "demo". It builds two fixed sample activation cards that
        /// share one formatted payment-status text.
        /// </summary>
        private void FillPolicyActivationCardList()
        {
            if (BusinessFacade.Instance.UserName != "demo")
            {
                return;
            }

            var paymentReceivedStatusText = new FormattedString
            {
                Spans =
                {
                    GetRegularTextSpan("Payment Received  ", "#616365", 14),
                    GetRegularTextSpan("Scheduled for 9/23/2019", "#E07424", 12)
                }
            };

            var policyActivationCardList = new List<PolicyActivationCard> {
                    new PolicyActivationCard
                    {
                        ProductClass = "Indexed Universal Life",
                        PolicyNumber = "LS0369162",
                        PolicyActivationNote = "Your coverage will start when we receive your first premium payment and you confirm receipt of your policy.",
                        PaymentReceivedStatusImage = "status_queue.png",
                        ReceivedPolicyStatusImage = "status_queue.png",
                        PaymentReceivedStatusText = paymentReceivedStatusText,
                        ActivateText = "Activate Now"
                    },
                    new PolicyActivationCard
                    {
                        ProductClass = "Indexed Universal Life",
                        PolicyNumber = "LS0369162",
                        PolicyActivationNote = "Your policy will activate as soon as your payment is processed.",
                        PaymentReceivedStatusImage = "status_completed.png",
                        ReceivedPolicyStatusImage = "status_completed.png",
                        PaymentReceivedStatusText = paymentReceivedStatusText,
                        ActivateText = "Reschedule Payment"
                    }
                };
            HasActivationPendingPolicies = policyActivationCardList.Any();
            PolicyActivationCardList = new ObservableCollection<PolicyActivationCard>(policyActivationCardList);
        }

        #endregion PolicyActivation

        #region PolicyManger

        /// <summary>
        /// Splits the cards from GetPolicyCards by IsInactivePolicy. Active cards go into
        /// ActivePolicyCardList and get returned-payment banners. Inactive cards get messages built
        /// from the matching customer policy and then go into InactivePolicyCardList. Any exception
        /// is logged and leaves the lists as set so far.
        /// </summary>
        private async Task FillPolicyCardList()
        {
            try
            {
                var policyCardList = await PolicyManagerHandler.GetPolicyCards();

                var activeCardList = policyCardList.Where(card => !card.IsInactivePolicy);
                HasActivePolicies = activeCardList.Any();

                ObservableCollection<PolicyCard> list = new ObservableCollection<PolicyCard>();
                foreach (PolicyCard card in activeCardList)
                {
                    list.Add(card);
                }

                ActivePolicyCardList = list;

                // Applies the banners here when the returned-payment task finished first;
                // otherwise that task applies them when it ends.
                if (BusinessFacade.Instance.ReturnedPaymentInfoList.HasValidItem())
                {
                    UpdateReturnedPaymentBannerOnPolicyCards();
                }

                var inActiveCardList = policyCardList.Where(card => card.IsInactivePolicy);
                HasInactivePolicies = inActiveCardList.HasValidItem();
                if (!HasInactivePolicies)
                {
                    return;
                }

                // Each inactive card's message comes from the IsNoInfo and IsInactive flags of the
                // customer's policy with the same number.
                inActiveCardList.ToList().ForEach(card =>
                {
                    var policyItem = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(item => item.PolicyNumber == card.PolicyNumber);
                    card.InactiveMessage = SetInactiveMessage(policyItem.IsNoInfo, policyItem.IsInactive);
                });

                // The contact-us message is set once when any inactive card shows contact info.
                if (inActiveCardList.Any(card => card.IsContactInfoVisible))
                {
                    SetContactUsMessage();
                }

                // Assigned last, so the cards are bound only after their messages are set.
                InactivePolicyCardList = new ObservableCollection<PolicyCard>(inActiveCardList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Marks each active card that has returned payments and colours it red. For example, one
        /// return on a policy shows its legend, such as "Loan"; two returns leave the type blank.
        /// </summary>
        private void UpdateReturnedPaymentBannerOnPolicyCards()
        {
            foreach (var card in ActivePolicyCardList)
            {
                var payments = BusinessFacade.Instance.ReturnedPaymentInfoList.Where(p => p.PolicyNumber == card.PolicyNumber);
                if (payments.HasValidItem())
                {
                    card.HasReturnedPayment = true;
                    card.CardColor = Color.FromArgb("#D0021B");
                    card.ReturnedPaymentType = payments.Count() == 1 ? payments.FirstOrDefault().PaymentTypeLegend : "";
                }
            }
        }

        #endregion PolicyManager

        #region Documents
        /// <summary>
        /// Fetches documents for all the customer's policies and attaches them to the active cards.
        /// A "Session Timeout" error raises the authentication error; any other failure leaves the
        /// cards unchanged.
        /// </summary>
        private async Task FetchPolicyDocuments()
        {
            if (!HasActivePolicies)
            {
                return;
            }

            var response = await PolicyManagerHandler.GetDocuments(BusinessFacade.Instance.CurrentCustomer.PolicyList);
            if (!response.IsSuccess || response.Result == null)
            {
                if (response.ErrorMessage == "Session Timeout")
                {
                    DisplayAuthenticationError = true;
                }
                return;
            }

            PolicyManagerHandler.UpdatePolicyCardDocuments(ActivePolicyCardList, response.Result);
        }
        /// <summary>
        /// Before the base navigation runs, clears the new-document badge on the active card with
        /// this policy number. Deep-link messages reach this method too, with the policy number as
        /// a string.
        /// </summary>
        protected override Task ExecutePolicyCardCommand(object policyNumber, string deepLink = "")
        {
            if (policyNumber is string policyNo)
            {
                var policy = ActivePolicyCardList.FirstOrDefault(item => item.PolicyNumber == policyNo);
                policy.NewDocumentCount = 0;
                policy.HasNewDocument = false;
            }

            return base.ExecutePolicyCardCommand(policyNumber, deepLink);
        }
        #endregion Documents

        #region Deep Linking

        /// <summary>
        /// A push-message link on a fresh login is discarded without being handled. Any other link
        /// goes to ConfigurationHandler. The link is cleared either way, so the next Init does not
        /// handle it again.
        /// </summary>
        private async Task NavigateToDeepLink()
        {
            if (BusinessFacade.Instance.DeepLink == "pushmessage" && BusinessFacade.Instance.IsNewUserLogin)
            {
                BusinessFacade.Instance.DeepLink = null;
                return;
            }

            IsLoading = true;
            // The pause gives the loading indicator a moment to show before the deep link is
            // answered.
            await Task.Delay(100);

            await ConfigurationHandler.RespondToDeepLink(BusinessFacade.Instance.DeepLink);

            BusinessFacade.Instance.DeepLink = null;
            IsLoading = false;
        }

        #endregion Deep Linking

        #region RSS Feed & TPA Agent Details
        /// <summary>
        /// On success, stores the feed, shows the card and marks the RSS load done. A "Session
        /// Timeout" error raises the authentication error; any other error message is put in
        /// ErrorMessage.
        /// </summary>
        private async Task FillRSSFeeds()
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    // .Result blocks the pool thread that StartNew provides, not the caller, which
                    // awaits the whole chain.
                    return CustomerManagerHandler.GetRSSFeeds().Result;
                }).ContinueWith(response =>
                {
                    var serviceResponse = response.Result;
                    if (serviceResponse == null || !serviceResponse.IsSuccess || serviceResponse.Result == null)
                    {
                        if (serviceResponse.ErrorMessage == "Session Timeout")
                        {
                            DisplayAuthenticationError = true;
                        }
                        else
                        {
                            ErrorMessage = serviceResponse.ErrorMessage;
                        }
                        return;
                    }
                    RssFeed = serviceResponse.Result;
                    IsRSSFeedCardVisible = true;
                    Animate = !isTPACardLoadingCompleted;
                    isRSSFeedLoadingCompleted = true;
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// TPA details are fetched only when some policy's trimmed, upper-cased annuity type is in
        /// LSWVTG_RESTRICTED_ANNUITIES. Every path hides the skeleton and marks the TPA load done,
        /// so the Animate hand-off with the RSS loader still finishes.
        /// </summary>
        private async Task FillTPAAgentCardDetails()
        {
            var policies = BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(p => LSWVTG_RESTRICTED_ANNUITIES.Contains(p.AnnuityType?.Trim().ToUpper()));
            if (!policies.Any())
            {
                HasTPADetails = false;
                IsTPAAgentInfoSkeletonVisible = false;
                Animate = !isRSSFeedLoadingCompleted;
                isTPACardLoadingCompleted = true;
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                return CustomerManagerHandler.GetTPADetails().Result;
            }).ContinueWith(response =>
            {
                // IsCompletedSuccessfully is checked first, so a faulted fetch falls to the else
                // branch instead of throwing from Result.
                if (response.IsCompletedSuccessfully && response.Result != null && response.Result.IsSuccess && response.Result.Result != null)
                {
                    // The agent cards are stored on the current customer before
                    // SetTPAAgentCardVisibility runs.
                    BusinessFacade.Instance.CurrentCustomer.TPAAgentCardList = response.Result.Result.TPAResponseArray;

                    SetTPAAgentCardVisibility(PageName.Home);
                }
                else
                {
                    HasTPADetails = false;
                }
                IsTPAAgentInfoSkeletonVisible = false;
                Animate = !isRSSFeedLoadingCompleted;
                isTPACardLoadingCompleted = true;
            });
        }
        #endregion RSS Feed & TPA Agent Details

        #endregion PolicyCard Methods

        #region Commands

        #region ReadArticle
        private ICommand readArticleCommand;
        public ICommand ReadArticleCommand
        {
            // The command is created on first access and reused afterwards.
            get { return readArticleCommand ?? (readArticleCommand = new Command(async () => await ExecuteReadArticleCommand())); }
        }
        /// <summary>
        /// Logs the tap and opens the feed's link outside the app. The busy flag is cleared in
        /// finally, even when opening the link throws.
        /// </summary>
        private async Task ExecuteReadArticleCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = true;

            try
            {
                LogEventsToGoogleAnalytics("RSS FEED", "Landing Screen", "Home - Blog Card - Read", 0);

                await Launcher.OpenAsync(new System.Uri(RssFeed.Link));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        #endregion ReadArticle

        #region Error Popup
        /// <summary>
        /// Closing the error popup on this page logs the user out, with the loading indicator shown
        /// while it runs.
        /// </summary>
        protected override void ExecuteCloseErrorPopupCommand()
        {
            try
            {
                base.ExecuteCloseErrorPopupCommand();

                IsLoading = true;

                Logout();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion Error Popup

        #region FeedbackClose
        private ICommand feedbackCloseCommand;
        public ICommand FeedbackCloseCommand { get => feedbackCloseCommand ?? (feedbackCloseCommand = new Command(() => ExecuteFeedbackCloseCommand())); }
        /// <summary>
        /// Hides the feedback card and records that a feedback action was taken, the same record a
        /// rating selection saves.
        /// </summary>
        private void ExecuteFeedbackCloseCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = true;

            try
            {
                IsFeedbackCardVisible = false;
                UpdateFeedbackActionTaken();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        /// <summary>
        /// Colours every button up to the chosen rating. For example, choosing 3 turns buttons 1–3
        /// orange and leaves 4–5 grey, while choosing 5 turns all five green. It then opens the
        /// popup matching the rating, logs the rating as a transaction and records that the action
        /// was taken.
        /// </summary>
        public void OnFeedbackRatingSelected(int selectedRating)
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = true;

            try
            {
                feedbackRating = selectedRating;
                var color = selectedRating >= GOOD_RATING ? "#3D9B35" : "#E07424";
                foreach (var rating in FeedbackRatingList)
                {
                    rating.BackgroundColor = rating.Rating <= selectedRating ? Color.FromArgb(color) : Color.FromArgb("#F1F1F1");
                    rating.TextColor = rating.Rating <= selectedRating ? Color.FromArgb("#FFFFFF") : Color.FromArgb("#3F403C");
                }

                if (selectedRating >= GOOD_RATING)
                {
                    // The popup text names the Android store on Android and the Apple store on
                    // every other platform.
                    var appStore = DeviceInfo.Platform == DevicePlatform.Android ? "PlayStore" : "AppStore";
                    FeedbackPopupMessage = $"We would appreciate if you could share your feedback on the {appStore} as well";
                    FeedbackPopupButtonText = "Write a Review";
                    IsStarImageVisible = true;
                }
                else
                {
                    FeedbackPopupMessage = "We are always looking for ways to improve and would appreciate additional feedback.";
                    FeedbackPopupButtonText = "Share Feedback";
                    IsStarImageVisible = false;
                }

                IsShowFeedbackPopup = true;

                #region TransactionLog
                UAEventsLogHandler.SendTransactionsLog(new AddTransactionsRequest
                {
                    CustomerLoginId = BusinessFacade.Instance.UserName,
                    CustomerName = BusinessFacade.Instance.UserName,
                    RequestType = "Customer Feedback",
                    Description = selectedRating.ToString()
                });

                UpdateFeedbackActionTaken();
                #endregion TransactionLog
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }
        #endregion FeedbackClose

        #region FeedbackPopup
        private ICommand closeFeedbackPopupCommand;
        /// <summary>
        /// The popup's button passes a mode; only the string "SHARE" counts as acting on the
        /// feedback, and any other value is a plain close.
        /// </summary>
        public ICommand CloseFeedbackPopupCommand { get => closeFeedbackPopupCommand ?? (closeFeedbackPopupCommand = new Command<object>(async (mode) => await ExecuteCloseFeedbackPopupCommand(mode))); }
        /// <summary>
        /// Hides both the card and the popup before anything else. A close only logs the event.
        /// "SHARE" with a rating of 4 or more opens the platform's store page; a lower rating opens
        /// the SubmitFeedback page.
        /// </summary>
        private async Task ExecuteCloseFeedbackPopupCommand(object mode)
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;

            try
            {
                IsFeedbackCardVisible = IsShowFeedbackPopup = false;
                if (mode == null || (string)mode != "SHARE")
                {
                    LogEventsToGoogleAnalytics("Feedback Popup Closed", "Home Page", "Close");
                    return;
                }

                if (feedbackRating >= GOOD_RATING)
                {
                    var appStore = DeviceInfo.Platform == DevicePlatform.iOS ? "AppStore" : "PlayStore";
                    LogEventsToGoogleAnalytics("Write a review", "Home Page", appStore);
                    // Opens the iOS store page on iOS and the Android store page on every other
                    // platform.
                    await Launcher.OpenAsync(
                       DeviceInfo.Platform == DevicePlatform.iOS ?
                               "https://itunes.apple.com/ca/app/idYOUR_APP_STORE_ID?mt=8" :
                               "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME");
                }
                else
                {
                    LogEventsToGoogleAnalytics("Send Feedback", "Home Page", "Feedback");
                    await Navigator.NavigateTo(PageName.SubmitFeedback, new object[] { "Share Feedback" });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion FeedbackPopup

        #region AutoPayment

        #region SetupAutoPayment
        private ICommand setupAutoPaymentCommand;
        public ICommand SetupAutoPaymentCommand { get => setupAutoPaymentCommand ?? (setupAutoPaymentCommand = new Command(async () => await ExecuteSetupAutoPaymentCommand())); }
        /// <summary>
        /// With a single eligible record, marks it as a new auto-payment and opens the payment page
        /// with it. Otherwise it opens the auto-payment selection page.
        /// </summary>
        private async Task ExecuteSetupAutoPaymentCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;

            try
            {
                if (autoPaymentEligibleItem != null)
                {
                    autoPaymentEligibleItem.IsNewAutoPayment = true;
                    await Navigator.NavigateTo(PageName.MakePayment, new object[] { autoPaymentEligibleItem, "make-payment" });
                }
                else
                {
                    await Navigator.NavigateTo(PageName.AutoPaymentSelection);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion SetupAutoPayment

        #region CloseAutoPay

        private ICommand closeAutoPaymentFeatureCardCommand;
        public ICommand CloseAutoPaymentFeatureCardCommand { get => closeAutoPaymentFeatureCardCommand ?? (closeAutoPaymentFeatureCardCommand = new Command(ExecuteCloseAutoPaymentFeatureCardCommand)); }
        /// <summary>
        /// Hides the card and saves the record type that DisplayAutoPaymentFeatureCard checks, so
        /// later Init calls do not show the card again.
        /// </summary>
        private void ExecuteCloseAutoPaymentFeatureCardCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = true;

            try
            {
                IsAutoPaymentFeatureCardVisible = false;
                ConfigurationHandler.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.AutoPaymentFeatureCard);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }
        #endregion CloseAutoPay
        #endregion AutoPayment

        #region PaymentHistoryCardCloseAction
        /// <summary>
        /// Remove updates the bound list in place without going through the property setter, so
        /// HasReturnedPayments is recomputed here. The saved item is then filtered out by
        /// FillReturnedPaymentCardList on later loads.
        /// </summary>
        public void CloseReturnedPaymentAlertCard(ReturnedPaymentInfo item)
        {
            ReturnedPaymentInfoList.Remove(item);
            HasReturnedPayments = ReturnedPaymentInfoList.Any();
            ConfigurationHandler.SaveReturnedPaymentInfo(item);

            #region TransactionLog
            UAEventsLogHandler.LogUAEvent((int)UserActivityEventId.ReturnedPaymentDismissed);
            #endregion TransactionLog
        }
        #endregion PaymentHistoryCardCloseAction

        #region FeedbackCardCloseAction
        /// <summary>
        /// Both closing the feedback card and choosing a rating save this same record.
        /// </summary>
        private void UpdateFeedbackActionTaken()
        {
            ConfigurationHandler.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.FeedbackCardActionTaken);
        }
        #endregion FeedbackCardCloseAction

        #endregion Commands
    }
}
