/*
 * Builds the policy data a customer-facing insurance app shows and acts on. It covers dashboard
 * summary cards, the details-screen tabs and sections (coverage, owner, riders, projections), and
 * the eligibility checks and limits for loans, withdrawals and beneficiary changes. Inputs come
 * from a Policy, from BusinessFacade.Instance (current customer, user name, cached transaction
 * history) and from ConfigurationHandler.GetFundConfiguration; remote data arrives through
 * InvokeWebService and WebServiceHandler. Some methods reset or fill the BusinessFacade history
 * and document dictionaries, which later calls read. Card building runs a fixed chain of helpers
 * in which later steps overwrite labels and colors set by earlier ones, so their order matters.
 */
using System;

using System.Collections.Generic;

using System.Globalization;

using System.IO;

using System.Threading.Tasks;

using PelveTra.Models;

using PelveTra.Utilities;

using System.Collections.ObjectModel;

using static PelveTra.Utilities.Constants;

using System.Runtime.CompilerServices;

using System.Linq;

using Microsoft.Maui.Graphics;
// Constants.Color (imported by the using static above) would make Color ambiguous.
using Color = Microsoft.Maui.Graphics.Color;

using Microsoft.Maui.Controls;

using Newtonsoft.Json;



namespace PelveTra.Business

{

    /// <summary>
    /// Holds no instance fields; each call reads its inputs from arguments, BusinessFacade.Instance
    /// or fetched configuration.
    /// </summary>
    public class PolicyManager : BaseManager, IPolicyManager

    {

        #region Private constants

        /// <summary>
        /// GetRiderBenefitAmount compares rider types against this value exactly, including case; a
        /// match shows INCLUDED_IN_DEATH_BENEFIT instead of a parsed amount.
        /// </summary>
        private const string ADDITIONAL_PROTECTION_BENEFIT_RIDER = "Additional Protection Benefit Rider";

        private const string INCLUDED_IN_DEATH_BENEFIT = "Included in Death Benefit";

        #endregion



        #region Policy Card

        /// <summary>

        /// This method is used to get the policy cards

        /// </summary>

        /// <returns>List<PolicyCard></returns>

