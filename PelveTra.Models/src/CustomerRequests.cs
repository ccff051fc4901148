using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PelveTra.Models;

/// <summary>
/// Body that carries one value (the user name) to a service.
/// </summary>
public class ValueRequest<T>
{
    public ValueRequest(T value)
    {
        this.Value = value;
    }

    public T Value { get; set; }
}

/// <summary>
/// Body of the notification settings update.
/// </summary>
public class UpdateNotificationsRequest
{
    public string? Username { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    public string? Email { get; set; }

    public string? PhoneNumber { get; set; }

    public List<UserSignUp>? Notifications { get; set; }
}

/// <summary>
/// Body of the paperless preference update.
/// </summary>
public class UpdatePaperlessPreferenceRequest
{
    public string? UserId { get; set; }

    public string? CreatedBy { get; set; }

    public bool PaperLess { get; set; }

    public string? DataSource { get; set; }
}

/// <summary>
/// Contacts and addresses of the customer (contact information service).
/// </summary>
public class CustomerContactsResponse
{
    public List<ContactDetails>? Contacts { get; set; }

    public List<CustomerAddress>? Addresses { get; set; }
}

/// <summary>
/// Body of the address change.
/// </summary>
public class UpdateAddressRequest
{
    public List<CustomerAddress>? Addresses { get; set; }
}

/// <summary>
/// Body of the contact information change.
/// </summary>
public class UpdateContactRequest
{
    public List<ContactDetails>? Contacts { get; set; }
}

/// <summary>
/// Body of the password change.
/// </summary>
public class ChangePasswordRequest
{
    public string? Username { get; set; }

    public string? UserType { get; set; }

    public string? EmailId { get; set; }

    public string? CurrentPassword { get; set; }

    public string? NewPassword { get; set; }
}

/// <summary>
/// Body of the e-mail check made while registering.
/// </summary>
public class ValidateEmailRequest
{
    public string? Email { get; set; }

    public string? UserType { get; set; }
}

/// <summary>
/// Request (feedback, ...) recorded in the customer's transactions log.
/// </summary>
public class AddTransactionsRequest
{
    public string? CustomerLoginId { get; set; }

    public string? CustomerName { get; set; }

    public string? RequestType { get; set; }

    public string? Description { get; set; }
}

/// <summary>
/// Newest blog post of the RSS feed.
/// </summary>
public class FeedItem
{
    public string? Title { get; set; }

    public string? Description { get; set; }

    public string? Link { get; set; }

    public string? PublishDate { get; set; }

    public string? Image { get; set; }

    public string? Author { get; set; }

    public string? AuthorImage { get; set; }

    public bool IsAuthorImageVisible { get; set; }
}

/// <summary>
/// Message sent through the messenger: what happened (<see cref="Identifier"/>) and its value.
/// Identifiers: "deeplinkerror", "statements", "statementsreload", "bills", "billsreload".
/// </summary>
public class StringValueChangedMessage : ValueChangedMessage<string>
{
    public StringValueChangedMessage(string identifier, string value) : base(value)
    {
        this.Identifier = identifier;
    }

    public string Identifier { get; }
}
