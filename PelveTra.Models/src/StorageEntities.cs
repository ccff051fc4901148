using Newtonsoft.Json;
using SQLite;

namespace PelveTra.Models;

/// <summary>
/// Setting kept on the device (push token, remember me, last sign-in dates, ...), by key.
/// </summary>
public class Configuration
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public string? Key { get; set; }

    public string? Value { get; set; }
}

/// <summary>
/// What the app remembers of each customer who signed in on this device.
/// </summary>
public class CustomerLogin
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public string? CustomerId { get; set; }

    public DateTime LoginTime { get; set; }

    public int LoginCount { get; set; }

    public bool HasAutoPaymentFeatureDismissed { get; set; }

    public bool HasDeviceRegistered { get; set; }

    public bool HasFeedbackActionTaken { get; set; }

    public bool HasWelcomeSetupDone { get; set; }
}

/// <summary>
/// New business policy whose agent popup was shown to the customer.
/// </summary>
public class NBPolicyInfo
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public string? CustomerId { get; set; }

    public string? PolicyNumber { get; set; }

    public bool HasAgentPopupShown { get; set; }
}

/// <summary>
/// Policy document known to the customer, and whether it was opened.
/// </summary>
public class PolicyDocumentsInfo
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public string? CustomerId { get; set; }

    public string? DocumentId { get; set; }

    public DateTime DocumentDate { get; set; }

    public bool IsRead { get; set; }
}

/// <summary>
/// Returned payment card the customer dismissed.
/// </summary>
public class DismissedReturnedPaymentInfo
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public string? CustomerId { get; set; }

    public string? PolicyNumber { get; set; }

    public string? PaymentType { get; set; }

    public string? LoanCode { get; set; }

    public string? TransactionDate { get; set; }
}

/// <summary>
/// Entry of the server's user-activity event catalogue, kept on the device.
/// </summary>
public class UserActivityEvent
{
    [PrimaryKey, AutoIncrement]
    [JsonIgnore]
    public int Id { get; set; }

    public int EventId { get; set; }

    /// <summary>
    /// Event text; may hold a placeholder such as &lt;TAB_NAME&gt;.
    /// </summary>
    public string? Event { get; set; }
}

/// <summary>
/// Response of the user-activity event catalogue service.
/// </summary>
public class UserActivityDataEventResponse
{
    public List<UserActivityEvent>? UserActivityEvents { get; set; }
}

/// <summary>
/// User activity waiting on the device to be uploaded.
/// </summary>
public class UserActivityData
{
    [PrimaryKey, AutoIncrement]
    [JsonIgnore]
    public int Id { get; set; }

    public string? PartyId { get; set; }

    public string? PartyName { get; set; }

    public string? PartyRole { get; set; }

    public string? PolicyNumber { get; set; }

    public int EventId { get; set; }

    public string? EventName { get; set; }

    public string? CreatedDate { get; set; }

    public string? CreatedBy { get; set; }

    public string? AdditionalInfo { get; set; }
}