        public async Task<List<PolicyCard>> GetPolicyCards()
        {
            // Declared before the try so that, if a later step throws, the catch falls through and
            // returns the cards built so far, unordered.
            var policyCardList = new List<PolicyCard>();
            try
            {
                var customer = BusinessFacade.Instance.CurrentCustomer;
                // With no valid policies the method returns null rather than an empty list, so
                // callers must handle null, an empty list and a full list.
                if (!customer.PolicyList.HasValidItem(false))
                {
                    return null;
                }
                // Policies whose SystemCode appears in SystemCode.NB_CODES get no card here; if
                // only such policies exist, the result is again null.
                var filteredPolicyList = customer.PolicyList.Where(item => !SystemCode.NB_CODES.Contains(item.SystemCode));
                if (!filteredPolicyList.HasValidItem(false))
                {
                    return null;
                }
                foreach (var policy in filteredPolicyList)
                {
                    // Inactive, no-info and restricted policies get a bare card with no amounts or
                    // colors, and GetOrderedPolicyCardList puts them last.
                    if (IsInActivePolicy(policy))
                    {
                        policyCardList.Add(GenerateInactivePolicyCard(policy));
                    }
                    else
                    {
                        var isAnnuity = policy.IsAnnuity;
                        var isVariableAnnuity = policy.IsVariableAnnuity;
                        var isTermLife = policy.IsTermLife;
                        var isUniversalLife = policy.IsUniversalLife;
                        var isVariableUniversalLife = policy.IsVariableUniversalLife;
                        var isIndexUniversalLife = policy.IsIndexUniversalLife;
                        bool isWholeLife = GetIsWholeLife(policy);
                        // The due class uses the raw NextScheduledPaymentDate. The displayed date
                        // comes later from GetNextPaymentDate, which falls back to NextPaymentDate
                        // when the scheduled date is empty.
                        var premiumDueClass = GetPremiumDueClass(policy.NextScheduledPaymentDate, policy.PolicyMaturityDate);
                        string cardColor = string.Empty;
                        string nextPaymentDueColor = string.Empty;
                        GetCardAndNextPaymentDueColor(ref cardColor, ref nextPaymentDueColor, premiumDueClass);
                        // Runs after the due-class colors, so for annuities and the three
                        // universal life types it overwrites them, including the overdue pair.
                        // Only the other product types can keep overdue colors.
                        SetCardAndNextPaymentDueColor(isAnnuity, isVariableAnnuity, isUniversalLife, isVariableUniversalLife, isIndexUniversalLife, ref cardColor, ref nextPaymentDueColor);
                        var accumulatedCashValue = policy.AccumulatedCashValue.ToAmountFormat();
                        var deathBenefit = policy.NetDeathBenefit.ToAmountFormat();
                        // Produces three formatted date strings; paymentDate is parsed on the next
                        // line into the DateTime used to sort overdue cards.
                        GetPaymentDates(policy, isAnnuity, isVariableAnnuity, out string nextPaymentDate, out string contributionDate, out string paymentDate);
                        var date = paymentDate.ToDate();
                        var contributionDue = policy.ContributionAmount.ToAmountFormat();
                        var nextPaymentDue = policy.NextScheduledPaymentAmount.ToAmountFormat();
                        var contributionDateText = GetContributionDateText(policy);
                        // The due label is built in three passes, each of which may overwrite the
                        // last: a base label by product type, then whole life non-EFT policies
                        // switch to the NetDue amount and 'Net Due by ', then term life non-EFT
                        // policies get 'Premium Due'. Example: a whole life policy paid by check
                        // goes from 'Planned Premium' to 'Net Due by '.
                        var nextPaymentDateText = GetNextPaymentDateText(policy, isTermLife, isUniversalLife, isVariableUniversalLife, isIndexUniversalLife, isWholeLife);
                        GetPaymentDueAndDateText(policy, isWholeLife, ref nextPaymentDue, ref nextPaymentDateText);

                        // Must run after GetPaymentDueAndDateText. The two passes test different
                        // flags, term life here and whole life there, so a policy can change its
                        // label in only one of them.
                        nextPaymentDateText = GetNextPaymentDateText(policy, isTermLife, nextPaymentDateText);
                        // Decides paid-up status and whether the due row shows, using the
                        // formatted date and amount strings built above.
                        GetPaidUpAndPaymentDueLayoutVisibility(policy, nextPaymentDate, contributionDue, nextPaymentDue, out bool isPaidUp, out bool isPaymentDueLayoutVisible);
                        var policyCard = new PolicyCard
                        {
                            PolicyNumber = policy.PolicyNumber,
                            ProductClass = policy.ProductClass,
                            IsPaymentDueLayoutVisible = isPaymentDueLayoutVisible,
                            IsPolicyFullyPaid = isPaidUp,
                            CardColor = Microsoft.Maui.Graphics.Color.FromArgb(cardColor),
                            NextPaymentDueColor = Microsoft.Maui.Graphics.Color.FromArgb(nextPaymentDueColor)
                        };
                        // SetAccessibility reads ValueHeader1/2 and Value1/2, so it must come
                        // after SetValueHeaders.
                        SetValueHeaders(policy, isAnnuity, isVariableAnnuity, policyCard, accumulatedCashValue, deathBenefit, isTermLife);
                        SetPayments(isAnnuity, isVariableAnnuity, nextPaymentDate, contributionDate, date, contributionDue, nextPaymentDue, contributionDateText, nextPaymentDateText, policyCard);
                        SetAccessibility(policyCard);
                        policyCardList.Add(policyCard);
                    }
                }

                // A successful run returns a new list built from group filters over these cards,
                // not the list filled above.
                return GetOrderedPolicyCardList(policyCardList).ToList();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return policyCardList;
        }
        /// <summary>
        /// Checks if Policy is inactive
        /// </summary>
        /// <param name="policy">Customer's policy</param>
        /// <returns>bool</returns>
        private static bool IsInActivePolicy(Policy policy)
        {
            // Any one of the three flags is enough; GetPolicyDetailsScreenTabList applies the same
            // test to limit such policies to the summary tab.
            return policy.IsInactive || policy.IsNoInfo || policy.IsRestricted;
        }

        /// <summary>
        /// Generates policy card
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>PolicyCard</returns>
        private static PolicyCard GenerateInactivePolicyCard(Policy policy)
        {
            // Contact info shows for inactive or no-info policies; a policy that is only
            // restricted gets a card without it.
            return new PolicyCard
            {
                PolicyNumber = policy.PolicyNumber,
                ProductClass = policy.ProductClass,
                IsInactivePolicy = true,
                IsContactInfoVisible = policy.IsInactive || policy.IsNoInfo,
            };
        }

        /// <summary>
        /// Fetches payments details under prcessing state
        /// </summary>
        /// <returns>List<PolicyTransaction></returns>
        private async Task<List<PolicyTransaction>> GetPaymentsUnderProcessing()
        {
            // Passes false to FetchBankMasterDetails; a failed fetch or a missing result yields
            // null rather than an empty list.
            var bankResponse = await PaymentManagerHandler.FetchBankMasterDetails(false);
            if (!bankResponse.IsSuccess || bankResponse.Result == null)
            {
                return null;
            }
            return PaymentManagerHandler.GetPaymentsUnderProcessing(bankResponse.Result);
        }


        /// <summary>
        /// Generates policy card
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="paymentsUnderProcessing">paymentsUnderProcessing</param>
        /// <returns>PolicyCard</returns>
        private static PolicyCard GenerateLapsedPolicyCard(Policy policy, List<PolicyTransaction> paymentsUnderProcessing)
        {
            // Processing is flagged when a pending transaction has this policy's number and
            // BankPaymentType 'OTP'.
            var isPaymentProcessing = paymentsUnderProcessing.HasValidItem(true) && paymentsUnderProcessing.Any(
                                            item => item.PolicyNumber == policy.PolicyNumber && item.BankPaymentType == "OTP");
            return new PolicyCard
            {
                PolicyNumber = policy.PolicyNumber,
                ProductClass = policy.ProductClass,
                IsWithinReinstatementPeriod = true,
                IsPaymentProcessing = isPaymentProcessing
            };
        }

        /// <summary>
        /// Sets the card colors for annuity and universal life policies
        /// </summary>
        /// <param name="cardColor">cardColor</param>
        /// <param name="nextPaymentDueColor">nextPaymentDueColor</param>
        private static void SetCardAndNextPaymentDueColor(bool isAnnuity, bool isVariableAnnuity, bool isUniversalLife, bool isVariableUniversalLife, bool isIndexUniversalLife, ref string cardColor, ref string nextPaymentDueColor)
        {
            // Sets the same color pair that GetCardAndNextPaymentDueColor uses for NotDue and
            // Upcoming, so these cards sort into the current group.
            if (isAnnuity || isVariableAnnuity || isUniversalLife || isVariableUniversalLife || isIndexUniversalLife)
            {
                cardColor = "#3D9B35";
                nextPaymentDueColor = "#3F403C";
            }
        }

        /// <summary>
        /// Check if policy is whole life based on system and policy type
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>bool</returns>
        private static bool GetIsWholeLife(Policy policy)
        {
            // Only INS policies count as whole life here. ToUpper lets a lower-case system code
            // match, but SystemCode must not be null.
            return policy.SystemCode.ToUpper() == SystemCode.INS && policy.IsWholeLife;
        }

        /// <summary>
        /// Provides the data for net due payment details
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="isWholeLife">isWholeLife</param>
        /// <param name="nextPaymentDue">nextPaymentDue</param>
        /// <param name="nextPaymentDateText">nextPaymentDateText</param>
        private static void GetPaymentDueAndDateText(Policy policy, bool isWholeLife, ref string nextPaymentDue, ref string nextPaymentDateText)
        {
            // Applies only when isWholeLife is true and PaymentType, trimmed, is not 'EFT';
            // otherwise both ref values pass through unchanged.
            if (IsLifeAndNonEFTPayment(policy, isWholeLife))
            {
                nextPaymentDue = policy.NetDue.ToAmountFormat();
                nextPaymentDateText = "Net Due by ";
            }
        }

        /// <summary>
        /// Provides the data for term life payment details
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="isTermLife">isTermLife</param>
        /// <param name="nextPaymentDateText">nextPaymentDateText</param>
        private static string GetNextPaymentDateText(Policy policy, bool isTermLife, string nextPaymentDateText)
        {
            // isTermLife is passed as the isLife argument, so only term life policies not paying
            // by EFT get the 'Premium Due' label.
            if (IsLifeAndNonEFTPayment(policy, isTermLife))
            {
                nextPaymentDateText = "Premium Due";
            }
            return nextPaymentDateText;
        }

        /// <summary>
        /// Provides the data for ufe payment details
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="isTermLife">isTermLife</param>
        /// <param name="isUniversalLife">isUniversalLife</param>
        /// <param name="isVariableUniversalLife">isVariableUniversalLife</param>
        /// <param name="isIndexUniversalLife">isIndexUniversalLife</param>
        /// <param name="isWholeLife">isWholeLife</param>
        private static string GetNextPaymentDateText(Policy policy, bool isTermLife, bool isUniversalLife, bool isVariableUniversalLife, bool isIndexUniversalLife, bool isWholeLife)
        {
            // Products that pass none of the five life flags keep this default label.
            string nextPaymentDateText = "Scheduled payment date ";
            if (IsLife(isTermLife, isUniversalLife, isVariableUniversalLife, isIndexUniversalLife, isWholeLife))
            {
                // PaymentType is trimmed and upper-cased, so ' eft' counts as EFT; a null
                // PaymentType gives 'Planned Premium'.
                nextPaymentDateText = policy.PaymentType?.Trim().ToUpper() == "EFT" ? "Next auto-payment" : "Planned Premium";
            }
            return nextPaymentDateText;
        }

        /// <summary>
        /// Check if policy is life
        /// </summary>
        /// <param name="isTermLife">isTermLife</param>
        /// <param name="isUniversalLife">isUniversalLife</param>
        /// <param name="isVariableUniversalLife">isVariableUniversalLife</param>
        /// <param name="isIndexUniversalLife">isIndexUniversalLife</param>
        /// <param name="isWholeLife">isWholeLife</param>
        /// <returns>bool</returns>
        private static bool IsLife(bool isTermLife, bool isUniversalLife, bool isVariableUniversalLife, bool isIndexUniversalLife, bool isWholeLife)
        {
            return isVariableUniversalLife || isUniversalLife || isIndexUniversalLife || isTermLife || isWholeLife;
        }

        /// <summary>
        /// Get the next payment date and contributions
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="isAnnuity">isAnnuity</param>
        /// <param name="isVariableAnnuity">isVariableAnnuity</param>
        /// <param name="nextPaymentDate">nextPaymentDate</param>
        /// <param name="contributionDate">contributionDate</param>
        /// <param name="paymentDate">paymentDate</param>
        private static void GetPaymentDates(Policy policy, bool isAnnuity, bool isVariableAnnuity, out string nextPaymentDate, out string contributionDate, out string paymentDate)
        {
            nextPaymentDate = GetNextPaymentDate(policy);
            string lastContributionDate = GetLastContributionDate(policy, nextPaymentDate);
            // In these two lines PaymentType must equal 'EFT' exactly, without the trimming done
            // in IsLifeAndNonEFTPayment. EFT policies use the next date for both outputs.
            // Otherwise contributionDate is the last contribution date, and paymentDate is the
            // last contribution date only for annuities.
            contributionDate = policy.PaymentType == "EFT" ? nextPaymentDate : lastContributionDate;
            paymentDate = policy.PaymentType == "EFT" || !(isAnnuity || isVariableAnnuity) ? nextPaymentDate : lastContributionDate;
        }

        /// <summary>
        /// Gets the last contribution date
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="nextPaymentDate">nextPaymentDate</param>
        /// <returns>string</returns>
        private static string GetLastContributionDate(Policy policy, string nextPaymentDate)
        {
            // VTG policies reuse the next payment date as their last contribution date; other
            // systems format LastPremiumDate.
            return policy.SystemCode == SystemCode.VTG ? nextPaymentDate : policy.LastPremiumDate.ToDateFormat();
        }

        /// <summary>
        /// Gets the next payment date
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>string</returns>
        private static string GetNextPaymentDate(Policy policy)
        {
            // A null or empty NextScheduledPaymentDate falls back to NextPaymentDate before
            // formatting.
            return (string.IsNullOrEmpty(policy.NextScheduledPaymentDate) ? policy.NextPaymentDate : policy.NextScheduledPaymentDate).ToDateFormat();
        }

        /// <summary>
        /// Return the card color based on premium due date
        /// </summary>
        /// <param name="cardColor">cardColor</param>
        /// <param name="nextPaymentDueColor">nextPaymentDueColor</param>
        /// <param name="premiumDueClass">premiumDueClass</param>
        private static void GetCardAndNextPaymentDueColor(ref string cardColor, ref string nextPaymentDueColor, PremiumDue premiumDueClass)
        {
            // NotDue and Upcoming share one color pair, and Overdue sets both colors to one value.
            // Maturity changes only cardColor and leaves nextPaymentDueColor as passed in, which
            // from GetPolicyCards is an empty string.
            switch (premiumDueClass)
            {
                case PremiumDue.NotDue:
                case PremiumDue.Upcoming:
                    cardColor = "#3D9B35";
                    nextPaymentDueColor = "#3F403C";
                    break;
                case PremiumDue.Overdue:
                    cardColor = nextPaymentDueColor = "#D0021B";
                    break;
                case PremiumDue.Maturity:
                    cardColor = "#CBCFD4";
                    break;
            }
        }

        /// <summary>
        /// Updates the policy card values with date, payment headers
        /// </summary>
        /// <param name="isAnnuity">isAnnuity</param>
        /// <param name="isVariableAnnuity">isVariableAnnuity</param>
        /// <param name="nextPaymentDate">nextPaymentDate</param>
        /// <param name="contributionDate">contributionDate</param>
        /// <param name="date">date</param>
        /// <param name="contributionDue">contributionDue</param>
        /// <param name="nextPaymentDue">nextPaymentDue</param>
        /// <param name="contributionDateText">contributionDateText</param>
        /// <param name="nextPaymentDateText">nextPaymentDateText</param>
        /// <param name="policyCard">policyCard</param>
        private static void SetPayments(bool isAnnuity, bool isVariableAnnuity, string nextPaymentDate, string contributionDate, DateTime date, string contributionDue, string nextPaymentDue, string contributionDateText, string nextPaymentDateText, PolicyCard policyCard)
        {
            // DateTime.MinValue marks a missing payment date. Mapping it to MaxValue sorts such
            // cards after dated ones when overdue cards are ordered by PaymentDate.
            policyCard.PaymentDate = date != DateTime.MinValue ? date : DateTime.MaxValue;
            // Annuity and variable annuity cards show the contribution text and date. The amount
            // switches to contributionDue only for isAnnuity, so variable annuities show
            // nextPaymentDue.
            policyCard.NextPaymentDueText = isAnnuity || isVariableAnnuity ? contributionDateText : nextPaymentDateText;
            policyCard.NextPaymentDueDate = isAnnuity || isVariableAnnuity ? contributionDate : nextPaymentDate;
            policyCard.NextPaymentDue = isAnnuity ? contributionDue : nextPaymentDue;
        }

        /// <summary>
        /// Updates the policy card values with value header
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="isAnnuity">isAnnuity</param>
        /// <param name="isVariableAnnuity">isVariableAnnuity</param>
        /// <param name="policyCard">policyCard</param>
        /// <param name="accumulatedCashValue">accumulatedCashValue</param>
        /// <param name="deathBenefit">deathBenefit</param>
        /// <param name="isTermLife">isTermLife</param>
        private static void SetValueHeaders(Policy policy, bool isAnnuity, bool isVariableAnnuity, PolicyCard policyCard, string accumulatedCashValue, string deathBenefit, bool isTermLife)
        {
            // Annuities show the accumulated cash value as 'Total Balance'; every other product
            // shows the net death benefit.
            policyCard.ValueHeader1 = isAnnuity || isVariableAnnuity ? "Total Balance" : "Death Benefit";
            policyCard.Value1 = isAnnuity || isVariableAnnuity ? accumulatedCashValue : deathBenefit;
            policyCard.ValueHeader2 = "Surrender Value";
            policyCard.Value2 = policy.CashValue.ToAmountFormat();
            // The surrender value is hidden for term life and for a cash value of exactly 0.
            policyCard.IsValue2Visible = !isTermLife && !(policy.CashValue == 0);
            policyCard.IsAnnuity = isAnnuity || isVariableAnnuity;
        }

        /// <summary>
        /// Get next contribution date text for LSW
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <returns>string</returns>
        private static string GetContributionDateText(Policy policy)
        {
            // Exact comparison: any PaymentType other than 'EFT', including null or a padded
            // 'EFT', gives the last-contribution label.
            return policy.PaymentType == "EFT" ? "Next contribution " : "Last Contribution ";
        }

        /// <summary>
        /// Check if the policy has None - EFT payment type 
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="isLife">isLife</param>
        /// <returns>bool</returns>
        private static bool IsLifeAndNonEFTPayment(Policy policy, bool isLife)
        {
            // Returns false whenever isLife is false. Otherwise a null PaymentType returns true,
            // because null?.Trim() is null and differs from 'EFT'.
            if (isLife)
            {
                return policy.PaymentType?.Trim() != "EFT";
            }
            return false;
        }

        /// <summary>
        /// Order the policy cards such that - Card with Upcoming due payment date or in reinstatment period comes first,
        /// Card with overdue payment date comes second <- overdue date will be order by ascending order,
        /// Card with fully paid up comes third, Card with in-active policy comes last
        /// </summary>
        /// <param name="policyCardList">List of policy card</param>
        /// <returns>List of policy card</returns>
        private static List<PolicyCard> GetOrderedPolicyCardList(List<PolicyCard> policyCardList)
        {
            // Builds the result group by group. Cards keep their input order within a group,
            // except overdue cards, which are sorted by PaymentDate ascending.
            List<PolicyCard> newPolicyCardList = new List<PolicyCard>();

            // Reinstatement cards come first; GenerateLapsedPolicyCard is where
            // IsWithinReinstatementPeriod is set to true.
            var reinstatementCards = policyCardList.Where(p => p.IsWithinReinstatementPeriod);
            if (reinstatementCards.HasValidItem(false))
            {
                newPolicyCardList.AddRange(reinstatementCards);
            }

            // Groups are found by comparing CardColor.ToHex() with the literal used when the card
            // was colored; the ?. makes a null CardColor match no color group.
            var overdueCards = policyCardList.Where(p => p.CardColor?.ToHex() == "#D0021B");
            if (overdueCards.HasValidItem(false))
            {
                // Example: an overdue card due 20 days ago sorts before one due 3 days ago, and
                // cards whose PaymentDate was set to MaxValue go last.
                newPolicyCardList.AddRange(overdueCards.OrderBy(item => item.PaymentDate));
            }

            // Cards marked inactive are excluded even if they carry the current color, so inactive
            // cards appear only in the last group.
            var currentCards = policyCardList.Where(p => p.CardColor?.ToHex() == "#3D9B35" && !p.IsInactivePolicy);
            if (currentCards.HasValidItem(false))
            {
                newPolicyCardList.AddRange(currentCards);
            }

            var inactiveCards = policyCardList.Where(p => p.IsInactivePolicy);

            if (inactiveCards.HasValidItem(false))
            {
                newPolicyCardList.AddRange(inactiveCards);
            }
            return newPolicyCardList;
        }

        /// <summary>
        /// Accessibility value for screenreader to read the card information
        /// </summary>
        /// <param name="policyCard">Current Policy card</param>
        private static void SetAccessibility(PolicyCard policyCard)
        {
            // Screen readers get header and value joined as 'Header, Value'; an empty header or
            // value still leaves the comma.
            policyCard.AccessibilityValueHeader1 = policyCard.ValueHeader1 + ", " + policyCard.Value1;
            policyCard.AccessibilityValueHeader2 = policyCard.ValueHeader2 + ", " + policyCard.Value2;
        }

        /// <summary>
        /// Get's if the policy is paidup and the visibility of payment due layout
        /// </summary>
        /// <param name="policy">Current policy</param>
        /// <param name="nextPaymentDate">Next payment date</param>
        /// <param name="contributionDue">Contribution Due</param>
        /// <param name="nextPaymentDue">Next payment due</param>
        /// <param name="isPaidUp">Is Policy paidup</param>
        /// <param name="isPaymentDueLayoutVisible">Is payment due layout visible</param>
        private void GetPaidUpAndPaymentDueLayoutVisibility(Policy policy, string nextPaymentDate, string contributionDue, string nextPaymentDue, out bool isPaidUp, out bool isPaymentDueLayoutVisible)
        {
            // Paid up is read from the formatted next payment date matching 'PAID UP' or
            // '99999999' exactly.
            isPaidUp = nextPaymentDate == "PAID UP" || nextPaymentDate == "99999999";
            // The layout starts visible unless the policy is paid up, IsSPDAnnuity is set or
            // IsExcessPremiumProduct is true.
            isPaymentDueLayoutVisible = !(isPaidUp || policy.IsSPDAnnuity || IsExcessPremiumProduct(policy));
            // A true result from IsPaymentDueLayoutVisible hides the layout; this step never turns
            // a hidden layout back on.
            if (IsPaymentDueLayoutVisible(nextPaymentDate, contributionDue, nextPaymentDue))
            {
                isPaymentDueLayoutVisible = false;
            }

        }

        /// <summary>
        /// Check if the payment due layout should be visible
        /// </summary>
        /// <param name="nextPaymentDate">Next payment date</param>
        /// <param name="contributionDue">Contribution Due</param>
        /// <param name="nextPaymentDue">Next payment due</param>
        /// <returns>bool</returns>
        private static bool IsPaymentDueLayoutVisible(string nextPaymentDate, string contributionDue, string nextPaymentDue)
        {
            // && binds tighter than ||. The result is true when either amount is '$0.00' and the
            // date is empty, or when the date is 'WAIVED' whatever the amounts. Example:
            // nextPaymentDue '$0.00' with an empty date gives true, but the same amount with any
            // non-empty date other than 'WAIVED' gives false.
            return (nextPaymentDue == "$0.00" || contributionDue == "$0.00") && nextPaymentDate == string.Empty || nextPaymentDate == "WAIVED";
        }
        #endregion

        #region Policy Details

        /// <summary>
        /// Fetch policy information
        /// </summary>
        /// <param name="policy">policy being viewed for policy details</param>
        /// <returns>PolicyDetails</returns>
        public async Task<ServiceResponse<PolicyDetails>> FetchPolicyInformation(Policy policy)
        {
            // Shared failure value for a null policy and for an empty service result; IsSuccess
            // stays at its default.
            var errorResponse = new ServiceResponse<PolicyDetails>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };
            if (policy == null)
            {
                return errorResponse;
            }

            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.GET_POLICY_DETAILS,
                RequestType = WebServiceRequestType.Get
            };

            // Values go into the query string exactly as held on the policy, with no encoding.
            var queryString = string.Format("policynumber={0}&inputproductCode={1}&inputcompanycode={2}&inputsystemcode={3}",
               policy.PolicyNumber, policy.ProductCode, policy.CompanyCode, policy.SystemCode);

            var requestParams = string.Format("customers/{0}/policies/v1?{1}", BusinessFacade.Instance.UserName, queryString);
            var serviceResponse = await InvokeWebService<PolicyInformation>(serviceInfo, requestParams);
            // Only the first entry of PolicyDetailsList is returned. When the list is missing or
            // empty, the generic message replaces whatever the service reported.
            if (serviceResponse.Result == null || serviceResponse.Result.PolicyDetailsList == null ||
                serviceResponse.Result.PolicyDetailsList.Count == 0)
            {
                return errorResponse;
            }
            return new ServiceResponse<PolicyDetails>
            {
                IsSuccess = true,
                Result = serviceResponse.Result.PolicyDetailsList[0]
            };
        }

