namespace PelveTra.Models;

/// <summary>
/// One policy of the customer, as listed in the customer details ("Policies"). The full record of
/// the policy is attached later in <see cref="PolicyDetails"/>.
/// Dates are yyyyMMdd strings ("00000000" empty, "99999999" paid up).
/// </summary>
public class Policy
{
    #region Summary

    public string? PolicyNumber { get; set; }

    public string? SystemCode { get; set; }

    public string? CompanyCode { get; set; }

    public string? DerivedCompanyCode { get; set; }

    public string? StatutoryCompanyCode { get; set; }

    public string? ProductClass { get; set; }

    public string? ProductCode { get; set; }

    public string? ProductName { get; set; }

    public string? PlanCode { get; set; }

    public string? AnnuityType { get; set; }

    /// <summary>
    /// "V" variable, "F" fixed.
    /// </summary>
    public string? InterestType { get; set; }

    public string? PolicyStatus { get; set; }

    public string? PolicyStatusCode { get; set; }

    public string? RestrictionCode { get; set; }

    public string? BusinessValidationFlag { get; set; }

    public string? ContractRoleAssignmentIdentifier { get; set; }

    public string? EmployerId { get; set; }

    public string? PolicyIssueState { get; set; }

    public string? ServicingAgentName { get; set; }

    /// <summary>
    /// Servicing agent's phone and email, read by the agent card (BaseViewModel.SetupAgentCard).
    /// </summary>
    public string? ServicingAgentPhone { get; set; }

    public string? ServicingAgentEmail { get; set; }

    public string? PaymentType { get; set; }

    public string? PaymentFrequency { get; set; }

    public string? AcceptanceDate { get; set; }

    public string? EndOfTerm { get; set; }

    public string? LastPremiumDate { get; set; }

    public string? NextPaymentDate { get; set; }

    public string? NextScheduledPaymentDate { get; set; }

    public string? PolicyMaturityDate { get; set; }

    #endregion

    #region Amounts

    public decimal AccumulatedCashValue { get; set; }

    public decimal AnnualPremium { get; set; }

    public decimal CashValue { get; set; }

    public decimal ContributionAmount { get; set; }

    public decimal LoanPayoff { get; set; }

    public decimal NetDeathBenefit { get; set; }

    public decimal NetDue { get; set; }

    public decimal NextScheduledPaymentAmount { get; set; }

    #endregion

    #region Roles and details

    public List<Party>? Owners { get; set; }

    public List<Party>? Insured { get; set; }

    public List<Beneficiary>? BeneficiaryDetails { get; set; }

    public PolicyDetails? PolicyDetails { get; set; }

    #endregion

    #region Status flags sent by the server

    public bool IsInactive { get; set; }

    public bool IsNoInfo { get; set; }

    public bool IsRestricted { get; set; }

    /// <summary>
    /// Single premium deferred annuity.
    /// </summary>
    public bool IsSPDAnnuity { get; set; }

    public bool IsFlexiblePremiumAnnuity { get; set; }

    public bool IsBalancedOpportunityPolicy { get; set; }

    public bool IsReinstatementPolicy { get; set; }

    #endregion

    #region Product flags derived from the product class and system code

    /// <summary>
    /// Set by the client on the policy whose details are shown.
    /// </summary>
    public bool IsCurrentPolicy { get; set; }

    private string ProductClassKey => this.ProductClass?.Trim().ToUpper() ?? string.Empty;

    public bool IsWholeLife => this.ProductClassKey == "WHOLE LIFE";

    public bool IsTermLife => this.ProductClassKey == "TERM LIFE";

    public bool IsUniversalLife => this.ProductClassKey == "UNIVERSAL LIFE";

    /// <summary>
    /// "lifescope" is the indexed universal life product, as on the policy card.
    /// </summary>
    public bool IsIndexUniversalLife => this.ProductClassKey == "INDEXED UNIVERSAL LIFE" || this.ProductClassKey == "LIFESCOPE";

    public bool IsVariableUniversalLife => this.ProductClassKey == "VARIABLE UNIVERSAL LIFE";

    /// <summary>
    /// Every annuity class ("AnnuityFixed", "AnnuityIndexed", variable annuities).
    /// </summary>
    public bool IsAnnuity => this.ProductClassKey.Contains("ANNUITY");

    public bool IsVariableAnnuity => this.IsAnnuity && this.ProductClassKey.Contains("VARIABLE");

    /// <summary>
    /// Annuity on the LSWVTG (VAN 14) system.
    /// </summary>
    public bool IsVAN14Annuity => this.IsAnnuity && this.SystemCode?.Trim().ToUpper() == "LSWVTG";

    public bool IsLife => !this.IsAnnuity;

    #endregion
}

/// <summary>
/// One beneficiary of a policy: a party with its relationship to the insured, whether it is a
/// primary or contingent beneficiary and its share in percent.
/// </summary>
public class Beneficiary : Party
{
    public string? Relationship { get; set; }

    /// <summary>
    /// "Primary" or "Contingent".
    /// </summary>
    public string? BeneficiaryType { get; set; }

    public decimal Percentage { get; set; }
}

/// <summary>
/// One rider of a policy (<see cref="PolicyDetails.RiderList"/>).
/// </summary>
public class Rider
{
    public string? RiderType { get; set; }

    public string? RiderFirstName { get; set; }

    /// <summary>
    /// Arrives as text ("$1,500.00") and is replaced by the formatted amount.
    /// </summary>
    public string? BenefitAmount { get; set; }

    public string? PayoutPercentage { get; set; }

    /// <summary>
    /// Set by the client.
    /// </summary>
    public string? RiderDisplayName { get; set; }

    /// <summary>
    /// Set by the client.
    /// </summary>
    public bool IsTooltipInfoAvailable { get; set; }
}
