using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelveTra.Models;
/// <summary>
/// Root of the mobile settings document; missing sections stay null.
/// </summary>
public class CustomerAppMobileConfiguration
{
    /// <summary>
    /// Gets or sets the version information.
    /// </summary>
    public VersionInfo? VersionInfo { get; set; }

    /// <summary>
    /// Gets or sets the maintenance information.
    /// </summary>
    public MaintanenceInfo? MaintanenceInfo { get; set; }

    /// <summary>
    /// Gets or sets the business and terms information.
    /// </summary>
    public BusinessAndTermsInfo? BusinessAndTermsInfo { get; set; }

    /// <summary>
    /// Gets or sets the invalid social security number tax information.
    /// </summary>
    public InvalidSsnTinInfo? InvalidSsnTinInfo { get; set; }

    /// <summary>
    /// Gets or sets the enablefeature.
    /// </summary>
    public Enablefeatures? Enablefeature { get; set; }
}

public class VersionInfo
{
    /// <summary>
    /// Whether the upgrade is Mandatory or not (1/ 0).
    /// </summary>
    public string? IsMandatory { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance is Upgrade mandatory.
    /// </summary>
    public bool IsAppUpgradeMandatory
    {
        get
        {
            // Only "1", after trimming, means mandatory; "0", null, blanks or anything else mean
            // optional.
            return !string.IsNullOrWhiteSpace(this.IsMandatory) && this.IsMandatory.Trim() == "1";
        }
    }

    /// <summary>
    /// Gets or sets the app store version.
    /// </summary>
    [JsonProperty("Version")]
    public string? AppStoreVersion { get; set; }
}

/// <summary>
/// Dates stay as strings, so parsing and time zone handling are up to the caller.
/// </summary>
public class MaintanenceInfo
{
    /// <summary>
    /// Gets or sets the start date.
    /// </summary>
    public string? StartDate { get; set; }

    /// <summary>
    /// Gets or sets the end date.
    /// </summary>
    public string? EndDate { get; set; }

    /// <summary>
    /// Gets or sets the alert text.
    /// </summary>
    public string? AlertText { get; set; }
}

public class BusinessAndTermsInfo
{
    /// <summary>
    /// Gets or sets the consent to do business.
    /// </summary>
    [JsonProperty("ConsentToDoBusiness")]
    public string? ConsentToDoBusinessText { get; set; }

    /// <summary>
    /// Gets or sets the terms and conditions.
    /// </summary>
    [JsonProperty("TermsAndConditions")]
    public string? TermsAndConditionsText { get; set; }
}

/// <summary>
/// Lists of values treated as invalid; nothing here validates the format of the entries.
/// </summary>
public class InvalidSsnTinInfo
{
    /// <summary>
    /// Gets or sets the in valid SSNs.
    /// </summary>
    [JsonProperty("InValidSSNs")]
    public List<string>? InvalidSSNs { get; set; }

    /// <summary>
    /// Gets or sets the in valid TINs.
    /// </summary>
    [JsonProperty("InValidTINs")]
    public List<string>? InvalidTINs { get; set; }
}

public class Enablefeatures
{
    /// <summary>
    /// Gets or sets a value indicating whether [enable user activity].
    /// </summary>
    /// <value><c>true</c> if [enable user activity]; otherwise, <c>false</c>.</value>
    public bool EnableUserActivity { get; set; }
}
