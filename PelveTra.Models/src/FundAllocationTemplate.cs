namespace PelveTra.Models;

/// <summary>
/// Used to hold the dropdownbox list of fund
/// </summary>
public class FundAllocationTemplate
{
    /// <summary>
    /// Gets or sets the company code.
    /// </summary>
    public string? CompanyCode { get; set; }

    /// <summary>
    /// Gets or sets the name of the template.
    /// </summary>
    public string? TemplateName { get; set; }

    /// <summary>
    /// Gets or sets the plan codes.
    /// </summary>
    public List<string>? PlanCodes { get; set; }

    /// <summary>
    /// Gets or sets the products.
    /// </summary>
    public List<string>? Products { get; set; }

    /// <summary>
    /// Gets or sets the NY funds.
    /// </summary>
    public Dictionary<string, string>? NYFunds { get; set; }

    /// <summary>
    /// Gets or sets the other funds.
    /// </summary>
    public Dictionary<string, string>? OtherFunds { get; set; }

    /// <summary>
    /// Gets or sets the NY options.
    /// </summary>
    public List<string>? NYOptions { get; set; }

    /// <summary>
    /// Gets or sets the other options.
    /// </summary>
    public List<string>? OtherOptions { get; set; }
}
