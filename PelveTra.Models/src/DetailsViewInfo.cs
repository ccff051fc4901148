namespace PelveTra.Models;

/// <summary>
/// Everything the policy summary shows, built by the client from the policy and its details.
/// </summary>
public class DetailsViewInfo
{
    public Coverage? CoverageInfo { get; set; }

    public PolicyCoverageDetails? PolicyInfo { get; set; }

    public PolicyOwnerDetails? PolicyOwnerInfo { get; set; }

    public AdditionalBenefit? AdditionalBenefitsInfo { get; set; }

    public VaraibleProductFeatures? VaraibleProductFeaturesInfo { get; set; }

    public RiderDetail? RiderDetailInfo { get; set; }
}

/// <summary>
/// Coverage card of the policy summary.
/// </summary>
public class Coverage
{
    public List<string>? InsuredList { get; set; }

    public string? DeathBenefit { get; set; }

    public string? CoverageEffectiveDate { get; set; }

    public string? TermConversionDate { get; set; }

    public bool IsTermConversionDateVisible { get; set; }

    public string? EndOfTerm { get; set; }

    public bool IsEndOfTermVisible { get; set; }

    public bool IsMECLimitVisible { get; set; }

    public string? MECLimit { get; set; }

    public string? MECLimitDate { get; set; }

    public string? TEFRAAdditionalPremiumLimit { get; set; }
}

/// <summary>
/// Policy information card of the policy summary.
/// </summary>
public class PolicyCoverageDetails
{
    public string? ProductName { get; set; }

    public string? PolicyType { get; set; }

    public string? PolicyNumber { get; set; }

    public bool IsInsuredNameVisible { get; set; }

    public string? InsuredNameLabel { get; set; }

    public List<string>? InsuredList { get; set; }

    public string? ServicingAgent { get; set; }

    public bool IsPlanTypeVisible { get; set; }

    public string? PlanType { get; set; }

    public bool IsEffectiveDateVisible { get; set; }

    public string? IssueDate { get; set; }

    public string? EffectiveDate { get; set; }

    public string? DividendOption { get; set; }

    public bool IsRMDAmountVisible { get; set; }

    public string? RMDAmount { get; set; }

    public bool IsFITProductInfoVisible { get; set; }
}

/// <summary>
/// Owner card of the policy summary.
/// </summary>
public class PolicyOwnerDetails
{
    public string? OwnerName { get; set; }

    public string? JointOwnersLabel { get; set; }

    public List<string>? JointOwners { get; set; }

    public string? Address1 { get; set; }

    public string? AddressCityStateZip { get; set; }

    public string? Email { get; set; }

    public string? MobilePhone { get; set; }

    public string? DayPhone { get; set; }

    public string? EveningPhone { get; set; }
}

/// <summary>
/// Additional benefits (riders) card of the policy summary.
/// </summary>
public class AdditionalBenefit
{
    public List<Rider>? RidersList { get; set; }

    public string? RiderCount { get; set; }

    public bool HasPCCRider { get; set; }

    public Rider? PCCRider { get; set; }
}

/// <summary>
/// Features of a variable product (spelling kept as the callers use it).
/// </summary>
public class VaraibleProductFeatures
{
    public string? PhonePrivileges { get; set; }

    public string? LimitedPowerofAttorney { get; set; }

    public string? DollarCostAveraging { get; set; }

    public string? PortfolioRebalancing { get; set; }

    public string? SystematicWithdrawals { get; set; }

    public string? RebalancingFrequency { get; set; }
}

/// <summary>
/// Income or death benefit rider card of the policy summary.
/// </summary>
public class RiderDetail
{
    public string? RiderName { get; set; }

    public bool IsEDB { get; set; }

    public bool IsGLIR { get; set; }

    public string? IncomeBase { get; set; }

    public string? EligibilityDate { get; set; }

    public string? Status { get; set; }

    public bool IsActive { get; set; }

    public bool ShowEligibilityDate { get; set; }

    public bool ShowAmount { get; set; }
}