        /// <summary>
        /// Method to get policy details screen tabs list
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <returns>tab list</returns>
        public async Task<List<string>> GetPolicyDetailsScreenTabList(Policy policy)
        {
            try
            {
                // Inactive, no-info and restricted policies get only the summary tab, matching the
                // bare card built for them.
                if (policy.IsInactive || policy.IsNoInfo || policy.IsRestricted)
                {
                    return new List<string>(1) { "SUMMARY" };
                }

                // Copies the shared tab list so the removals below leave
                // CarouselTabs.PolicyDetailsTabList untouched.
                var headerList = new List<string>(CarouselTabs.PolicyDetailsTabList);
                // With no ProductClass the full list is returned without waiting for the policy
                // fetch.
                if (string.IsNullOrWhiteSpace(policy.ProductClass))
                {
                    return headerList;
                }

                // The removals read PolicyDetails, BeneficiaryDetails and allocation data, so the
                // pending policy fetch must finish first. An exception from that task lands in the
                // catch and yields an empty tab list.
                await WaitForPolicySerivce(policy);

                RemoveLoanTab(policy, headerList);
                RemoveAllocationTab(policy, headerList);
                RemovBeneficiaryTab(policy, headerList);

                return headerList;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Removes the beneficiary tab from the list if the beneficiary tab is not available for the policy
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <param name="tabList">Tab list</param>
        private static void RemovBeneficiaryTab(Policy policy, List<string> tabList)
        {
            // The beneficiaries tab stays only when BusinessValidationFlag, trimmed and
            // upper-cased, equals Constants.Y and beneficiary details exist.
            if (policy.BusinessValidationFlag?.Trim().ToUpper() != Constants.Y || !policy.BeneficiaryDetails.HasValidItem(false))
            {
                tabList.Remove("BENEFICIARIES");
            }
        }

        /// <summary>
        /// Removes the allocation tab from the list if the allocation tab is not available for the policy
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <param name="tabList">Tab list</param>
        private void RemoveAllocationTab(Policy policy, List<string> tabList)
        {
            if (!FundAllocationsHandler.HasAllocations(policy))
            {
                tabList.Remove("ALLOCATIONS");
            }
        }

        /// <summary>
        /// Removes the loan tab from the list if the loan tab is not available for the policy
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <param name="tabList">Tab list</param>
        private static void RemoveLoanTab(Policy policy, List<string> tabList)
        {
            // Term life, IsFlexiblePremiumAnnuity and IsSPDAnnuity policies lose the loan tab
            // outright. Other annuities lose it only when LoanAllowedIndicator is Constants.N, so
            // an annuity with no PolicyDetails keeps it.
            if (policy.IsTermLife || policy.IsFlexiblePremiumAnnuity || policy.IsSPDAnnuity
                || (policy.IsAnnuity && policy.PolicyDetails?.LoanAllowedIndicator?.ToUpper() == Constants.N))
            {
                tabList.Remove("LOAN");
            }
        }

        /// <summary>
        /// Waits for policy to be fetched for the policy service
        /// </summary>
        /// <param name="policy">policy</param>
        private static async Task WaitForPolicySerivce(Policy policy)
        {
            // BusinessFacade.Instance.PolicyTasks maps policy numbers to their fetch tasks; no
            // entry, or a finished task, means no wait.
            var policyTask = BusinessFacade.Instance.PolicyTasks.GetValueOrDefault(policy.PolicyNumber);
            if (policyTask != null && !policyTask.IsCompleted)
            {
                // Task.Run moves the blocking Wait onto a pool thread so the caller awaits instead
                // of blocking; Wait rethrows a faulted task's error.
                await Task.Run(policyTask.Wait);
            }
        }

        /// <summary>
        /// Method to get premium due class
        /// </summary>
        /// <param name="premiumDueDate">premium due date</param>
        /// <returns>PremiumDue</returns>
        private PremiumDue GetPremiumDueClass(string premiumDueDate, string policyMaturityDate)
        {
            try
            {
                // A blank due date, or one equal to '00000000', gives NotDue.
                if (string.IsNullOrWhiteSpace(premiumDueDate) || premiumDueDate == "00000000")
                {
                    return PremiumDue.NotDue;
                }

                // Paid-up and waived markers also give NotDue, and they are checked before the
                // maturity test.
                if (IsPaidUpOrWaived(premiumDueDate))
                {
                    return PremiumDue.NotDue;
                }

                // Maturity is checked before the due window, so a matured policy is Maturity even
                // with an overdue premium. ParseExact needs exactly yyyyMMdd; any other format is
                // logged and yields NotDue.
                if (IsNonEmptyMaturityDate(policyMaturityDate))
                {
                    var maturityDate = DateTime.ParseExact(policyMaturityDate, "yyyyMMdd", null);
                    if (maturityDate.Date < DateTime.Today)
                    {
                        return PremiumDue.Maturity;
                    }
                }

                // paymentDueDays is today minus the due date. Values from -14 to 0 are Upcoming,
                // positive values are Overdue, and anything below -14 falls through to NotDue.
                // Example: due in 10 days gives -10, Upcoming; due in 20 days gives -20, NotDue;
                // due yesterday gives 1, Overdue.
                var paymentDueDays = GetPaymentDueDays(premiumDueDate);
                if (paymentDueDays >= -14)
                {
                    return paymentDueDays > 0 ? PremiumDue.Overdue : PremiumDue.Upcoming;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return PremiumDue.NotDue;
        }

        /// <summary>
        /// Check if maturity date is not empty
        /// </summary>
        /// <param name="policyMaturityDate">Policy Maturity Date</param>
        /// <returns>Not empty status</returns>
        private static bool IsNonEmptyMaturityDate(string policyMaturityDate)
        {
            // '00000000' counts as no maturity date, the same as blank.
            return !string.IsNullOrWhiteSpace(policyMaturityDate) && policyMaturityDate != "00000000";
        }

        /// <summary>
        /// Check if policy is paid up or waived
        /// </summary>
        /// <param name="premiumDueDate">premiumDueDate</param>
        /// <returns>PaidUpOrWaived</returns>
        private static bool IsPaidUpOrWaived(string premiumDueDate)
        {
            // Only the PAID UP and WAIVED tests trim and upper-case; '99999999' must match
            // exactly.
            return premiumDueDate.Trim().ToUpper() == "PAID UP" || premiumDueDate == "99999999" ||
                premiumDueDate.Trim().ToUpper() == "WAIVED";
        }

        /// <summary>
        /// Method to get payment due days
        /// </summary>
        /// <param name="premiumDueDate">premium due date</param>
        /// <returns>int</returns>
        public int GetPaymentDueDays(string premiumDueDate)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(premiumDueDate) || premiumDueDate == "00000000")
                {
                    return 0;
                }

                if (premiumDueDate.Trim().ToUpper() == "PAID UP" || premiumDueDate == "99999999" ||
                    premiumDueDate.Trim().ToUpper() == "WAIVED")
                {
                    return 0;
                }

                var dueDate = premiumDueDate.ToDate();
                // DateTime.Today has no time part. The result is positive for past due dates and
                // negative for future ones. Blank input and markers return 0 above;
                // GetPremiumDueClass filters those cases out before calling, because 0 would read
                // as Upcoming.
                return (DateTime.Today - dueDate).Days;
            }
            catch (Exception ex)
            {
                // Any exception while parsing is logged and reported as 0 days.
                Logger.LogError(ex);
            }

            return 0;
        }

        /// <summary>
        /// Gets new business policy status
        /// </summary>
        /// <param name="nbPolicyStatusRequest">Request containing masked policy numbers</param>
        /// <returns>Response containing new business policy status</returns>
        public async Task<ServiceResponse<List<NewBusinessPolicyStatus>>> GetNBPolicyStatusList(NewBusinessPolicyStatusRequest nbPolicyStatusRequest)
        {
            var errorResponse = new ServiceResponse<List<NewBusinessPolicyStatus>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var serviceInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.GET_NB_POLICY_STATUS,
                    RequestType = WebServiceRequestType.Post
                };
                // The service response is returned unchanged, success or not; only an exception
                // produces the generic error.
                var response = await InvokeWebService<List<NewBusinessPolicyStatus>>(serviceInfo,
                   "customers/policies/newbusinesspolicystatus", nbPolicyStatusRequest);
                return response;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Gets projections data for a policy
        /// </summary>
        /// <param name="projectionsRequest">projectionsRequest</param>
        /// <returns>Projections data</returns>
        public async Task<ServiceResponse<ProjectionsResponse>> GetProjectionsData(ProjectionsRequest projectionsRequest)
        {
            var errorResponse = new ServiceResponse<ProjectionsResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };
            try
            {
                // A failed fetch is returned as is, keeping the service's own message.
                var response = await FetchProjectionsInformation(projectionsRequest);
                if (!response.IsSuccess || response.Result == null)
                {
                    return response;
                }
                var projections = response.Result;
                // Any blank income, or any age or income that fails decimal.TryParse, ends in the
                // generic error. The ages are only validated here and are not used as numbers.
                if (NullCheckForIncomes(projections)) return errorResponse;
                if (CheckIncomes(projections, out decimal income1, out decimal income2,
                    out decimal income3, out decimal income4)) return errorResponse;
                // The income strings are overwritten with formatted amounts, so the fetched
                // response object is changed in place.
                projections.IncomeAtAge1 = income1.ToAmountFormat(false);
                projections.IncomeAtAge2 = income2.ToAmountFormat(false);
                projections.IncomeAtAge3 = income3.ToAmountFormat(false);
                projections.IncomeAtAge4 = income4.ToAmountFormat(false);
                var maxIncome = Math.Max(income1, Math.Max(income2, Math.Max(income3, income4)));
                // Guards CalculateBarHeight against dividing by zero when all four incomes are 0.
                if (maxIncome == 0) return errorResponse;
                // Bars scale so the largest income is 120 high. Example: incomes 1000, 2000, 4000
                // and 3000 give max 4000 and heights 30, 60, 120 and 90.
                projections.BarHeightAge1 = CalculateBarHeight(income1, maxIncome);
                projections.BarHeightAge2 = CalculateBarHeight(income2, maxIncome);
                projections.BarHeightAge3 = CalculateBarHeight(income3, maxIncome);
                projections.BarHeightAge4 = CalculateBarHeight(income4, maxIncome);
                SetIncomeFontAndColor(projections);
                return new ServiceResponse<ProjectionsResponse>
                {
                    IsSuccess = true,
                    Result = projections
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Sets income font and color for projections
        /// </summary>
        /// <param name="projections">projections</param>
        private static void SetIncomeFontAndColor(ProjectionsResponse projections)
        {
            // RetirementAge.ToString() must equal an age string exactly, so '65' matches but
            // '65.0' or ' 65' does not. The else-if chain highlights only the first matching age.
            var retirementAge = projections.RetirementAge.ToString();
            if (retirementAge == projections.Age1)
            {
                projections.IncomeFontAge1 = FontAttributes.Bold;
                projections.IncomeColorAge1 = Color.FromArgb("#E07424");
            }
            else if (retirementAge == projections.Age2)
            {
                projections.IncomeFontAge2 = FontAttributes.Bold;
                projections.IncomeColorAge2 = Color.FromArgb("#E07424");
            }
            else if (retirementAge == projections.Age3)
            {
                projections.IncomeFontAge3 = FontAttributes.Bold;
                projections.IncomeColorAge3 = Color.FromArgb("#E07424");
            }
            else if (retirementAge == projections.Age4)
            {
                projections.IncomeFontAge4 = FontAttributes.Bold;
                projections.IncomeColorAge4 = Color.FromArgb("#E07424");
            }
        }

        /// <summary>
        /// Calculates bar height for projections graph
        /// </summary>
        /// <param name="income">income</param>
        /// <param name="maxIncome">maxIncome</param>
        /// <returns>double</returns>
        private static double CalculateBarHeight(decimal income, decimal maxIncome)
        {
            // The division and scaling stay in decimal, with one cast to double at the end; an
            // income equal to maxIncome gives exactly 120.
            return (double)(income / maxIncome * 120);
        }

        /// <summary>
        /// Checks null for incomes
        /// </summary>
        /// <param name="projections">projections</param>
        /// <returns>bool</returns>
        private static bool NullCheckForIncomes(ProjectionsResponse projections)
        {
            return string.IsNullOrWhiteSpace(projections.IncomeAtAge1) ||
                        string.IsNullOrWhiteSpace(projections.IncomeAtAge2) ||
                        string.IsNullOrWhiteSpace(projections.IncomeAtAge3) ||
                        string.IsNullOrWhiteSpace(projections.IncomeAtAge4);
        }

        /// <summary>
        /// Checks if the income is valid
        /// </summary>
        /// <param name="projections">projections</param>
        /// <param name="income1">income1</param>
        /// <param name="income2">income2</param>
        /// <param name="income3">income3</param>
        /// <param name="income4">income4</param>
        /// <returns>bool</returns>
        private static bool CheckIncomes(ProjectionsResponse projections,
            out decimal income1, out decimal income2, out decimal income3, out decimal income4)
        {
            // All outs are set to 0 first because || stops at the first failed parse and leaves
            // later TryParse calls unrun. The method returns true on failure, which the caller
            // treats as an error.
            income4 = income3 = income2 = income1 = 0m;
            return !decimal.TryParse(projections.Age1, out _) ||
                    !decimal.TryParse(projections.Age2, out _) ||
                    !decimal.TryParse(projections.Age3, out _) ||
                    !decimal.TryParse(projections.Age4, out _) ||
                    !decimal.TryParse(projections.IncomeAtAge1, out income1) ||
                    !decimal.TryParse(projections.IncomeAtAge2, out income2) ||
                    !decimal.TryParse(projections.IncomeAtAge3, out income3) ||
                    !decimal.TryParse(projections.IncomeAtAge4, out income4);
        }

        /// <summary>
        /// Fetch policy projections
        /// </summary>
        /// <param name="projectionsRequest">Projections request</param>
        /// <returns>ProjectionsResponse</returns>
        private async Task<ServiceResponse<ProjectionsResponse>> FetchProjectionsInformation(ProjectionsRequest projectionsRequest)
        {
            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.GET_POLICY_PROPOSED_PROJECTIONS,
                RequestType = WebServiceRequestType.Post
            };

            // The projection request is posted under the signed-in user name from
            // BusinessFacade.Instance.UserName.
            var requestParams = string.Format("customers/{0}/policies/projections/v1", BusinessFacade.Instance.UserName);
            return await InvokeWebService<ProjectionsResponse>(serviceInfo, requestParams, projectionsRequest);
        }


        /// <summary>
        /// Gets coverage details
        /// </summary>
        /// <param name="currentPolicy">Current policy</param>
        /// <returns>Consolidated Info</returns>
        public DetailsViewInfo GetCoverageDetails(Policy currentPolicy)
        {
            try
            {
                // Each section is built on its own. GetCoverageInfo, GetPolicyOwnerInfo and
                // GetAdditionalBenefitsInfo return null on their own errors. An exception from
                // GetPolicyInfo, GetVaraibleProductFeatures or GetRiderDetailInfo drops the whole
                // result to an empty DetailsViewInfo.
                var coverage = GetCoverageInfo(currentPolicy);
                var policyInfo = GetPolicyInfo(currentPolicy);
                var ownerInfo = GetPolicyOwnerInfo(currentPolicy);
                var additionalBenefit = GetAdditionalBenefitsInfo(currentPolicy);
                var productFeatures = GetVaraibleProductFeatures(currentPolicy.PolicyDetails);
                var riderDetailInfo = GetRiderDetailInfo(currentPolicy.PolicyDetails);
                return new DetailsViewInfo
                {
                    CoverageInfo = coverage,
                    PolicyInfo = policyInfo,
                    PolicyOwnerInfo = ownerInfo,
                    AdditionalBenefitsInfo = additionalBenefit,
                    VaraibleProductFeaturesInfo = productFeatures,
                    RiderDetailInfo = riderDetailInfo
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new DetailsViewInfo();
            }
        }

        /// <summary>
        /// Gets coverage info
        /// </summary>
        /// <param name="currentPolicy">currentPolicy</param>
        /// <returns>Coverage</returns>
        private Coverage GetCoverageInfo(Policy currentPolicy)
        {
            try
            {
                var insuredList = GetInsuredList(currentPolicy);
                // With no PolicyDetails both values are null, and the coverage object is still
                // built.
                var deathBenifit = currentPolicy.PolicyDetails?.NetDeathBenefit.ToAmountFormat();
                var coverageEffectiveDate = currentPolicy.PolicyDetails?.CoverageEffectiveDate.ToDateFormat();
                var coverage = new Coverage
                {
                    InsuredList = insuredList,
                    DeathBenefit = deathBenifit,
                    CoverageEffectiveDate = coverageEffectiveDate
                };
                // The MEC fields apply to every product. Non-term policies return right after
                // this, without the term-only dates.
                UpdateMECLimitAndDate(currentPolicy, coverage);
                if (!currentPolicy.IsTermLife)
                {
                    return coverage;
                }
                var convertibleThrough = currentPolicy.PolicyDetails?.ConvertibleThrough.ToDateFormat();
                var isTermConversionVisible = false;
                if (!string.IsNullOrEmpty(convertibleThrough))
                {
                    // The conversion date shows only while it is strictly after today, so a date
                    // equal to today is hidden; an empty formatted date keeps it hidden as well.
                    isTermConversionVisible = convertibleThrough.ToDate() > DateTime.Today;
                }
                var endOfTerm = currentPolicy.EndOfTerm.ToDateFormat();
                var isEndOfTermVisible = false;
                if (!string.IsNullOrEmpty(endOfTerm))
                {
                    // The end of term follows the same rule: visible only for a date strictly
                    // after today.
                    isEndOfTermVisible = endOfTerm.ToDate() > DateTime.Today;
                }
                coverage.TermConversionDate = convertibleThrough;
                coverage.IsTermConversionDateVisible = isTermConversionVisible;
                coverage.EndOfTerm = endOfTerm;
                coverage.IsEndOfTermVisible = isEndOfTermVisible;
                return coverage;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Updates maximum tax free premium limit and date
        /// </summary>
        /// <param name="currentPolicy">Current policy</param>
        /// <param name="coverage">Coverage</param>
        private static void UpdateMECLimitAndDate(Policy currentPolicy, Coverage coverage)
        {
            // A null PolicyDetails makes the lifted comparison false, so nothing is set. The limit
            // must be above 0 and the date non-blank before all four fields are filled.
            if (currentPolicy.PolicyDetails?.MECAdditionalTaxFreePremiumLimit > 0)
            {
                if (!string.IsNullOrWhiteSpace(currentPolicy.PolicyDetails?.MECAddionaldate))
                {
                    coverage.IsMECLimitVisible = true;
                    coverage.MECLimit = currentPolicy.PolicyDetails?.MECAdditionalTaxFreePremiumLimit.ToAmountFormat();
                    coverage.MECLimitDate = currentPolicy.PolicyDetails?.MECAddionaldate.ToDateFormat();
                    coverage.TEFRAAdditionalPremiumLimit = currentPolicy.PolicyDetails.TEFRAAdditionalPremiumLimit.ToAmountFormat();
                }
            }
        }

        /// <summary>
        /// Gets policy info
        /// </summary>
        /// <param name="currentPolicy">currentPolicy</param>
        /// <returns>Policy</returns>
        private PolicyCoverageDetails GetPolicyInfo(Policy currentPolicy)
        {
            var isAnnuity = currentPolicy.IsAnnuity;
            // Plan type is shown only for annuities on LSWVTG or VTG. For those, PolicyDetails is
            // read without a null check, so it must be present.
            var planType = IsVAN14Or15Policy(currentPolicy.SystemCode) && isAnnuity ? currentPolicy.PolicyDetails.PlanType : string.Empty;
            // The effective date row is visible only for VTG annuities. InsuredList repeats the
            // GetInsuredList call that GetCoverageInfo also makes.
            var policyInfo = new PolicyCoverageDetails
            {
                ProductName = currentPolicy.ProductName,
                PolicyType = currentPolicy.ProductClass,
                PolicyNumber = currentPolicy.PolicyNumber,
                IsInsuredNameVisible = isAnnuity,
                InsuredNameLabel = isAnnuity ? "Annuitant Name" : "Insured Name",
                InsuredList = GetInsuredList(currentPolicy),
                ServicingAgent = currentPolicy.ServicingAgentName.ToPascalCase(),
                PlanType = planType,
                IsPlanTypeVisible = !string.IsNullOrEmpty(planType),
                IsEffectiveDateVisible = isAnnuity && currentPolicy.SystemCode.Trim().ToUpper() == SystemCode.VTG
            };
            // Without PolicyDetails the dated fields show '-' and the optional rows stay hidden.
            if (currentPolicy.PolicyDetails != null)
            {
                policyInfo.IssueDate = GetPolicyIssueDateForCoverageDetails(currentPolicy);
                policyInfo.EffectiveDate = GetCoverageEffectiveDate(currentPolicy);
                policyInfo.DividendOption = currentPolicy.PolicyDetails.DividentOption;
                policyInfo.RMDAmount = currentPolicy.PolicyDetails.RmdAmount.ToAmountFormat();
                policyInfo.IsRMDAmountVisible = IsRMDAmountVisible(currentPolicy);
                // ?. lets a null indicator pass; null compares unequal to 'Y' and keeps the row
                // hidden.
                policyInfo.IsFITProductInfoVisible = currentPolicy.PolicyDetails.BenefitResponsiveRiderIndicator?.ToUpper() == "Y";

            }
            else
            {
                policyInfo.IssueDate = "-";
                policyInfo.EffectiveDate = "-";
                policyInfo.DividendOption = string.Empty;
                policyInfo.RMDAmount = null;
                policyInfo.IsRMDAmountVisible = false;
                policyInfo.IsFITProductInfoVisible = false;
            }
            return policyInfo;
        }

        /// <summary>
        /// Check if the policy is VAN 14/15
        /// </summary>
        /// <param name="systemCode">systemCode</param>
        /// <returns>bool</returns>
        private static bool IsVAN14Or15Policy(string systemCode)
        {
            // Blank codes return false before Trim and ToUpper run.
            return !string.IsNullOrWhiteSpace(systemCode) && (systemCode.Trim().ToUpper() == SystemCode.LSWVTG ||
                                                                systemCode.Trim().ToUpper() == SystemCode.VTG);
        }

        /// <summary>
        /// Get Policy Issue Date
        /// </summary>
        /// <param name="currentPolicy">currentPolicy</param>
        /// <returns>Policy Issue Date</returns>
        private static string GetPolicyIssueDateForCoverageDetails(Policy currentPolicy)
        {
            // Only null or empty counts as blank here; a whitespace-only date is still passed to
            // ToDateFormat.
            if (string.IsNullOrEmpty(currentPolicy.PolicyDetails.PolicyIssueDate))
            {
                return "-";
            }
            return currentPolicy.PolicyDetails.PolicyIssueDate.ToDateFormat();
        }

        /// <summary>
        /// Gets the coverage effective date
        /// </summary>
        /// <param name="currentPolicy">currentPolicy</param>
        /// <returns>Gets coverage effective date</returns>
        private static string GetCoverageEffectiveDate(Policy currentPolicy)
        {
            if (string.IsNullOrEmpty(currentPolicy.PolicyDetails.CoverageEffectiveDate))
            {
                return "-";
            }
            return currentPolicy.PolicyDetails.CoverageEffectiveDate.ToDateFormat();
        }

        /// <summary>
        /// Check if the RMD Amount needs to be visible
        /// </summary>
        /// <param name="currentPolicy">Current Policy</param>
        /// <returns>bool</returns>
        private static bool IsRMDAmountVisible(Policy currentPolicy)
        {
            // All four conditions must hold. RmdFlag is upper-cased without a null check, but &&
            // reaches it only after the first three pass.
            return (currentPolicy.SystemCode.Trim().ToUpper() == SystemCode.LSWVTG &&
                                currentPolicy.PolicyDetails.PlanType != null &&
                                currentPolicy.PolicyDetails.RmdAmount > 0 &&
                                currentPolicy.PolicyDetails.RmdFlag.ToUpper() == Constants.Y);
        }

        /// <summary>
        /// Gets insured list for policy
        /// </summary>
        /// <param name="currentPolicy">current policy </param>
        /// <returns>List of string</returns>
        private static List<string> GetInsuredList(Policy currentPolicy)
        {
            var list = new List<string>();

            // With no insured parties the loop is skipped, and the customer name is used in place
            // of the empty list.
            if (!currentPolicy.Insured.HasValidItem(false))
            {
                return list;
            }
            foreach (var insured in currentPolicy.Insured)
            {
                var fullName = Helpers.GetPartyFullName(insured, true);

                list.Add(fullName);

                // Only for 'VARIABLE UNIVERSAL LIFE', after trimming and upper-casing, does the
                // loop continue past the first insured and add every one. Any other class stops
                // after one name.
                if (string.IsNullOrWhiteSpace(currentPolicy.ProductClass) || currentPolicy.ProductClass.Trim().ToUpper() != "VARIABLE UNIVERSAL LIFE")
                {
                    break;
                }

                if (currentPolicy.ProductClass.Trim().ToUpper() == "SURVIVORSHIP UNIVERSAL LIFE")
                {
                    break;
                }

            }
            // The list is empty here only when Insured has no valid items; the current customer's
            // first name is then used instead.
            if (list.Count < 1)
            {
                list.Add(BusinessFacade.Instance.CurrentCustomer.FirstName.ToPascalCase());
            }
            return list;

        }

        /// <summary>
        /// Gets the policy owner info
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>PolicyOwnerInfo</returns>
        private PolicyOwnerDetails GetPolicyOwnerInfo(Policy policy)
        {
            try
            {
                // The owner comes from GetPolicyOwner's fallbacks, so it may be a Party built from
                // the signed-in customer rather than one of the policy's parties.
                var owner = GetPolicyOwner(policy);
                var ownerName = Helpers.GetPartyFullName(owner, true);
                var jointOwnerList = GetJointOwnersList(policy);
                // The label is plural when two or more joint owners follow the primary owner.
                var jointOwnersLabel = jointOwnerList.Count > 1 ? "Joint Owners" : "Joint Owner";
                var addressInfo = GetPartyAddress(owner);
                var addressLine1 = FormatAddress(addressInfo.AddressLine1).Trim();
                var addressCityStateZip = $"{FormatAddress(addressInfo.City)}{FormatAddress(addressInfo.State)}{FormatAddress(addressInfo.ZipCode).Trim().TrimEnd(',')}";
                // Each contact field defaults to '-' when the owner has no contact of that kind.
                var email = "-";
                var mobile = "-";
                var dayPhone = "-";
                var evePhone = "-";
                // Contacts are scanned in order, and a later contact of the same kind overwrites
                // an earlier one; unknown types are ignored. A null Contacts list throws, and the
                // method returns null from the catch.
                foreach (var contact in owner.Contacts)
                {
                    if (IsHomeEmail(contact.ContactType))
                    {
                        email = contact.ContactInfo;
                    }
                    else if (IsMobilePhone(contact.ContactType))
                    {
                        mobile = contact.ContactInfo;
                    }
                    else if (IsDayPhone(contact.ContactType))
                    {
                        dayPhone = contact.ContactInfo;
                    }
                    else if (IsEveningPhone(contact.ContactType))
                    {
                        evePhone = contact.ContactInfo;
                    }
                }
                return new PolicyOwnerDetails
                {
                    OwnerName = ownerName,
                    JointOwnersLabel = jointOwnersLabel,
                    JointOwners = jointOwnerList,
                    Address1 = addressLine1,
                    AddressCityStateZip = addressCityStateZip,
                    Email = email,
                    MobilePhone = mobile,
                    DayPhone = dayPhone,
                    EveningPhone = evePhone
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Gets policy joint owner list
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>List<string></returns>
        private List<string> GetJointOwnersList(Policy policy)
        {
            var list = new List<string>();
            // The first owner is treated as primary and skipped; every later owner is listed.
            if (policy.Owners.Count < 2)
            {
                return list;
            }

            for (var i = 1; i < policy.Owners.Count; i++)
            {
                var fullName = Helpers.GetPartyFullName(policy.Owners[i], true);
                list.Add(fullName);
            }
            return list;
        }

        /// <summary>
        /// Fetches the party address
        /// </summary>
        /// <param name="party">owner</param>
        /// <returns>CustomerAddress</returns>
        private static CustomerAddress GetPartyAddress(Party party)
        {
            // Only the first address is used; with none, an empty CustomerAddress is returned
            // instead of null.
            if (!party.Addresses.HasValidItem(false))
            {
                return new CustomerAddress();
            }
            return party.Addresses[0];
        }

        /// <summary>
        /// Constructs the address line
        /// </summary>
        /// <param name="addressLine">addressLine</param>
        /// <returns>string</returns>
        private static string FormatAddress(string addressLine)
        {
            // Null or empty parts become empty strings. Other parts are trimmed and followed by ',
            // ', so 'X ' becomes 'X, '.
            return string.IsNullOrEmpty(addressLine) ? string.Empty : addressLine.Trim() + ", ";
        }

        /// <summary>
        /// Checks if home email type
        /// </summary>
        /// <param name="contactType">contactType</param>
        /// <returns>bool</returns>
        private static bool IsHomeEmail(string contactType)
        {
            // Contact type codes in these helpers are compared exactly and case-sensitively.
            return contactType == "HE" || contactType == "EM";
        }

        /// <summary>
        /// Checks if evening phone type
        /// </summary>
        /// <param name="contactType">contactType</param>
        /// <returns>bool</returns>
        private static bool IsEveningPhone(string contactType)
        {
            return contactType == "E" || contactType == "EP";
        }

        /// <summary>
        /// Checks if day phone type
        /// </summary>
        /// <param name="contactType">contactType</param>
        /// <returns>bool</returns>
        private static bool IsDayPhone(string contactType)
        {
            return contactType == "D" || contactType == "DP";
        }

        /// <summary>
        /// Checks if mobile phone type
        /// </summary>
        /// <param name="contactType">contactType</param>
        /// <returns>bool</returns>
        private static bool IsMobilePhone(string contactType)
        {
            return contactType == "CP" || contactType == "MP" ||
                            contactType == "C";
        }

        /// <summary>
        /// Gets additinoal benefits info
        /// </summary>
        /// <param name="currentPolicy">currentPolicy</param>
        /// <returns>AdditionalBenefit</returns>
        private AdditionalBenefit GetAdditionalBenefitsInfo(Policy currentPolicy)
        {
            try
            {
                // Returns null when PolicyDetails or its RiderList is missing, so the section is
                // absent rather than empty.
                var policyRiders = currentPolicy.PolicyDetails?.RiderList;
                if (!policyRiders.HasValidItem(false))
                {
                    return null;
                }

                var displayableRiderList = new List<Rider>();
                // Riders with a blank type are dropped. Riders whose type contains 'Premium
                // Chronic Care', in any case, are kept out of this list and handled as PCCRider
                // below.
                foreach (var rider in policyRiders.Where(item => !string.IsNullOrWhiteSpace(item.RiderType) && !item.RiderType.Contains("Premium Chronic Care", StringComparison.InvariantCultureIgnoreCase)))
                {
                    // These assignments change the Rider objects inside PolicyDetails.RiderList,
                    // so BenefitAmount there is replaced by its formatted text.
                    rider.RiderDisplayName = GetRiderDisplayName(rider);
                    rider.BenefitAmount = GetRiderBenefitAmount(rider);
                    rider.IsTooltipInfoAvailable = UI.RIDERS_TOOLTIPS_INFO.ContainsKey(GetRiderType(rider));
                    displayableRiderList.Add(rider);
                }

                var addtionalBenefit = new AdditionalBenefit
                {
                    RidersList = displayableRiderList
                };
                var riderCount = displayableRiderList.Count;
                // Only the first such rider is shown, and it adds one to the count. Example: three
                // ordinary riders and one PCC rider give RiderCount '4'.
                var pccRider = policyRiders.FirstOrDefault(item => !string.IsNullOrWhiteSpace(item.RiderType) && item.RiderType.Contains("Premium Chronic Care", StringComparison.InvariantCultureIgnoreCase));
                if (pccRider != null)
                {
                    addtionalBenefit.PCCRider = new Rider
                    {
                        RiderDisplayName = pccRider.RiderType,
                        BenefitAmount = GetRiderBenefitAmount(pccRider),
                        PayoutPercentage = pccRider.PayoutPercentage
                    };
                    addtionalBenefit.HasPCCRider = true;
                    riderCount++;
                }

                addtionalBenefit.RiderCount = riderCount.ToString();

                return addtionalBenefit;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Gets rider display name
        /// </summary>
        /// <param name="rider">rider</param>
        /// <returns>string</returns>
        private static string GetRiderDisplayName(Rider rider)
        {
            // Other insured riders get the rider's first name appended; ToLower makes the type
            // test case-insensitive.
            return rider.RiderType.ToLower() == "other insured rider" && !string.IsNullOrWhiteSpace(rider.RiderFirstName) ?
                rider.RiderType + " " + rider.RiderFirstName : rider.RiderType;
        }

        /// <summary>
        /// Gets rider benefit amount
        /// </summary>
        /// <param name="rider">rider</param>
        /// <returns>string</returns>
        private static string GetRiderBenefitAmount(Rider rider)
        {
            if (rider.RiderType == ADDITIONAL_PROTECTION_BENEFIT_RIDER)
            {
                return INCLUDED_IN_DEATH_BENEFIT;
            }
            // The TryParse result is ignored, so a failed parse leaves 0. Example: '$1,500' loses
            // its '$', parses as 1500 under NumberStyles.Currency and is formatted again, while
            // '0', blank or unparsable text gives an empty string.
            decimal.TryParse(!string.IsNullOrWhiteSpace(rider.BenefitAmount) ? rider.BenefitAmount.Trim('$') : string.Empty,
                NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal benefitAmount);
            return benefitAmount > 0 ? benefitAmount.ToAmountFormat() : string.Empty;
        }

        /// <summary>
        /// Gets rider type
        /// </summary>
        /// <param name="rider">rider</param>
        /// <returns>string</returns>
        private static string GetRiderType(Rider rider)
        {
            // Cuts the type at the first 'Rider', case-sensitive. Example: 'Waiver Rider' becomes
            // 'waiver', the key looked up in UI.RIDERS_TOOLTIPS_INFO.
            var type = rider.RiderType.Contains("Rider") ? rider.RiderType.Substring(0, rider.RiderType.IndexOf("Rider")) : rider.RiderType;
            return type?.Trim().ToLower();
        }

        /// <summary>
        /// Gets variable product features
        /// </summary>
        /// <param name="policyDetails">policyDetails</param>
        /// <returns>VaraibleProductFeatures</returns>
        private VaraibleProductFeatures GetVaraibleProductFeatures(PolicyDetails policyDetails)
        {
            if (policyDetails == null)
            {
                return null;
            }
            // Each flag is 'Yes' only for an exact Constants.Y. RebalancingFrequency shows 'No'
            // when blank, N or NO in any case, and otherwise shows the stored text.
            var varaibleProductFeatures = new VaraibleProductFeatures
            {
                PhonePrivileges = policyDetails.PhonePrivileges == Constants.Y ? "Yes" : "No",
                LimitedPowerofAttorney = policyDetails.LimitedPowerofAttorney == Constants.Y ? "Yes" : "No",
                DollarCostAveraging = policyDetails.DollarCostAveraging == Constants.Y ? "Yes" : "No",
                PortfolioRebalancing = policyDetails.PortfolioRebalancing == Constants.Y ? "Yes" : "No",
                SystematicWithdrawals = policyDetails.SystematicWithdrawals == Constants.Y ? "Yes" : "No",
                RebalancingFrequency = string.IsNullOrWhiteSpace(policyDetails.RebalancingFrequency) ||
                                        policyDetails.RebalancingFrequency.ToUpper() == Constants.N ||
                                        policyDetails.RebalancingFrequency.ToUpper() == Constants.NO ? "No" : policyDetails.RebalancingFrequency
            };

            return varaibleProductFeatures;
        }

        /// <summary>
        /// Gets the value of policy owner
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <returns>Party</returns>
        public Party GetPolicyOwner(Policy policy)
        {
            // Owner lookup order: the first owner whose role id equals the policy's
            // ContractRoleAssignmentIdentifier, then the first insured by the same test, then a
            // Party built from the current customer.
            if (policy.Owners.HasValidItem(true) && policy.ContractRoleAssignmentIdentifier == policy.Owners[0].ContractRoleAssignmentIdentifier)
            {
                return policy.Owners[0];
            }

            if (policy.Insured.HasValidItem(true) && policy.ContractRoleAssignmentIdentifier == policy.Insured[0].ContractRoleAssignmentIdentifier)
            {
                return policy.Insured[0];
            }

            var accountOwner = new Party(BusinessFacade.Instance.CurrentCustomer);

            // When the customer's full name matches the first owner's, ignoring case and
            // surrounding spaces, the customer party takes that owner's addresses and is returned.
            if (accountOwner != null && policy.Owners.HasValidItem(true))
            {
                if (accountOwner.FullName?.Trim().ToLower() == policy.Owners[0].FullName?.Trim().ToLower())
                {
                    accountOwner.Addresses = policy.Owners[0].Addresses;
                    return accountOwner;
                }
            }

            // A match with the first insured copies its addresses but does not return early; the
            // customer party is returned whether or not it matched.
            if (accountOwner != null && policy.Insured.HasValidItem(true))
            {
                if (accountOwner.FullName?.Trim().ToLower() == policy.Insured[0].FullName?.Trim().ToLower())
                {
                    accountOwner.Addresses = policy.Insured[0].Addresses;
                }
            }
            return accountOwner;
        }

        /// <summary>
        /// Gets rider detail info
        /// </summary>
        /// <param name="policyDetails">policyDetails</param>
        /// <returns>RiderDetail</returns>
        public RiderDetail GetRiderDetailInfo(PolicyDetails policyDetails)
        {
            if (policyDetails != null)
            {
                // Contains is case-sensitive, and a RiderName holding both 'GLIR' and 'EDB' sets
                // both flags.
                var isGLIR = !string.IsNullOrWhiteSpace(policyDetails.RiderName) && policyDetails.RiderName.Contains("GLIR");
                var isEDB = !string.IsNullOrWhiteSpace(policyDetails.RiderName) && policyDetails.RiderName.Contains("EDB");
                // Eligibility dates are formatted only when exactly 8 characters long; any other
                // length shows as empty.
                var eligibilityDate = !string.IsNullOrWhiteSpace(policyDetails.RBGWPEligibleDate) && policyDetails.RBGWPEligibleDate.Length == 8 ?
                    policyDetails.RBGWPEligibleDate.ToDateFormat() : string.Empty;
                var withoutEligibleDate = string.IsNullOrWhiteSpace(policyDetails.RBGWPEligibleDate) || policyDetails.RBGWPEligibleDate == "0";
                // Active means a non-blank status not in GLIR_INACTIVE_STATUS, plus either a GLIR
                // rider with an eligible date or any EDB rider; && binds tighter than || inside
                // the parentheses.
                var isActive = !string.IsNullOrWhiteSpace(policyDetails.RBStatus) && !Constants.GLIR_INACTIVE_STATUS.ContainsKey(policyDetails.RBStatus)
                                && (!withoutEligibleDate && isGLIR || isEDB);
                var isPayoutStatus = !string.IsNullOrWhiteSpace(policyDetails.RBStatus) && Constants.GLIR_PAYOUT_STATUS.ContainsKey(policyDetails.RBStatus);
                // Status text comes from GLIR_STATUS; unknown or blank codes give an empty string.
                var status = !string.IsNullOrWhiteSpace(policyDetails.RBStatus) && Constants.GLIR_STATUS.TryGetValue(policyDetails.RBStatus, out string value) ? value : string.Empty;
                // Any rider that is not GLIR is labeled 'Legacy Death Benefit'. The eligibility
                // date is hidden in payout statuses and for non-GLIR riders.
                return new RiderDetail
                {
                    RiderName = isGLIR ? "Guaranteed Lifetime Income" : "Legacy Death Benefit",
                    IsEDB = isEDB,
                    IsGLIR = isGLIR,
                    IncomeBase = policyDetails.IncomeBaseAmount.ToAmountFormat(),
                    EligibilityDate = eligibilityDate,
                    Status = status,
                    IsActive = isActive,
                    ShowEligibilityDate = !isPayoutStatus && isGLIR,
                    ShowAmount = policyDetails.IncomeBaseAmount > 0

                };
            }

            // Without PolicyDetails a neutral detail is returned, with RiderName left unset.
            return new RiderDetail
            {
                IsEDB = false,
                IsGLIR = false,
                IncomeBase = 0m.ToAmountFormat(),
                EligibilityDate = string.Empty,
                Status = string.Empty,
                IsActive = false,
                ShowEligibilityDate = false,
                ShowAmount = false
            };
        }
        #endregion Policy Details

        #region Payment
        /// <summary>
        /// Method to get next due amount
        /// </summary>
        /// <param name="currentPolicy">current policy</param>
        /// <returns>next scheduled payment amount</returns>
        public decimal GetNetDue(Policy currentPolicy)
        {
            // Excess premium policies that have PolicyDetails and a frequency parsing to a
            // positive integer get a computed net due; all others use the policy's NetDue.
            // Example: AnnualPlannedPremium 1200, frequency 12, InterestDue 5, AppliedDividend 10
            // and Financed 0 give 100 + 5 - 10 - 0 = 95.
            if (IsExcessPremiumProduct(currentPolicy) && currentPolicy.PolicyDetails != null && int.TryParse(Helpers.GetPaymentFrequencyValue(currentPolicy.PolicyDetails.PaymentFrequency), out int frequency) && frequency > 0)
            {
                return currentPolicy.PolicyDetails.AnnualPlannedPremium / frequency + currentPolicy.PolicyDetails.InterestDue - currentPolicy.PolicyDetails.AppliedDividend - currentPolicy.PolicyDetails.Financed;
            }
            return currentPolicy.NetDue;
        }

        /// <summary>
        /// Check if the policy is an excess premium product policy (Whole life)
        /// </summary>
        /// <param name="policy">Policy</param>
        /// <returns>bool</returns>
        public bool IsExcessPremiumProduct(Policy policy)
        {
            if (policy.SystemCode.ToUpper() == SystemCode.INS && policy.IsWholeLife)
            {
                // A frequency that fails to parse stays 0, and the test then reduces to 1 <
                // AnnualPremium.
                int.TryParse(Helpers.GetPaymentFrequencyValue(policy.PaymentFrequency), out int frequency);
                // True when a year of scheduled payments falls more than 1 short of AnnualPremium.
                // Example: 100 at frequency 12 gives 1201, which is below 1300 and so true; with
                // AnnualPremium 1200 it is false.
                return policy.NextScheduledPaymentAmount * frequency + 1m < policy.AnnualPremium;
            }
            return false;
        }

        #endregion Payment

        #region Loan & Withdrawal (Request Funds)

        /// <summary>
        /// Checks if the policy is eligible for fund based on policy details
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>bool</returns>
        public async Task<bool> IsEligibleForFundRequestBasedOnPolicyDetails(Policy policy)
        {
            // The checks stop at the first failure. The synchronous policy checks run before the
            // two that await configuration and transaction history.
            if (!IsEligibileForPolicyTransactions(policy))
            {
                return false;
            }

            if (!IsEligibleForFundsBasedOnSystemCode(policy))
            {
                return false;
            }

            if (!IsEligibleForFundsBasedonRestrictCode(policy))
            {
                return false;
            }

            if (!IsEligibleForFundsBasedOnOwnerCode(policy))
            {
                return false;
            }

            if (!IsEligibleForFundsBasedOnCollateralAssignee(policy))
            {
                return false;
            }

            if (!await IsEligibleForFundsBasedonIssueDate(policy))
            {
                return false;
            }

            return await IsEligibleForFundsBasedOnHistory(policy);
        }

        private bool IsEligibleForFundsBasedOnSystemCode(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();

            // All LSWVTG policies are excluded, and so are VTG policies whose trimmed, upper-cased
            // InterestType is 'V'.
            if (systemCode == SystemCode.LSWVTG)
            {
                return false;
            }

            if (systemCode == SystemCode.VTG && policy.InterestType?.Trim().ToUpper() == "V")
            {
                return false;
            }

            return true;
        }

        private bool IsEligibleForFundsBasedonRestrictCode(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();

            // For VTG and INS, any non-blank RestrictionCode blocks fund requests; other systems
            // ignore it.
            if (systemCode == SystemCode.VTG || systemCode == SystemCode.INS)
            {
                if (!string.IsNullOrWhiteSpace(policy.RestrictionCode))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsEligibleForFundsBasedOnOwnerCode(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();

            if (systemCode == SystemCode.INS || systemCode == SystemCode.VTG)
            {
                // VTG and INS require SignatureCode 'O', case-insensitive. PolicyDetails is read
                // here without a null check.
                if (policy.PolicyDetails.SignatureCode?.ToUpper() != "O")
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsEligibleForFundsBasedOnCollateralAssignee(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();

            if (systemCode == SystemCode.LSWVTG)
            {
                // Only LSWVTG policies look at the collateral assignment indicator.
                if (policy.PolicyDetails.CollateralAssignIndicator?.ToUpper() == Constants.Y)
                {
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> IsEligibleForFundsBasedonIssueDate(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();
            // IsPolicyInForce is awaited for every system code, so it reads PolicyDetails even
            // when its result goes unused.
            var isInForce = await IsPolicyInForce(policy);
            if (systemCode == SystemCode.VTG || systemCode == SystemCode.INS)
            {
                if (!isInForce)
                {
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> IsPolicyInForce(Policy policy)
        {
            var issueDate = GetPolicyIssueDate(policy);
            var limit = await GetFundRequestLimit(FundLimitKeys.POLICY_INFORCE);
            // In force here means issued within the last limit years, with the limit taken from
            // POLICY_INFORCE (30 by default). Example: with limit 30, a policy issued 31 years ago
            // fails.
            return issueDate.Date >= DateTime.Today.AddYears(-limit) ? true : false;
        }

        private async Task<bool> IsEligibleForFundsBasedOnHistory(Policy policy)
        {
            // Clearing the cached history makes GetCustomerTransactionsHistory read it again, as
            // SubmitChangeBeneficiaryRequest also does after a submit.
            BusinessFacade.Instance.CustomerTransactionsHistory = null;

            var requestFundConfiguration = await ConfigurationHandler.GetFundConfiguration();
            if (requestFundConfiguration == null)
            {
                // Missing fund configuration blocks the request.
                return false;
            }

            var fundRequests = await GetFundRequestHistory(policy.PolicyNumber);
            if (fundRequests == null)
            {
                // No earlier fund requests for this policy means eligible.
                return true;
            }

            // More than 3 requests in the last 30 days, that is 4 or more, block the request.
            if (fundRequests.Count(item => item.RequestDateConverted > DateTime.Now.AddDays(-30)) > 3)
            {
                return false;
            }

            var limitDays = await GetFundRequestLimit(FundLimitKeys.LOAN_REQUEST);
            // Any request inside LOAN_REQUEST days (10 by default) also blocks. The window is
            // measured from DateTime.Now, time of day included.
            if (fundRequests.Any(item => item.RequestDateConverted > DateTime.Now.AddDays(-limitDays)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the policy is eligible for loan based on policy details
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>bool</returns>
        public bool IsEligibleForLoanBasedOnPolicyDetails(Policy policy)
        {
            // All three checks must pass; unlike the fund-request check, this one is synchronous.
            if (!IsEligibleForLoanBasedonProductClass(policy))
            {
                return false;
            }

            if (!IsEligibleForLoanBasedOnStatus(policy))
            {
                return false;
            }

            if (!IsEligibleForLoanBasedOnSuspCode(policy))
            {
                return false;
            }

            return true;
        }

        private bool IsEligibleForLoanBasedonProductClass(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();
            var productCode = policy.ProductCode?.Trim().ToUpper();

            // Four system and product-code combinations, plus INS term life, are excluded. Codes
            // are compared after trimming and upper-casing.
            if (IsVTG15A1OrA2Policy(systemCode, productCode))
            {
                return false;
            }

            if (IsTRADRetirementRPolicy(systemCode, productCode))
            {
                return false;
            }

            if (IsVTG14T1OrU1Policy(systemCode, productCode))
            {
                return false;
            }

            if (IsLSWVTGI1Policy(systemCode, productCode))
            {
                return false;
            }

            if (systemCode == SystemCode.INS && policy.IsTermLife)
            {
                return false;
            }
            return true;
        }

        private static bool IsTRADRetirementRPolicy(string systemCode, string productCode)
        {
            return systemCode == SystemCode.INS && productCode == Constants.R;
        }

        private static bool IsLSWVTGI1Policy(string systemCode, string productCode)
        {
            return (systemCode == SystemCode.LSWVTG || systemCode == SystemCode.VTG) && productCode == Constants.I1;
        }

        private static bool IsVTG14T1OrU1Policy(string systemCode, string productCode)
        {
            return systemCode == SystemCode.LSWVTG && (productCode == Constants.T1 || productCode == Constants.U1);
        }

        private static bool IsVTG15A1OrA2Policy(string systemCode, string productCode)
        {
            return systemCode == SystemCode.VTG && (productCode == Constants.A1 || productCode == Constants.A2);
        }

        private bool IsEligibleForLoanBasedOnStatus(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();

            // Each system has its own allowed status set, and INS requires status '2' exactly.
            // System codes outside these four always pass.
            if (systemCode == SystemCode.VTG && !VTG_LOAN_ELIGIBLE_STATUS.Contains(policy.PolicyStatusCode))
            {
                return false;
            }

            if (systemCode == SystemCode.LSWVTG && !LSWVTG_LOAN_ELIGIBLE_STATUS.Contains(policy.PolicyStatusCode))
            {
                return false;
            }

            if (systemCode == SystemCode.INS && policy.PolicyStatusCode != "2")
            {
                return false;
            }

            if (systemCode == SystemCode.FAST && !FAST_LOAN_ELIGIBLE_STATUS.Contains(policy.PolicyStatusCode))
            {
                return false;
            }
            return true;
        }

        private bool IsEligibleForLoanBasedOnSuspCode(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();
            // PolicyDetails.SuspendCode is read only for LSWVTG policies.
            if (systemCode == SystemCode.LSWVTG && LSWVTG_LOAN_INELIGIBLE_SUSP_CODE.Contains(policy.PolicyDetails.SuspendCode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets minimum loan amount for the policy
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>int</returns>
        public async Task<int> GetMinimumLoanAmount(Policy policy)
        {
            try
            {
                // ProductName is passed through TrimSpecialCharacters and upper-cased, so it can
                // be matched against configured names prepared the same way. A null ProductName
                // leaves productName null; the Contains call then throws, and the catch returns 0.
                var productName = policy.ProductName?.TrimSpecialCharacters(true).ToUpper();

                var policyOwner = GetPolicyOwner(policy);
                var stateCode = policyOwner.Addresses.HasValidItem(true) ? policyOwner.Addresses[0].State : string.Empty;
                // The LIVINGLIFE rule for owners in state 'FL' takes precedence over any
                // configuration.
                if (productName.Contains("LIVINGLIFE") && stateCode == "FL")
                {
                    return 25;
                }

                var requestFundConfiguration = await ConfigurationHandler.GetFundConfiguration();
                var loanAmountConfiguration = requestFundConfiguration.LoanAmountConfigurations ?? new LoanAmountConfigurations();

                // Configured 'contains' matches are tried before exact-name matches; -1 from
                // either helper means no match.
                var productMinAmount = GetProductNameContainsMinAmount(loanAmountConfiguration.ProductNameContainsMinAmountList, productName);
                if (productMinAmount != -1)
                {
                    return productMinAmount;
                }

                var productExactMinAmount = GetProductNameMinAmount(loanAmountConfiguration.ProductNameMinAmountList, productName);
                if (productExactMinAmount != -1)
                {
                    return productExactMinAmount;
                }

                // INS falls back to the fixed 500; other systems fall back to
                // MIN_LIFE_LOAN_AMOUNT, which is 25 unless configured.
                var defaultLoanAmount = policy.SystemCode?.Trim().ToUpper() == SystemCode.INS ?
                    await GetFundRequestLimit(FundLimitKeys.MIN_TRAD_LOAN_AMOUNT) : await GetFundRequestLimit(FundLimitKeys.MIN_LIFE_LOAN_AMOUNT);
                return defaultLoanAmount;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Gets maximum loan amount for the policy
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="totalFundAmountInLastYear">totalFundAmountInLastYear</param>
        /// <returns>decimal</returns>
        public async Task<decimal> GetMaximumLoanAmount(Policy policy, decimal totalFundAmountInLastYear, decimal pastFifteenDaysTransactionsAmount)
        {
            try
            {
                var maximumLoanAmount = await GetFundRequestLimit(FundLimitKeys.MAX_LIFE_LOAN_AMOUNT);
                // The yearly balance is the configured maximum minus what was already requested,
                // floored at 0. Example: max 25000, 20000 used, ValueAvailableForCashLoan 8000 and
                // 1000 in the past fifteen days give min(5000, 7000) = 5000.
                var calendarYearBalanceAmount = Math.Max(0, maximumLoanAmount - totalFundAmountInLastYear);
                if (calendarYearBalanceAmount == 0)
                {
                    return 0;
                }

                var cashAvailableForLoan = policy.PolicyDetails.ValueAvailableForCashLoan - pastFifteenDaysTransactionsAmount;
                return Math.Min(calendarYearBalanceAmount, cashAvailableForLoan);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                // An exception returns the default yearly maximum of 25000, not 0.
                return 25000;
            }
        }

        /// <summary>
        /// Checks if loan type is standard or accelerated
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>bool</returns>
        public async Task<bool> IsStandardLoanTypeAllowed(Policy policy)
        {
            var issueDate = GetPolicyIssueDate(policy);
            // The issue date follows GetPolicyIssueDate's per-system choice; the 10-year window is
            // fixed here, not configured.
            var isIssueDateWithinPast10Years = issueDate.Date > DateTime.Now.AddYears(-10);

            var loanTypeConfiguration = (await ConfigurationHandler.GetFundConfiguration()).LoanTypeConfigurations;
            var restrictedListToCompare = loanTypeConfiguration.StandardLoanNotallowedplancodes != null && loanTypeConfiguration.StandardLoanNotallowedplancodes.Count > 0 ?
                loanTypeConfiguration.StandardLoanNotallowedplancodes : RESTRICTED_PLAN_CODES;
            // Standard loans are refused only for restricted plan codes issued within the last 10
            // years. A non-empty configured list replaces RESTRICTED_PLAN_CODES.
            return !isIssueDateWithinPast10Years || !restrictedListToCompare.Contains(policy.PlanCode);
        }

        /// <summary>
        /// Gets loan type code for the given loan type just by entering a string in loan type name
        /// </summary>
        /// <param name="loanTypeName">loanTypeName</param>
        /// <returns>loan type code</returns>
        public async Task<int> GetLoanTypeCode(string loanTypeName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(loanTypeName))
                {
                    return 0;
                }

                // Removes 'Participating' and 'Loan' (case-sensitive), then trims and upper-cases.
                // Example: 'Participating Fixed Loan' becomes 'FIXED' and matches the first
                // configured name containing it; input that reduces to empty text matches the
                // first configured loan type.
                loanTypeName = loanTypeName.Replace("Participating", "").Replace("Loan", "").Trim().ToUpper();
                var loanTypes = (await ConfigurationHandler.GetFundConfiguration()).LoanTypeConfigurations.LoanTypes?.FirstOrDefault(item => item.LoanTypeName.ToUpper().Contains(loanTypeName));
                return loanTypes?.LoanTypeCode ?? 0;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return 0;
        }

        /// <summary>
        /// Checks if the policy is eligible for withdrawal based on policy details
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>bool</returns>
        public bool IsEligibleForWithDrawalBasedOnPolicyDetails(Policy policy)
        {
            if (!IsEligibleForWithdrawalBasedonProductClass(policy))
            {
                return false;
            }
            return IsEligibleForWithdrawalBasedOnStatusCode(policy);
        }

        private bool IsEligibleForWithdrawalBasedonProductClass(Policy policy)
        {
            var systemCode = policy.SystemCode?.Trim().ToUpper();
            var productCode = policy.ProductCode?.Trim().ToUpper();

            // Only VTG policies with product code U1 or U2 qualify.
            return systemCode == SystemCode.VTG && (productCode == Constants.U1 || productCode == Constants.U2);
        }

        private bool IsEligibleForWithdrawalBasedOnStatusCode(Policy policy)
        {
            return policy.SystemCode?.Trim().ToUpper() == SystemCode.VTG && VTG_WITHDRAWAL_ELIGIBLE_STATUS.Contains(policy.PolicyStatusCode);
        }

        /// <summary>
        /// Gets minimum withdrawal amount for the policy
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>int</returns>
        public async Task<int> GetMinimumWithdrawalAmount(Policy policy)
        {
            try
            {
                var requestFundConfiguration = await ConfigurationHandler.GetFundConfiguration();

                var withdrawalAmountConfiguration = requestFundConfiguration.WithDrawalAmountConfigurations ?? new WithDrawalAmountConfigurations();
                // Minimum withdrawal lookup order: policy-number prefix, then product name
                // containment, then exact product name, then MIN_LIFE_WITHDRAWAL_AMOUNT (25 unless
                // configured).
                var policyMinAmount = GetPolicyNumberStartsWithMinAmount(withdrawalAmountConfiguration.PolicyNumberStartsWithMinAmountList, policy.PolicyNumber.ToUpper());
                if (policyMinAmount != -1)
                {
                    return policyMinAmount;
                }

                var productName = policy.ProductName?.TrimSpecialCharacters(true).ToUpper();

                var productMinAmount = GetProductNameContainsMinAmount(withdrawalAmountConfiguration.ProductNameContainsMinAmountList, productName);
                if (productMinAmount != -1)
                {
                    return productMinAmount;
                }

                var productExactMinAmount = GetProductNameMinAmount(withdrawalAmountConfiguration.ProductNameMinAmountList, productName);
                if (productExactMinAmount != -1)
                {
                    return productExactMinAmount;
                }

                var defaultWithdrawalAmount = await GetFundRequestLimit(FundLimitKeys.MIN_LIFE_WITHDRAWAL_AMOUNT);
                return defaultWithdrawalAmount;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Gets maximum withdrawal amount for the policy
        /// </summary>
        /// <param name="policy">policy</param>
        /// <param name="totalFundAmountInLastYear">totalFundAmountInLastYear</param>
        /// <returns>decimal</returns>
        public async Task<decimal> GetMaximumWithdrawalAmount(Policy policy, decimal totalFundAmountInLastYear, decimal pastFifteenDaysTransactionsAmount)
        {
            try
            {
                var maximumWithdrawalAmount = await GetFundRequestLimit(FundLimitKeys.MAX_LIFE_WITHDRAWAL_AMOUNT);
                // Uses the same yearly cap logic as loans, but the cash side comes from
                // GetCashAvailableForWithdrawal.
                var calendarYearBalanceAmount = Math.Max(0, maximumWithdrawalAmount - totalFundAmountInLastYear);
                if (calendarYearBalanceAmount == 0)
                {
                    return 0;
                }

                var cashAvailableForWithdrawal = await GetCashAvailableForWithdrawal(policy, pastFifteenDaysTransactionsAmount);
                return Math.Min(calendarYearBalanceAmount, cashAvailableForWithdrawal);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return 25000;
            }
        }

        private async Task<decimal> GetCashAvailableForWithdrawal(Policy policy, decimal pastFifteenDaysTransactionsAmount)
        {
            try
            {
                var deathBenefitType = policy.PolicyDetails.DeathBenefitType;
                // Death benefit types B and V use the annuity or cash-loan value minus recent
                // transactions. Types A and L are also capped by face amount. Any other type
                // yields 0.
                if (deathBenefitType == DeathBenefitType.B || deathBenefitType == DeathBenefitType.V)
                {
                    return (policy.IsAnnuity ? policy.PolicyDetails.MaxLoanableAmount : policy.PolicyDetails.ValueAvailableForCashLoan) - pastFifteenDaysTransactionsAmount;
                }

                if (deathBenefitType == DeathBenefitType.A || deathBenefitType == DeathBenefitType.L)
                {
                    var currentFaceAmount = policy.PolicyDetails.TotalFaceAmount;
                    var minimumFaceAmount = policy.PolicyDetails.MinimumFaceAmountforWithdrawal;

                    var totalTransactionAmount = await GetTotalWithdrawalAmountInLastYear(policy.PolicyNumber);
                    // The face-based cap is a quarter of face amount plus last year's withdrawals,
                    // less those withdrawals, and never more than face minus minimum face.
                    // Example: face 100000, minimum 25000 and no withdrawals give 25000; with
                    // 10000 withdrawn, (110000 × 0.25) - 10000 = 17500.
                    var upperLimit = (totalTransactionAmount + currentFaceAmount) * 0.25m;
                    var maxAmount = totalTransactionAmount == 0 ? currentFaceAmount * 0.25m : upperLimit - totalTransactionAmount;
                    var faceAmountBasedWithdrawalAmount = Math.Min(currentFaceAmount - minimumFaceAmount, maxAmount);

                    return Math.Min(policy.PolicyDetails.ValueAvailableForCashLoan - pastFifteenDaysTransactionsAmount, faceAmountBasedWithdrawalAmount);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return 0;
        }

        private async Task<decimal> GetTotalWithdrawalAmountInLastYear(string policyNumber)
        {
            try
            {
                var filter = new TransactionFilter
                {
                    PolicyNumber = policyNumber,
                    TransactionTypes = new[] { "Withdrawal" },
                };

                // Passes 0 and true to GetTransactionHistory; a failed call counts as no
                // withdrawals.
                var transactionsResponse = await PaymentManagerHandler.GetTransactionHistory(filter, 0, true);
                if (!transactionsResponse.IsSuccess || transactionsResponse.Result == null)
                {
                    return 0;
                }

                // Amounts are summed as absolute values so signed entries add up. Only
                // transactions dated within one year of now are included.
                return transactionsResponse.Result.Where(p => p.TransactionDate.ToDate() > DateTime.Now.AddYears(-1)).Sum(p => Math.Abs(p.TransactionAmount));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return 0;
            }
        }

        private int GetProductNameContainsMinAmount(List<NameAmountPair> productNameContainsMinAmountList, string productName)
        {
            if (!productNameContainsMinAmountList.HasValidItem(false))
            {
                return -1;
            }

            // The first pair in list order whose prepared Name occurs inside productName wins. An
            // empty list or no match returns -1, as in the two lookups below.
            var pair = productNameContainsMinAmountList.FirstOrDefault(item => productName.Contains(item.Name.TrimSpecialCharacters(true).ToUpper()));
            if (pair == null)
            {
                return -1;
            }

            return pair.Amount;
        }

        private int GetProductNameMinAmount(List<NameAmountPair> productNameMinAmountList, string productName)
        {
            if (!productNameMinAmountList.HasValidItem(false))
            {
                return -1;
            }

            // Exact match on the prepared name.
            var pair = productNameMinAmountList.FirstOrDefault(item => productName == item.Name.TrimSpecialCharacters(true).ToUpper());
            if (pair == null)
            {
                return -1;
            }

            return pair.Amount;
        }

        private int GetPolicyNumberStartsWithMinAmount(List<NameAmountPair> policyNumberStartsWithMinAmountList, string policyNumber)
        {
            if (!policyNumberStartsWithMinAmountList.HasValidItem(false))
            {
                return -1;
            }

            // Prefix match on the upper-cased policy number; configured names are upper-cased but
            // not passed through TrimSpecialCharacters.
            var pair = policyNumberStartsWithMinAmountList.FirstOrDefault(item => policyNumber.StartsWith(item.Name.ToUpper()));
            if (pair == null)
            {
                return -1;
            }

            return pair.Amount;
        }

        /// <summary>
        /// Gets the sum of all online fund amount in last year
        /// </summary>
        /// <param name="policyNumber">policyNumber</param>
        /// <returns>decimal</returns>
        public async Task<decimal> GetTotalOnlineFundAmountInLastYear(string policyNumber)
        {
            try
            {
                // Sums Amount over this policy's requests dated within one year of now; no history
                // gives 0.
                var loanRequests = await GetFundRequestHistory(policyNumber);
                if (loanRequests == null)
                {
                    return 0;
                }

                return loanRequests.Where(item => item.RequestDateConverted > DateTime.Now.AddYears(-1)).Sum(item => item.Amount);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return 0;
            }
        }

        /// <summary>
        /// Checks if the user has change address requests in configured system code
        /// </summary>
        /// <param name="policyNumber">policyNumber</param>
        /// <returns>bool</returns>
        public async Task<bool> CheckChangeAddressRequests(string policyNumber)
        {
            var transactionHistory = await GetCustomerTransactionsHistory();
            if (transactionHistory == null)
            {
                return false;
            }

            var addressUpdateRequests = transactionHistory.MELLELIAData?.AddressUpdateRequests;
            if (addressUpdateRequests == null || addressUpdateRequests.Count == 0)
            {
                return false;
            }

            // Requests are matched by the signed-in user name, ignoring case, within
            // ADDRESS_UPDATE_REQUEST days (30 by default).
            var requests = addressUpdateRequests.Where(item => item.UserId.ToLower() == BusinessFacade.Instance.UserName.ToLower());
            var limitDays = await GetFundRequestLimit(FundLimitKeys.ADDRESS_UPDATE_REQUEST);
            return requests.Any(item => item.UpdatedDateConverted > DateTime.Now.AddDays(-limitDays));
        }

        /// <summary>
        /// Checks if the user has change beneficiary address requests
        /// </summary>
        /// <param name="policyNumber">policyNumber</param>
        /// <returns>bool</returns>
        public async Task<bool> CheckChangeBeneficiaryRequests(string policyNumber)
        {
            var transactionHistory = await GetCustomerTransactionsHistory();
            if (transactionHistory == null)
            {
                return false;
            }

            var beneficiaryRequests = transactionHistory.MELLELIAData?.ChangeBeneficiaryRequests;
            if (beneficiaryRequests == null || beneficiaryRequests.Count == 0)
            {
                return false;
            }
            // Only this policy's beneficiary requests count, within BENEFICIARY days (30 by
            // default).
            var requests = beneficiaryRequests.Where(item => item.PolicyNumber == policyNumber);
            var limitDays = await GetFundRequestLimit(FundLimitKeys.BENEFICIARY);
            return requests.Any(item => item.RequestDateConverted > DateTime.Now.AddDays(-limitDays));
        }

        /// <summary>
        /// Submits a beneficiary change request
        /// </summary>
        /// <param name="changeBeneficiaryRequest">the policy's new beneficiaries and the owner's signature</param>
        /// <returns>response with the confirmation number</returns>
        public async Task<ServiceResponse<string>> SubmitChangeBeneficiaryRequest(ChangeBeneficiaryRequest changeBeneficiaryRequest)
        {
            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.SUBMIT_CHANGE_BENEFICIARY_REQUEST,
                RequestType = WebServiceRequestType.Post,
            };
            var response = await InvokeWebService<string>(serviceInfo, string.Format("customers/{0}/policies/changebeneficiaries/v1", BusinessFacade.Instance.UserName), changeBeneficiaryRequest);

            // The request is now in the history, so the next check reads it again.
            if (response.IsSuccess)
            {
                BusinessFacade.Instance.CustomerTransactionsHistory = null;
            }
            return response;
        }

        /// <summary>
        /// Gets systemcodes list which are eligible for STP
        /// </summary>
        /// <returns>List of system codes</returns>
        public async Task<List<string>> GetSTPAllowedSystemCodes()
        {
            var requestFundConfiguration = await ConfigurationHandler.GetFundConfiguration();
            var stpConfiguration = requestFundConfiguration.StpConfiguration;
            // Returns an empty list rather than null when no codes are configured.
            return stpConfiguration.StpAllowedSystemCodes != null && stpConfiguration.StpAllowedSystemCodes.Count > 0 ? stpConfiguration.StpAllowedSystemCodes : new List<string>();
        }

        /// <summary>
        /// Check if the policy owner address state is eligible for STP based on state and fund amount
        /// </summary>
        /// <param name="owner">owner</param>
        /// <param name="fundAmount">fundAmount</param>
        /// <returns>bool</returns>
        public async Task<bool> IsSTPAllowedState(Party owner, decimal fundAmount, bool isLoan)
        {
            try
            {
                // Each missing piece (state, configuration list or state entry) allows STP; only a
                // parsed state limit can refuse it. Example: limit '5000' allows 4999.99 but
                // refuses 5000, and an unparsable limit refuses.
                var state = owner.Addresses.HasValidItem(true) ? owner.Addresses[0].State : string.Empty;
                if (string.IsNullOrWhiteSpace(state))
                {
                    return true;
                }

                var requestFundConfiguration = await ConfigurationHandler.GetFundConfiguration();
                var stpConfiguration = requestFundConfiguration.StpConfiguration ?? new StpConfiguration();
                var stateviseFundAmountList = isLoan ? stpConfiguration.StpAllowedStateMaxLoanAmountList : stpConfiguration.StpAllowedStateMaxWithdrawalAmountList;
                if (!stateviseFundAmountList.HasValidItem(true))
                {
                    return true;
                }

                // Configured state codes must be upper-case to match; the owner's state is trimmed
                // and upper-cased.
                var stateviseFundAmount = stateviseFundAmountList.FirstOrDefault(item => item.StateCode == state.Trim().ToUpper());
                if (stateviseFundAmount == null)
                {
                    return true;
                }
                return decimal.TryParse(stateviseFundAmount.Amount, NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal amount) && fundAmount < amount;

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            // Exceptions also allow STP.
            return true;
        }

        /// <summary>
        /// Gets latest password change date
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> HasPasswordChangedRecently()
        {
            var lastPasswordReset = BusinessFacade.Instance.LastPasswordReset.ToDate();
            var limitDays = await GetFundRequestLimit(FundLimitKeys.PASSWORD_UPDATE);
            // True when LastPasswordReset falls within PASSWORD_UPDATE days (21 by default).
            return lastPasswordReset > DateTime.Now.AddDays(-limitDays);
        }

        /// <summary>
        /// Gets request funds limit based on key passed
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>integer</returns>
        public async Task<int> GetFundRequestLimit(string key)
        {
            try
            {
                var requestFundConfiguration = await ConfigurationHandler.GetFundConfiguration();
                var loanAmountConfiguration = requestFundConfiguration.LoanAmountConfigurations ?? new LoanAmountConfigurations();
                var withdrawalAmountConfiguration = requestFundConfiguration.WithDrawalAmountConfigurations ?? new WithDrawalAmountConfigurations();
                var stpConfiguration = requestFundConfiguration.StpConfiguration ?? new StpConfiguration();
                var loanConfiguration = requestFundConfiguration.RequestLoanRestrictions ?? new RequestLoanRestrictions();
                // Each key maps to a configured string with a built-in default.
                // MIN_TRAD_LOAN_AMOUNT is a fixed 500, and unknown keys or exceptions give 0.
                switch (key)
                {
                    case FundLimitKeys.MIN_TRAD_LOAN_AMOUNT:
                        return 500;
                    case FundLimitKeys.MIN_LIFE_LOAN_AMOUNT:
                        return GetLimit(loanAmountConfiguration.MinimumLifeLoanAmount, 25);
                    case FundLimitKeys.MAX_LIFE_LOAN_AMOUNT:
                        return GetLimit(loanAmountConfiguration.MaximumLifeLoanAmount, 25000);
                    case FundLimitKeys.MIN_LIFE_WITHDRAWAL_AMOUNT:
                        return GetLimit(withdrawalAmountConfiguration.MinimumLifeWithDrawalAmount, 25);
                    case FundLimitKeys.MAX_LIFE_WITHDRAWAL_AMOUNT:
                        return GetLimit(withdrawalAmountConfiguration.MaximumLifeWithDrawalAmount, 25000);
                    case FundLimitKeys.STP_AMOUNT_LIMIT:
                        return GetLimit(stpConfiguration.StpLoanAmount, 5000);
                    case FundLimitKeys.LOAN_REQUEST:
                        return GetLimit(loanConfiguration.LoanSubmissionLimitDays, 10);
                    case FundLimitKeys.LOAN_PAYMENT:
                        return GetLimit(loanConfiguration.LoanPaymentMadeCheckDays, 14);
                    case FundLimitKeys.ADDRESS_UPDATE_REQUEST:
                        return GetLimit(loanConfiguration.AddressChangeRequestSubmittedCheckDays, 30);
                    case FundLimitKeys.ADDRESS_UPDATE:
                        return GetLimit(loanConfiguration.PolicyAddressUpdatedCheckDays, 30);
                    case FundLimitKeys.EMAIL_UPDATE:
                        return GetLimit(loanConfiguration.EmailIdUpdatedCheckDays, 21);
                    case FundLimitKeys.MOBILE_UPDATE:
                        return GetLimit(loanConfiguration.MobileNumberUpdatedCheckDays, 21);
                    case FundLimitKeys.PASSWORD_UPDATE:
                        return GetLimit(loanConfiguration.LastPasswordResetCheckDays, 21);
                    case FundLimitKeys.BANK_UPDATE:
                        return GetLimit(loanConfiguration.BankRecordUpdatedCheckDays, 30);
                    case FundLimitKeys.BENEFICIARY:
                        return GetLimit(loanConfiguration.ChangeBeneficiaryCheckDaysLoan, 30);
                    case FundLimitKeys.POLICY_INFORCE:
                        return GetLimit(loanConfiguration.PolicyInforceCheckLimit, 30);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return 0;
        }

        private static int GetLimit(string configLimit, int limitValue)
        {
            // Blank or non-integer text uses the default. Example: '40' gives 40, 'abc' gives the
            // default and '-5' gives -5.
            if (string.IsNullOrWhiteSpace(configLimit) || !int.TryParse(configLimit, out int configLimitConverted))
            {
                return limitValue;
            }
            return configLimitConverted;
        }

        /// <summary>
        /// Returns null, never an empty list, when there is no history, no loan requests or none
        /// for this policy; null entries are skipped.
        /// </summary>
        private async Task<List<LoanRequestItem>> GetFundRequestHistory(string policyNumber)
        {
            var transactionHistory = await GetCustomerTransactionsHistory();
            if (transactionHistory == null)
            {
                return null;
            }

            var loanRequests = transactionHistory.MELLELIAData?.LoanRequests;
            if (loanRequests == null || loanRequests.Count == 0)
            {
                return null;
            }

            loanRequests = loanRequests.Where(item => item != null && item.PolicyNumber == policyNumber).ToList();
            if (loanRequests.Count == 0)
            {
                return null;
            }

            return loanRequests;
        }

        /// <summary>
        /// Submits request fund request
        /// </summary>
        /// <param name="fundRequest">request fund object</param>
        /// <returns>response</returns>
        public async Task<ServiceResponse<FundResponse>> SubmitFundRequest(FundRequest fundRequest)
        {
            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.SUBMIT_FUND_REQUEST,
                RequestType = WebServiceRequestType.Post,
            };
            return await InvokeWebService<FundResponse>(serviceInfo, "customers/policies/requestfund/v2", fundRequest);
        }

        private DateTime GetPolicyIssueDate(Policy policy)
        {
            // LSWVTG uses PolicyIssueDate. Every other system code, compared exactly without
            // trimming, uses CoverageEffectiveDate.
            var issueDateString = policy.SystemCode == SystemCode.LSWVTG ? policy.PolicyDetails.PolicyIssueDate : policy.PolicyDetails.CoverageEffectiveDate;
            return issueDateString.ToDate();
        }

        #endregion

        #region Correspondence Docs
        /// <summary>
        /// Get corresondence docs for logged in user
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>list of document</returns>
        public async Task<ServiceResponse<CorrespondenceDocs>> GetCorrespondenceDocs(Policy policy)
        {
            // Unlike GetDocuments, this service info also sets DNS and a SessionID taken from
            // BusinessFacade.
            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.GET_CORRESPONDENCE_DOCS,
                RequestType = WebServiceRequestType.Post,
                DNS = "www.insurer.example/api",
                SessionID = BusinessFacade.Instance.SessionID
            };

            var requestParams = string.Format("customers/{0}/policies/correspondencedocs/v2", BusinessFacade.Instance.UserName);

            List<PolicyDocumentInput> policyDocumentInputs = new List<PolicyDocumentInput>
            {
                new PolicyDocumentInput() {PolicyNumber= policy.PolicyNumber,SystemCode = policy.SystemCode }
            };
            var response = await InvokeWebService<CorrespondenceDocs>(serviceInfo, requestParams, policyDocumentInputs);

            // A non-null Result is marked successful whatever IsSuccess the service returned; a
            // null Result gets the generic error.
            if (response.Result == null)
            {
                return new ServiceResponse<CorrespondenceDocs>
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }
            response.IsSuccess = true;
            return response;
        }

        public async Task<ServiceResponse<MemoryStream>> GetDataStream(string documentId)
        {
            var serviceInfo = new ServiceUrlInfo
            {
                AuthenticationInfo = BusinessFacade.Instance.AuthenticationToken,
                Operation = ServiceType.GET_DOCUMENT_STREAM_ID,
                IsSecure = true,
                Timeout = 120000,
                RequestType = WebServiceRequestType.Post
            };

            // The document id goes through Encrypt and is sent as JSON together with the user
            // name.
            var content = JsonConvert.SerializeObject(new UserDocumentRequest<string, string>(BusinessFacade.Instance.UserName, documentId.Encrypt()));

            var dataStream = await WebServiceHandler.GetDataStreamAsync("documents/viewdocument/v2", serviceInfo, content);

            if (dataStream == null || dataStream.Length <= 0)
            {
                return new ServiceResponse<MemoryStream> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            }

            // The response stream is copied into memory. After CopyTo the MemoryStream's Position
            // is at its end, so a reader must rewind it first.
            var memoryStream =  new MemoryStream();
            dataStream.CopyTo(memoryStream);

            return new ServiceResponse<MemoryStream> { IsSuccess = true, Result = memoryStream };
        }

        public async Task<ServiceResponse<MemoryStream>> GetDataStream(Uri uri)
        {
            // Fetches from the full URI with no service info or request body.
            var dataStream = await WebServiceHandler.GetDataStreamAsync(uri.ToString());

            if (dataStream == null || dataStream.Length <= 0)
            {
                return new ServiceResponse<MemoryStream> { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };
            }

            var memoryStream = new MemoryStream();
            dataStream.CopyTo(memoryStream);

            return new ServiceResponse<MemoryStream> { IsSuccess = true, Result = memoryStream };
        }

        /// <summary>
        /// Get corresondence docs for logged in user
        /// </summary>
        /// <param name="policyList">policyList</param>
        /// <returns>list of document</returns>
        public async Task<ServiceResponse<CorrespondenceDocs>> GetDocuments(List<Policy> policyList)
        {
            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.GET_CORRESPONDENCE_DOCS,
                RequestType = WebServiceRequestType.Post
            };
            var policyRequestList = new List<PolicyRequest>();
            // Each policy number is encrypted before sending; system codes are sent as they are.
            policyList.ForEach(p =>
            {
                policyRequestList.Add(new PolicyRequest()
                {
                    PolicyNumber = p.PolicyNumber.Encrypt(),
                    SystemCode = p.SystemCode
                });
            });
            var request = new PolicyDocumentRequest
            {
                UserId = BusinessFacade.Instance.UserName,
                PoliciesRequest = policyRequestList
            };
            var response = await InvokeWebService<CorrespondenceDocs>(serviceInfo, "customers/policies/getpolicydocuments/v2", request);

            if (response.Result == null)
            {
                return new ServiceResponse<CorrespondenceDocs>
                {
                    ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
                };
            }
            response.IsSuccess = true;
            return response;
        }

        /// <summary>
        /// Gets new documents count and updates card documents
        /// </summary>
        /// <param name="activePolicyCardList">active policy card list</param>
        /// <param name="docs">doc</param>
        public void UpdatePolicyCardDocuments(ObservableCollection<PolicyCard> activePolicyCardList, CorrespondenceDocs docs)
        {
            // Both document caches are replaced on every call, before any early return, so entries
            // from an earlier call are gone.
            BusinessFacade.Instance.PolicyDocuments = new Dictionary<string, CorrespondenceDocs>();
            BusinessFacade.Instance.NewPolicyDocuments = new Dictionary<string, List<Document>>();

            // Returns when no document group has documents; the cards then keep whatever counts
            // they already had.
            if (!docs.Documents.Any(d => d.Docs.HasValidItem(false)))
            {
                return;
            }

            foreach (var policy in activePolicyCardList)
            {
                // Cards with no matching documents are left unchanged.
                var corresDocs = GetCorresDocsForPolicy(docs, policy.PolicyNumber);
                if (corresDocs != null)
                {
                    var newDocumentsCount = GetNewDocumentsCount(corresDocs, policy.PolicyNumber);
                    policy.NewDocumentCount = newDocumentsCount;
                    policy.HasNewDocument = newDocumentsCount > 0;
                }
            }
        }

        /// <summary>
        /// Gets correspondence docs for policy
        /// </summary>
        /// <param name="correspondenceDocs">correspondence docs</param>
        /// <param name="policyNumber">policy number</param>
        /// <returns>CorrespondenceDocs</returns>
        private static CorrespondenceDocs GetCorresDocsForPolicy(CorrespondenceDocs correspondenceDocs, string policyNumber)
        {
            if (!correspondenceDocs.Documents.HasValidItem(true))
            {
                return null;
            }

            var documents = correspondenceDocs.Documents.Where(d => d.PolicyNumber == policyNumber);
            if (!documents.HasValidItem(false))
            {
                return null;
            }
            var corresDocs = new CorrespondenceDocs
            {
                Documents = documents.ToList()
            };
            // Dictionary.Add throws if two cards share a policy number, since both would add the
            // same key.
            BusinessFacade.Instance.PolicyDocuments.Add(policyNumber, corresDocs);
            return corresDocs;
        }

        /// <summary>
        /// Gets new documents
        /// </summary>
        /// <param name="corresDocs">correspondence docs</param>
        /// <param name="policyNumber">policy number</param>
        /// <returns>integer</returns>
        private int GetNewDocumentsCount(CorrespondenceDocs corresDocs, string policyNumber)
        {
            // Exits with 0 when no document is marked new, so no entry is added to
            // NewPolicyDocuments.
            if (corresDocs.Documents == null || !corresDocs.Documents.Any(d => d.Docs.Any(p => p.IsNewDocument)))
            {
                return 0;
            }

            // The documents of all the policy's groups are flattened into one list before
            // filtering.
            var newDocs = corresDocs.Documents.SelectMany(p => p.Docs).ToList();
            var newPolicyDocuments = GetNewPolicyDocuments(newDocs);

            if (newPolicyDocuments.Count > 0)
            {
                // Only policies with at least one new, unviewed document get an entry in
                // NewPolicyDocuments.
                BusinessFacade.Instance.NewPolicyDocuments.Add(policyNumber, newPolicyDocuments);
            }
            return newPolicyDocuments.Count;
        }

        /// <summary>
        /// Gets new policy documents which are not viewed
        /// </summary>
        /// <param name="documents">documents</param>
        /// <returns>list of new documents</returns>
        private List<Document> GetNewPolicyDocuments(List<Document> documents)
        {
            List<Document> newPolicyDocuments = new List<Document>();
            // A document counts as new when IsNewDocument is set, its type is not 'EFT Letters',
            // and ConfigurationHandler has no record of it being viewed. Example: three new
            // documents, one an EFT letter and one already viewed, give a count of 1.
            documents.Where(d => d.DocumentType != "EFT Letters" && d.IsNewDocument).ToList()
                                                    .ForEach(doc =>
                                                    {
                                                        if (!ConfigurationHandler.HasPolicyDocumentViewed(doc.DocumentID))
                                                        {
                                                            newPolicyDocuments.Add(doc);
                                                        }
                                                    });
            return newPolicyDocuments;
        }
        #endregion
    }
}
