/*
 * Holds the response of the policy details service: PolicyInformation wraps one PolicyDetails per
 * policy, and a record goes onto its Policy through Policy.PolicyDetails. These types carry data
 * only, with no logic or validation.
 */
namespace PelveTra.Models;

/// <summary>
/// Response of the policy details service: one full record per requested policy.
/// </summary>
public class PolicyInformation
{
    /// <summary>
    /// Nullable, so callers must treat null and an empty list alike as no records.
    /// </summary>
    public List<PolicyDetails>? PolicyDetailsList { get; set; }
}

/// <summary>
/// Full record of one policy (<see cref="Policy.PolicyDetails"/>). Dates are yyyyMMdd strings;
/// indicator fields hold "Y"/"N".
/// </summary>
public class PolicyDetails
{
    #region Dates

    /// <summary>
    /// Several dates, amounts and codes here share a name with properties of Policy; nothing in
    /// these classes keeps the two copies in step.
    /// </summary>
    public string? AcceptanceDate { get; set; }

    public string? ConvertibleThrough { get; set; }

    public string? CoverageEffectiveDate { get; set; }

    public string? LastPremiumDate { get; set; }

    public string? MECAddionaldate { get; set; }

    public string? NextPaymentDate { get; set; }

    public string? NextScheduledPaymentDate { get; set; }

    public string? PaidToDate { get; set; }

    public string? PolicyIssueDate { get; set; }

    public string? RateEffectiveDate { get; set; }

    public string? RBGWPEligibleDate { get; set; }

    #endregion

    #region Amounts

    /// <summary>
    /// Amounts are non-nullable decimals, so a record built without a value holds 0, and a missing
    /// amount cannot be told from a zero one.
    /// </summary>
    public decimal AccumulatedCashValue { get; set; }

    public decimal AccumulatedValue { get; set; }

    public decimal AnnualPlannedPremium { get; set; }

    public decimal AppliedDividend { get; set; }

    public decimal ComPremium { get; set; }

    public decimal ContributionAmount { get; set; }

    public decimal Financed { get; set; }

    public decimal IncomeBaseAmount { get; set; }

    public decimal InterestDue { get; set; }

    public decimal LoanAccruedInterest { get; set; }

    public decimal LoanPayoff { get; set; }

    public decimal MaxLoanableAmount { get; set; }

    public decimal MECAdditionalTaxFreePremiumLimit { get; set; }

    public decimal MinimumFaceAmountforWithdrawal { get; set; }

    public decimal NetDeathBenefit { get; set; }

    public decimal NextLoanInterestDueAmount { get; set; }

    public decimal NextScheduledPaymentAmount { get; set; }

    public decimal RequiredPremium { get; set; }

    public decimal RmdAmount { get; set; }

    /// <summary>
    /// Coverage.TEFRAAdditionalPremiumLimit is a string, so this decimal must be converted to text
    /// before it goes on the coverage card.
    /// </summary>
    public decimal TEFRAAdditionalPremiumLimit { get; set; }

    public decimal TotalFaceAmount { get; set; }

    public decimal TotalLoanPayoff { get; set; }

    public decimal ValueAvailableForCashLoan { get; set; }

    #endregion

    #region Codes and options

    public string? AnnuityType { get; set; }

    public string? BenefitResponsiveRiderIndicator { get; set; }

    public string? BillOptionCode { get; set; }

    public string? CollateralAssignIndicator { get; set; }

    public string? CostBasisIndicator { get; set; }

    public string? ContributionFrequency { get; set; }

    public string? DeathBenefitType { get; set; }

    public string? DividentOption { get; set; }

    /// <summary>
    /// This field and the five other variable product options here match the string properties of
    /// VaraibleProductFeatures by name.
    /// </summary>
    public string? DollarCostAveraging { get; set; }

    public string? LastLoanInterestStatus { get; set; }

    public string? LimitedPowerofAttorney { get; set; }

    public string? LoanAllowedIndicator { get; set; }

    public string? PaymentFrequency { get; set; }

    public string? PaymentType { get; set; }

    public string? PhonePrivileges { get; set; }

    public string? PlanType { get; set; }

    public string? PortfolioRebalancing { get; set; }

    public string? RBStatus { get; set; }

    public string? RebalancingFrequency { get; set; }

    public string? RiderName { get; set; }

    public string? RmdFlag { get; set; }

    public string? SignatureCode { get; set; }

    public string? SuspendCode { get; set; }

    public string? SystematicWithdrawals { get; set; }

    #endregion

    #region Lists

    /// <summary>
    /// Each list is nullable, so code must check for null before counting or looping.
    /// </summary>
    public List<FundInformation>? FundInfoList { get; set; }

    public List<Loan>? LoansList { get; set; }

    /// <summary>
    /// Rider entries keep BenefitAmount as text, so the amounts in this list are not decimals like
    /// the ones above.
    /// </summary>
    public List<Rider>? RiderList { get; set; }

    #endregion
}
