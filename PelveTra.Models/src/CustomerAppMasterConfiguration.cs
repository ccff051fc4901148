using Newtonsoft.Json;

namespace PelveTra.Models;
/// <summary>
/// Root of the server settings document; every section may be missing, so callers check for null.
/// </summary>
public class CustomerAppMasterConfiguration
{
    public NewFeatureConfiguration? NewFeatureConfiguration { get; set; }

    public AntifruadRestrictionConfiguration? AntifruadRestrictionConfiguration { get; set; }

    public StateAddentumDetails? StateAddentumDetails { get; set; }

    public InboxMessageConfiguration? InboxConfiguration { get; set; }

    public ProductDetailsConfiguration? PolicyProductConfiguration { get; set; }

    public RequestFundConfiguration? RequestLoanConfiguration { get; set; }
    
    public ChangeBeneficiaryConfiguration? ChangeBeneficiaryConfiguration { get; set; }
    public ChangeAllocationConfiguration? ChangeAllocationConfiguration { get; set; }
}

/// <summary>
/// Addenda are listed per state code; nothing here enforces one entry per code.
/// </summary>
public class StateAddentumDetails
{
    public List<StateAddentumInfo>? AddentumInfo { get; set; }
}

public class StateAddentumInfo
{
    public string? StateCode { get; set; }
    public string? StateAddentum { get; set; }
}

public class AntifruadRestrictionConfiguration
{
	public List<string>? AllowedCountryList { get; set; }
}

public class InboxMessageConfiguration
{
    /// <summary>
    /// Gets or sets the inbox message list.
    /// </summary>        
    [JsonProperty("LstConfigurationInfo")]
    public List<InboxMessage>? InboxMessageList { get; set; }

    public class InboxMessage
    {
        public int EventId { get; set; }

        public string? AppTitle { get; set; }

        public string? AppMessage { get; set; }
    }
}

public class ProductDetailsConfiguration
{
    /// <summary>
    /// Provides the information about the policy product line
    /// </summary>
    [JsonProperty("LstpolictPolicyProductInfo")]
    public List<ProductDetails>? ProductDetailsList { get; set; }

    public class ProductDetails
    {
        /// <summary>
        /// User friendly marketing name
        /// </summary>
        public string? DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Product Details content.
        /// </summary>
        [JsonProperty("Policy Overview - Mobile")]
        public string? ProductDetailsContent { get; set; }
    }
}

public class RequestFundConfiguration
{
    /// <summary>
    /// Gets or sets the fields required for antifruad restriction logic.
    /// </summary>
    [JsonProperty("AntifruadRestrictions")]
    public RequestLoanRestrictions? RequestLoanRestrictions { get; set; }

    /// <summary>
    /// Gets or sets the minimum and maximum loan amounts
    /// </summary>
    public LoanAmountConfigurations? LoanAmountConfigurations { get; set; }

    /// <summary>
    /// Gets or sets the minimum and maximum withdrawal amounts.
    /// </summary>
    public WithDrawalAmountConfigurations? WithDrawalAmountConfigurations { get; set; }

    /// <summary>
    /// Gets or sets the list of loan types available for the policies.
    /// </summary>
    public LoanTypeConfigurations? LoanTypeConfigurations { get; set; }

    /// <summary>
    /// Gets or sets the STP configuration.
    /// </summary>
    public StpConfiguration? StpConfiguration { get; set; }

    /// <summary>
    /// Gets or sets the life loan warning content.
    /// </summary>
    public List<string>? LifeWarningContent { get; set; }
}

/// <summary>
/// No fields, so any content the server sends for this section is ignored.
/// </summary>
public class ChangeBeneficiaryConfiguration
{

}

public class NewFeatureConfiguration
{
    /// <summary>
    /// Gets or sets the new feature visibility in days.
    /// </summary>
    public int NewFeatureVisibilityInDays { get; set; }

    /// <summary>
    /// Gets or sets the new feature document name.
    /// </summary>
    public string? NewFeatureDocumentName { get; set; }

    /// <summary>
    /// Gets or sets the new feature content.
    /// </summary>
    public string? Content { get; set; }
}

