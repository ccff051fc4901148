using Newtonsoft.Json;

namespace PelveTra.Models;

/// <summary>
/// Tokens given by the sign-in service.
/// </summary>
public class AuthToken
{
    [JsonProperty("access_token")]
    public string? AccessToken { get; set; }

    [JsonProperty("id_token")]
    public string? IdToken { get; set; }

    [JsonProperty("refresh_token")]
    public string? RefreshToken { get; set; }

    [JsonProperty("token_type")]
    public string? TokenType { get; set; }

    /// <summary>
    /// Lifetime of the access token in seconds.
    /// </summary>
    [JsonProperty("expires_in")]
    public int ExpiresIn { get; set; }
}

/// <summary>
/// Profile of the signed-in user.
/// </summary>
public class UserInfo
{
    public string? Email { get; set; }

    public List<UserAccount>? UserAccounts { get; set; }
}

/// <summary>
/// What the id token says of the user.
/// </summary>
public class Auth0UserInfo
{
    [JsonProperty("nickname")]
    public string? UserName { get; set; }

    public string? Email { get; set; }
}
