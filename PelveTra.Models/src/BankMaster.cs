namespace PelveTra.Models;

/// <summary>
/// Bank master record of the customer, as returned by the payment search and payment services:
/// payors, their wallets (bank accounts), the policies paid from each wallet and their payments.
/// </summary>
public class BankMaster
{
    public string? UserID { get; set; }

    public string? DataSrc { get; set; }

    public List<Payor>? Payors { get; set; }

    public List<Transaction>? Transactions { get; set; }
}

/// <summary>
/// Person who pays for policies, with the profile data sent along with a payment.
/// </summary>
public class Payor
{
    public string? ProfileName { get; set; }

    public string? FirstName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public string? ProfileEmail { get; set; }

    public string? ProfileHomePhn { get; set; }

    public string? ProfileAddrLine1 { get; set; }

    public string? ProfileAddrLine2 { get; set; }

    public string? ProfileAddrLine3 { get; set; }

    public string? ProfileAddrCity { get; set; }

    public string? ProfileAddrState { get; set; }

    public string? ProfileAddrZip { get; set; }

    public List<Wallet>? Wallets { get; set; }
}

/// <summary>
/// Bank account of a payor. Routing number, account number and the account/card indicator arrive
/// encrypted.
/// </summary>
public class Wallet
{
    public int BankId { get; set; }

    public string? BankName { get; set; }

    public string? BankTrnRtngNbr { get; set; }

    public string? BankAcctOrCrdNumber { get; set; }

    public string? BankAcctOrCrdIndc { get; set; }

    /// <summary>
    /// "C" checking, "S" savings.
    /// </summary>
    public string? AccountType { get; set; }

    public bool IsClosed { get; set; }

    public string? RecUpdatedBy { get; set; }

    public string? RecUpdatedDate { get; set; }

    public List<MetaData>? MetaData { get; set; }

    public List<BankMasterPolicy>? Policies { get; set; }
}

/// <summary>
/// Policy paid from a wallet.
/// </summary>
public class BankMasterPolicy
{
    public string? AdminPolicyNumber { get; set; }

    public string? AdminSysCd { get; set; }

    public string? AdminSysCdLEG { get; set; }

    public string? CoCd { get; set; }

    public string? LineOfBusinessCode { get; set; }

    public string? PolStatus { get; set; }

    public string? BillMethod { get; set; }

    public string? SuspCode { get; set; }

    public string? VarProdFl { get; set; }

    public string? RecUpdatedBy { get; set; }

    public List<MetaData>? MetaData { get; set; }

    public List<Payment>? Payments { get; set; }
}

/// <summary>
/// One payment of a policy. PaymentType RGP/RGLN are recurring, OTP/OTLN one-time; DraftDate is
/// yyyyMMdd; PaymentYear has two digits.
/// </summary>
public class Payment
{
    public string? MelleliaId { get; set; }

    public string? AchProviderId { get; set; }

    public string? DataSrc { get; set; }

    public string? PaymentType { get; set; }

    public string? LoanCode { get; set; }

    public decimal PaymentAmount { get; set; }

    public int PaymentFreq { get; set; }

    public string? DraftDate { get; set; }

    public string? DraftDay { get; set; }

    public int PaymentMonth { get; set; }

    public int PaymentYear { get; set; }

    public string? TaxYear { get; set; }

    public string? PayToName { get; set; }

    public bool IsSkipPayment { get; set; }

    /// <summary>
    /// "True"/"False".
    /// </summary>
    public string? IsSkipped { get; set; }

    public string? RecUpdatedBy { get; set; }
}

/// <summary>
/// Change made to the bank master of a policy. TransTypes: 1 one-time payment, 2 recurring
/// payment, 3 bank change, 7 profile change.
/// </summary>
public class Transaction
{
    public string? AdminPolicyNumber { get; set; }

    public string? AdminSysCd { get; set; }

    public List<int>? TransTypes { get; set; }
}

/// <summary>
/// Key/value pair attached to a wallet or a bank master policy.
/// </summary>
public class MetaData
{
    public string? Key { get; set; }

    public string? Value { get; set; }
}

/// <summary>
/// Body of the payment search: the policies whose bank master is asked for.
/// </summary>
public class BankMasterRequest
{
    public List<BankMasterPolicyRequest>? PolicyNumbers { get; set; }
}

/// <summary>
/// One policy of <see cref="BankMasterRequest"/>; the policy number is sent encrypted.
/// </summary>
public class BankMasterPolicyRequest
{
    public string? AdminPolicyNumber { get; set; }

    public string? AdminSysCd { get; set; }
}

/// <summary>
/// Bank account as the customer enters or edits it for a payment.
/// </summary>
public class BankAccountDetails
{
    public string? BankId { get; set; }

    public string? EditBankName { get; set; }

    public string? BankRoutingNumber { get; set; }

    public string? BankAccountNumber { get; set; }

    public string? ReTypeAccountNumber { get; set; }

    public string? AccountType { get; set; }

    public bool IsUpdated { get; set; }
}