/// <summary>
/// Every limit arrives as a string, so callers parse it and must handle null or non-numeric values.
/// </summary>
public class RequestLoanRestrictions
{
    /// <summary>
    /// Gets or sets the value to check address change request submitted.
    /// </summary>
    public string? AddressChangeRequestSubmittedCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the value to check password reset.
    /// </summary>
    public string? LastPasswordResetCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the value to check bank record updated.
    /// </summary>
    public string? BankRecordUpdatedCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the value to check policy address updated.
    /// </summary>
    public string? PolicyAddressUpdatedCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the value to check loan payment made.
    /// </summary>
    public string? LoanPaymentMadeCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the value to check beneficiary.
    /// </summary>
    public string? ChangeBeneficiaryCheckDaysLoan { get; set; }

    /// <summary>
    /// Gets or sets the value to check emaiId updated.
    /// </summary>
    public string? EmailIdUpdatedCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the value to check mobile number updated.
    /// </summary>
    public string? MobileNumberUpdatedCheckDays { get; set; }

    /// <summary>
    /// Gets or sets the loan submission limit in days.
    /// </summary>
    public string? LoanSubmissionLimitDays { get; set; }

    /// <summary>
    /// Gets or sets the policy inforce check limit.
    /// </summary>
    public string? PolicyInforceCheckLimit { get; set; }
}

/// <summary>
/// Amount limits are strings and need parsing; the per-product lists carry whole-number amounts.
/// </summary>
public class LoanAmountConfigurations
{
    /// <summary>
    /// Gets or sets the minimum annuity loan amount.
    /// </summary>
    public string? MinimumAnnuityLoanAmount { get; set; }

    /// <summary>
    /// Gets or sets the maximum annuity loan amount.
    /// </summary>
    public string? MaximumAnnuityLoanAmount { get; set; }

    /// <summary>
    /// Gets or sets the minimum life loan amount.
    /// </summary>
    public string? MinimumLifeLoanAmount { get; set; }

    /// <summary>
    /// Gets or sets the maximum life loan amount.
    /// </summary>
    public string? MaximumLifeLoanAmount { get; set; }

    /// <summary>
    /// Gets or sets the product names which contains the minimum amount value based on stp status.
    /// </summary>
    [JsonProperty("ProductNameContainsMinLoanAmountList")]
    public List<NameAmountPair>? ProductNameContainsMinAmountList { get; set; }

    /// <summary>
    /// Gets or sets the procut names which equals the minimum amount value based on stp status.
    /// </summary>
    [JsonProperty("ProductNameMinLoanAmountList")]
    public List<NameAmountPair>? ProductNameMinAmountList { get; set; }
}

/// <summary>
/// Same layout as the loan amounts, with an extra list keyed by the start of the policy number.
/// </summary>
public class WithDrawalAmountConfigurations
{
    /// <summary>
    /// Gets or sets the minimum annuity withdrawal amount.
    /// </summary>
    public string? MinimumAnnuityWithDrawalAmount { get; set; }

    /// <summary>
    /// Gets or sets the maximum annuity withdrawal amount.
    /// </summary>
    public string? MaximumAnnuityWithDrawalAmount { get; set; }

    /// <summary>
    /// Gets or sets the minimum life withdrawal amount.
    /// </summary>
    public string? MinimumLifeWithDrawalAmount { get; set; }

    /// <summary>
    /// Gets or sets the maximum life withdrawal amount.
    /// </summary>
    public string? MaximumLifeWithDrawalAmount { get; set; }

    /// <summary>
    /// Gets or sets the list of policy numbers starting with particular digits with minimum amount.
    /// </summary>
    [JsonProperty("PolicyStartsWithNameMinimumWithDrawalAmount")]
    public List<NameAmountPair>? PolicyNumberStartsWithMinAmountList { get; set; }

    /// <summary>
    /// Gets or sets the product names which contains the minimum amount value based on stp status.
    /// </summary>
    [JsonProperty("ProductNameContainsMinWithdrawalAmountList")]
    public List<NameAmountPair>? ProductNameContainsMinAmountList { get; set; }

    /// <summary>
    /// Gets or sets the procut names which equals the minimum amount value based on stp status.
    /// </summary>
    [JsonProperty("ProductNameMinWithdrawalAmountList")]
    public List<NameAmountPair>? ProductNameMinAmountList { get; set; }
}

