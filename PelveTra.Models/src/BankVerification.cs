namespace PelveTra.Models;

/// <summary>
/// Banks found for a routing number.
/// </summary>
public class BankNameList
{
    public List<BankNameInfo>? Banks { get; set; }
}

/// <summary>
/// One bank of <see cref="BankNameList"/>.
/// </summary>
public class BankNameInfo
{
    public string? BankName { get; set; }

    public string? RoutingNumber { get; set; }
}

/// <summary>
/// Body of the bank account verification.
/// </summary>
public class VerifyBankAccountRequest
{
    public string? RoutingNumber { get; set; }

    public string? AccountNumber { get; set; }

    public string? AccountType { get; set; }
}

/// <summary>
/// Result of the bank account verification.
/// </summary>
public class VerifyBankAccountResponse
{
    public GiactAccountResponse? AccountResponse { get; set; }

    public string? BankName { get; set; }

    public string? BankAccountType { get; set; }
}

/// <summary>
/// Answer of the account verification service.
/// </summary>
public class GiactAccountResponse
{
    public string? ResponseCode { get; set; }
}
