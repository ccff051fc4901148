namespace PelveTra.Models;

/// <summary>
/// Stores the URL information.
/// </summary>
public class ServiceUrlInfo
{
    /// <summary>
    /// Gets or sets the operation.
    /// </summary>
    public ServiceType Operation { get; set; }

    /// <summary>
    /// Gets or sets the type of the request.
    /// </summary>
    public WebServiceRequestType RequestType { get; set; }

    /// <summary>
    /// Gets or sets the domain.
    /// </summary>
    public string? DNS { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is secure.
    /// </summary>
    public bool IsSecure { get; set; }

    /// <summary>
    /// Gets or sets the authentication information.
    /// </summary>
    public AuthToken? AuthenticationInfo { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [encoding required].
    /// </summary>
    public bool EncodingRequired { get; set; }

    /// <summary>
    /// Gets or sets the timeout.
    /// </summary>
    public int? Timeout { get; set; }

    /// <summary>
    /// Gets or sets the session ID.
    /// </summary>
    public string? SessionID { get; set; }
}