public class LoanTypeConfigurations
{
    /// <summary>
    /// Gets or sets the loan types.
    /// </summary>
    public List<LoanType>? LoanTypes { get; set; }

    /// <summary>
    /// Gets or sets the standard loan not allowed plan codes.
    /// </summary>
    public List<string>? StandardLoanNotallowedplancodes { get; set; }
}

/// <summary>
/// Both switches default to false when their keys are absent, so STP stays off unless the server
/// enables it.
/// </summary>
public class StpConfiguration
{
    /// <summary>
    /// Gets or sets the STP loan amount.
    /// </summary>
    public string? StpLoanAmount { get; set; }

    /// <summary>
    /// Gets or sets the stp allowed system codes.
    /// </summary>
    public List<string>? StpAllowedSystemCodes { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is stp enabled for loan.
    /// </summary>
    [JsonProperty("EnableLoanSTPProcessingforMobile")]
    public bool IsStpEnabledForLoan { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is stp enabled for withdrawal.
    /// </summary>
    [JsonProperty("EnableWithdrawalSTPProcessingforMobile")]
    public bool IsStpEnabledForWithdrawal { get; set; }

    /// <summary>
    /// Gets or sets the list of state code with maximum loan amount to process through stp.
    /// </summary>
    [JsonProperty("StpAllowedStatesLoanAmount")]
    public List<StateviseFundAmount>? StpAllowedStateMaxLoanAmountList { get; set; }

    /// <summary>
    /// Gets or sets the list of state code with maximum withdrawal amount to process through stp.
    /// </summary>
    [JsonProperty("StpAllowedStatesWithdrawalAmount")]
    public List<StateviseFundAmount>? StpAllowedStateMaxWithdrawalAmountList { get; set; }
}

/// <summary>
/// Handles the fields as name and amount pairs
/// </summary>
public class NameAmountPair
{
    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [JsonProperty("ProductName")]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the amount.
    /// </summary>
    public int Amount { get; set; }
}

/// <summary>
/// Amount is a string here and has to be parsed before any comparison.
/// </summary>
public class StateviseFundAmount
{
    /// <summary>
    /// Gets or sets the state code.
    /// </summary>
    public string? StateCode { get; set; }

    /// <summary>
    /// Gets or sets the amount.
    /// </summary>
    public string? Amount { get; set; }
}


public class LoanType
{
    /// <summary>
    /// Gets or sets the name of the loan type.
    /// </summary>
    public string? LoanTypeName { get; set; }

    /// <summary>
    /// Gets or sets the loan type code.
    /// </summary>
    public int LoanTypeCode { get; set; }

    /// <summary>
    /// Gets or sets the interest rate (percent) of a loan of this type.
    /// </summary>
    public decimal InterestRate { get; set; }
}

/// <summary>
/// Funds and allocation options are split into NY and other lists; each list maps from its own
/// server key.
/// </summary>
public class AllocationTemplate
{
    public string? CompanyCode { get; set; }

    public List<string>? PlanCodes { get; set; }

    [JsonProperty("LstProductInfoName")]
    public List<string>? Products { get; set; }

    /// <summary>
    /// Gets or sets the NY funds.
    /// </summary>
    [JsonProperty("NyFundInfo")]
    public List<FundDetails>? NYFunds { get; set; }

    [JsonProperty("OtherFundInfo")]
    public List<FundDetails>? OtherFunds { get; set; }

    [JsonProperty("NyAllocationInfo")]
    public List<string>? NYOptions { get; set; }

    [JsonProperty("OtherAllocationInfo")]
    public List<string>? OtherOptions { get; set; }
}

public class ChangeAllocationConfiguration
{
    public string? RefValidation { get; set; }

    /// <summary>
    /// Held as strings; how they are read is up to the callers.
    /// </summary>
    public string? RefIULValidation { get; set; }

    public string? BamlBarclaySuppressDate { get; set; }

    public bool IsAnnuityChangeAllocationsEnabled { get; set; }

    /// <summary>
    /// Gets or sets the allocation templates.
    /// </summary>
    [JsonProperty("LstChangeAllocationFundInfo")]
    public List<AllocationTemplate>? AllocationTemplateList { get; set; }
}
