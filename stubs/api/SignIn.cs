// Stands in for the insurer's sign-in service (a plain stand-in: seeded users and passwords from
// data/users.json, random opaque tokens, an unsigned id token, one-time passcodes written to this
// server's console instead of being e-mailed or texted).
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelveTra.Api;

/// <summary>
/// Sessions (access tokens) and one-time passcodes, held in memory; refresh tokens are kept with
/// the user so that a remembered sign-in survives a restart.
/// </summary>
public sealed class SignIn(Store store)
{
    #region Private Members

    private const int TOKEN_LIFETIME_SECONDS = 3600;
    private const int PASSCODE_LIFETIME_MINUTES = 10;

    private readonly Dictionary<string, (string Username, DateTime Expires)> accessTokens = new();
    private readonly Dictionary<string, (string Code, DateTime Expires)> passcodes = new(StringComparer.OrdinalIgnoreCase);

    #endregion

    #region Tokens

    /// <summary>
    /// The user signed in with this access token, or null when it is unknown or expired.
    /// </summary>
    public string? UserOf(string? authorization)
    {
        var token = authorization?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true ? authorization[7..].Trim() : null;
        if (token is null || !accessTokens.TryGetValue(token, out var session))
        {
            return null;
        }

        if (session.Expires < DateTime.UtcNow)
        {
            accessTokens.Remove(token);
            return null;
        }

        return store.User(session.Username) is null ? null : session.Username;
    }

    /// <summary>
    /// Signs in with a password or a refresh token; null when neither is valid.
    /// </summary>
    public JObject? Token(string? username, string? password, string? refreshToken)
    {
        JObject? user;
        if (!string.IsNullOrWhiteSpace(refreshToken))
        {
            user = store.Users.FirstOrDefault(u => u["RefreshTokens"]!.Values<string>().Contains(refreshToken));
        }
        else
        {
            user = store.User(username);
            if (user is null || (string?)user["Password"] != password)
            {
                return null;
            }
        }

        if (user is null)
        {
            return null;
        }

        var name = (string)user["Username"]!;
        var accessToken = NewToken();
        accessTokens[accessToken] = (name, DateTime.UtcNow.AddSeconds(TOKEN_LIFETIME_SECONDS));
        if (string.IsNullOrWhiteSpace(refreshToken))
        {
            refreshToken = NewToken();
            ((JArray)user["RefreshTokens"]!).Add(refreshToken);
            store.Save("users");
        }

        return new JObject
        {
            ["access_token"] = accessToken,
            ["refresh_token"] = refreshToken,
            ["id_token"] = IdToken(user),
            ["token_type"] = "Bearer",
            ["expires_in"] = TOKEN_LIFETIME_SECONDS
        };
    }

    /// <summary>
    /// Ends every session and remembered sign-in of the user.
    /// </summary>
    public void Revoke(string username)
    {
        foreach (var token in accessTokens.Where(t => t.Value.Username == username).Select(t => t.Key).ToList())
        {
            accessTokens.Remove(token);
        }
    }

    /// <summary>
    /// The user's profile and accounts (one per party the user signs in to).
    /// </summary>
    public JObject UserInfo(JObject user) => new()
    {
        ["Sub"] = user["Sub"],
        ["Username"] = user["Username"],
        ["Name"] = $"{user["FirstName"]} {user["LastName"]}",
        ["Email"] = user["Email"],
        ["PhoneNumber"] = user["Mobile"],
        ["LastPasswordReset"] = user["LastPasswordReset"],
        ["UserAccounts"] = new JArray(store.CustomersOf(user).Select(c => new JObject
        {
            ["UserProfileId"] = c["UserProfileId"],
            ["ProfileId"] = c["PartyId"],
            ["ProfileName"] = c["FullName"]
        }))
    };

    /// <summary>
    /// An unsigned JWT ("alg": "none") whose payload carries the user's name, e-mail and subject.
    /// </summary>
    private static string IdToken(JObject user)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var payload = new JObject
        {
            ["sub"] = user["Sub"],
            ["nickname"] = user["Username"],
            ["name"] = $"{user["FirstName"]} {user["LastName"]}",
            ["given_name"] = user["FirstName"],
            ["family_name"] = user["LastName"],
            ["email"] = user["Email"],
            ["email_verified"] = true,
            ["iat"] = now,
            ["exp"] = now + TOKEN_LIFETIME_SECONDS
        };
        return $"{Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}")}.{Base64Url(payload.ToString(Formatting.None))}.";
    }

    private static string Base64Url(string text) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    #endregion

    #region One-time passcodes

    /// <summary>
    /// Sends a new 6-digit passcode for a user (or, while registering, an e-mail address): here it
    /// is written to the console.
    /// </summary>
    public void SendPasscode(string key, string channel, string? to)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        passcodes[key] = (code, DateTime.UtcNow.AddMinutes(PASSCODE_LIFETIME_MINUTES));
        Console.WriteLine($"[one-time passcode by {channel}] {key} ({to}): {code}");
    }

    /// <summary>
    /// Checks a passcode; it stays usable until it expires or a password reset consumes it.
    /// </summary>
    public bool VerifyPasscode(string key, string? code, bool consume = false)
    {
        if (!passcodes.TryGetValue(key, out var sent) || sent.Expires < DateTime.UtcNow || sent.Code != code?.Trim())
        {
            return false;
        }

        if (consume)
        {
            passcodes.Remove(key);
        }

        return true;
    }

    /// <summary>
    /// A contact shown masked, as the passcode screen offers it.
    /// </summary>
    public static string Mask(string? contact, bool isEmail)
    {
        if (string.IsNullOrEmpty(contact))
        {
            return string.Empty;
        }

        if (isEmail)
        {
            var at = contact.IndexOf('@');
            return at <= 1 ? contact : contact[0] + new string('*', at - 1) + contact[at..];
        }

        return contact.Length <= 4 ? contact : new string('*', contact.Length - 4) + contact[^4..];
    }

    public static string Hash(string? contact) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(contact ?? string.Empty))).ToLowerInvariant();

    #endregion
}
