namespace PelveTra.Models;

/// <summary>
/// One account the signed-in user can act for (an individual or a trust).
/// </summary>
public class UserAccount
{
    public string? UserProfileId { get; set; }

    public string? ProfileId { get; set; }

    public string? ProfileName { get; set; }

    public string? ProfileIcon { get; set; }

    public string? ProfileSettingsMenuIcon { get; set; }

    /// <summary>
    /// Set on the account chosen.
    /// </summary>
    public bool IsCurrentUserAccount { get; set; }

    public List<Policy>? NewBusinessPolicyList { get; set; }
}
