// Stands in for the insurer's bank master (payment) service: paymentsearch, payments (make a
// payment, set up or change an automatic payment, skip a draft), deletepayments and the draft-date
// look-ups, over data/bankmaster.json. Bank account data is plain in the data and encrypted on the
// paymentsearch wire with the app's own AesEncryptionService.
using System.Globalization;
using Newtonsoft.Json.Linq;
using PelveTra.Utilities;

namespace PelveTra.Api;

/// <summary>
/// The bank master of each user and the changes payments make to it.
/// </summary>
public sealed class Payments(Store store)
{
    #region Private Members

    private static readonly AesEncryptionService Aes = new();
    private static readonly string[] WalletSecrets = ["BankTrnRtngNbr", "BankAcctOrCrdNumber", "BankAcctOrCrdIndc"];

    private JObject File => store["bankmaster"];

    #endregion

    #region Search

    /// <summary>
    /// The user's bank master limited to the asked policies (their numbers arrive encrypted); the
    /// wallets' routing number, account number and indicator are sent encrypted.
    /// </summary>
    public JObject Search(string username, JToken request)
    {
        var asked = request["PolicyNumbers"]?.Children<JObject>()
            .Select(p => Aes.Decrypt((string?)p["AdminPolicyNumber"])).ToHashSet() ?? [];
        var result = (JObject)BankMaster(username).DeepClone();
        foreach (var payor in result["Payors"]!.Children<JObject>().ToList())
        {
            foreach (var wallet in payor["Wallets"]!.Children<JObject>().ToList())
            {
                foreach (var policy in wallet["Policies"]!.Children<JObject>().Where(p => !asked.Contains((string?)p["AdminPolicyNumber"])).ToList())
                {
                    policy.Remove();
                }

                if (!wallet["Policies"]!.HasValues)
                {
                    wallet.Remove();
                    continue;
                }

                foreach (var field in WalletSecrets)
                {
                    wallet[field] = Aes.Encrypt((string?)wallet[field]);
                }
            }

            if (!payor["Wallets"]!.HasValues)
            {
                payor.Remove();
            }
        }

        return result;
    }

    #endregion

    #region Save and delete

    /// <summary>
    /// Stores the payments of the request (one payor, wallet and policy): one-time payments are
    /// added, an automatic payment replaces the one of its type, a skip marks the automatic
    /// payment skipped and moves it to its next draft, a bank change (transaction type 3) updates
    /// the wallet. The policy moves to the request's wallet. Returns what was stored, or an error.
    /// </summary>
    public (JObject? Result, string? Error) Save(string username, JObject request, bool isUpdate)
    {
        if (request.SelectToken("Payors[0].Wallets[0].Policies[0]") is not JObject requestPolicy)
        {
            return (null, "The payment has no policy.");
        }

        var requestPayor = (JObject)request["Payors"]![0]!;
        var requestWallet = (JObject)requestPayor["Wallets"]![0]!;
        var requestPayments = requestPolicy["Payments"]?.Children<JObject>().ToList() ?? [];
        var transTypes = request.SelectToken("Transactions[0].TransTypes")?.Values<int>().ToList() ?? [];
        foreach (var payment in requestPayments)
        {
            var type = Type(payment);
            if (type is "OTP" or "OTLN" && (decimal?)payment["PaymentAmount"] is not > 0)
            {
                return (null, "Please enter a payment amount.");
            }

            var draftDate = (string?)payment["DraftDate"];
            if ((bool?)payment["IsSkipPayment"] != true && !string.IsNullOrEmpty(draftDate) && string.CompareOrdinal(draftDate, Today) < 0)
            {
                return (null, "The payment date cannot be in the past.");
            }
        }

        if (string.IsNullOrWhiteSpace((string?)requestWallet["BankAcctOrCrdNumber"]) || string.IsNullOrWhiteSpace((string?)requestWallet["BankTrnRtngNbr"]))
        {
            return (null, "Please enter the bank account.");
        }

        var payor = Payor(username, requestPayor);
        var wallet = Wallet(payor, requestWallet, transTypes.Contains(3));
        var policy = MovePolicy(username, wallet, requestPolicy);
        var payments = (JArray)policy["Payments"]!;
        var saved = new JArray();
        foreach (var requestPayment in requestPayments)
        {
            var payment = (JObject)requestPayment.DeepClone();
            var type = Type(payment);
            var isRecurring = type is "RGP" or "RGLN";
            var existing = payments.Children<JObject>().FirstOrDefault(p =>
                (!string.IsNullOrEmpty((string?)payment["MelleliaId"]) && (string?)p["MelleliaId"] == (string?)payment["MelleliaId"])
                || (isRecurring && Type(p) == type && (string?)p["LoanCode"] == (string?)payment["LoanCode"]));
            if (isRecurring && (bool?)payment["IsSkipPayment"] == true)
            {
                payment = existing ?? payment;
                payment["IsSkipped"] = "True";
                payment["DraftDate"] = NextDraft((string?)payment["DraftDate"], (int?)payment["PaymentFreq"] ?? 12);
            }
            else if (isRecurring || isUpdate)
            {
                payment["MelleliaId"] = (string?)existing?["MelleliaId"] is { Length: > 0 } id ? id : NewMelleliaId();
                payment["IsSkipped"] = "False";
                existing?.Remove();
            }
            else
            {
                payment["MelleliaId"] = NewMelleliaId();
                payment["IsSkipped"] = "False";
            }

            payment["IsSkipPayment"] = false;
            if (payment.Parent is null)
            {
                payments.Add(payment);
            }

            saved.Add(payment.DeepClone());
        }

        store.Save("bankmaster");
        return (Answer(username, payor, wallet, policy, saved), null);
    }

    /// <summary>
    /// Deletes the request's payments (matched by MelleliaId, or by type, draft date and loan
    /// code) from the policy; returns what is left, or null when none was found.
    /// </summary>
    public JObject? Delete(string username, JObject request)
    {
        var policyNumber = (string?)request.SelectToken("Payors[0].Wallets[0].Policies[0].AdminPolicyNumber");
        var located = Locate(username, policyNumber);
        if (located is null)
        {
            return null;
        }

        var (payor, wallet, policy) = located.Value;
        var removed = 0;
        foreach (var asked in request.SelectToken("Payors[0].Wallets[0].Policies[0].Payments")?.Children<JObject>() ?? [])
        {
            var match = policy["Payments"]!.Children<JObject>().FirstOrDefault(p =>
                !string.IsNullOrEmpty((string?)asked["MelleliaId"])
                    ? (string?)p["MelleliaId"] == (string?)asked["MelleliaId"]
                    : Type(p) == Type(asked) && (string?)p["DraftDate"] == (string?)asked["DraftDate"] && (string?)p["LoanCode"] == (string?)asked["LoanCode"]);
            if (match is not null)
            {
                match.Remove();
                removed++;
            }
        }

        if (removed == 0)
        {
            return null;
        }

        store.Save("bankmaster");
        return Answer(username, payor, wallet, policy, (JArray)policy["Payments"]!.DeepClone());
    }

    #endregion

    #region Draft dates

    /// <summary>
    /// The automatic payment of the policy of the given type (RGP, or RGLN with a loan code).
    /// </summary>
    public JObject? Recurring(string username, string? policyNumber, string type = "RGP", string? loanCode = null) =>
        Locate(username, policyNumber)?.Policy["Payments"]!.Children<JObject>()
            .FirstOrDefault(p => Type(p) == type && (loanCode is null || (string?)p["LoanCode"] == loanCode));

    /// <summary>
    /// The automatic payment (RGP or RGLN) of the policy with the given frequency (the name that
    /// the app shows, such as "Quarterly"), of the given type when one is given.
    /// </summary>
    public JObject? AutoPayment(string username, string? policyNumber, string? frequency, string? type) =>
        Locate(username, policyNumber)?.Policy["Payments"]!.Children<JObject>()
            .FirstOrDefault(p => Type(p) is "RGP" or "RGLN" && (type is null || Type(p) == type.Trim().ToUpperInvariant())
                                 && (int?)p["PaymentFreq"] == DraftsPerYear(frequency));

    /// <summary>
    /// The number of drafts a year of a frequency name that the app shows; null for another one.
    /// </summary>
    private static int? DraftsPerYear(string? frequency) => frequency switch
    {
        "Monthly" => 12,
        "Quarterly" => 4,
        "Semi-Annualy" => 2,
        "Annual" => 1,
        "Semi-Monthly" => 24,
        "Semi-Weekly" => 26,
        _ => null
    };

    /// <summary>
    /// The draft after the given one (yyyyMMdd) for the number of drafts a year.
    /// </summary>
    public static string NextDraft(string? draftDate, int paymentsPerYear)
    {
        var date = DateTime.TryParseExact(draftDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.Today;
        var next = paymentsPerYear switch
        {
            24 => date.AddDays(15),
            26 => date.AddDays(14),
            > 0 and <= 12 => date.AddMonths(12 / paymentsPerYear),
            _ => date.AddMonths(1)
        };
        return next.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
    }

    #endregion

    #region Methods

    private static string Today => DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

    private static string? Type(JObject payment) => ((string?)payment["PaymentType"])?.Trim().ToUpperInvariant();

    private JObject BankMaster(string username)
    {
        var all = (JObject)File["BankMasters"]!;
        if (all[username] is not JObject bankMaster)
        {
            bankMaster = new JObject { ["UserID"] = username, ["DataSrc"] = "CUSTPORT", ["Payors"] = new JArray(), ["Transactions"] = new JArray() };
            all[username] = bankMaster;
        }

        return bankMaster;
    }

    private string NewMelleliaId()
    {
        var id = (int)File["NextMelleliaId"]!;
        File["NextMelleliaId"] = id + 1;
        return $"M-{id}";
    }

    private (JObject Payor, JObject Wallet, JObject Policy)? Locate(string username, string? policyNumber)
    {
        foreach (var payor in BankMaster(username)["Payors"]!.Children<JObject>())
        {
            foreach (var wallet in payor["Wallets"]!.Children<JObject>())
            {
                if (wallet["Policies"]!.Children<JObject>().FirstOrDefault(p => (string?)p["AdminPolicyNumber"] == policyNumber) is { } policy)
                {
                    return (payor, wallet, policy);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The payor of the request (by profile name), added with its profile when new.
    /// </summary>
    private JObject Payor(string username, JObject requestPayor)
    {
        var payors = (JArray)BankMaster(username)["Payors"]!;
        var name = (string?)requestPayor["ProfileName"];
        var payor = payors.Children<JObject>().FirstOrDefault(p => string.Equals((string?)p["ProfileName"], name, StringComparison.OrdinalIgnoreCase));
        if (payor is null)
        {
            payor = (JObject)requestPayor.DeepClone();
            payor["Wallets"] = new JArray();
            payors.Add(payor);
        }
        else
        {
            foreach (var field in new[] { "ProfileEmail", "ProfileHomePhn" })
            {
                if (!string.IsNullOrWhiteSpace((string?)requestPayor[field]))
                {
                    payor[field] = requestPayor[field];
                }
            }
        }

        return payor;
    }

    /// <summary>
    /// The wallet of the request: found by bank id or account, given the new account data on a
    /// bank change (the previous data kept in its metadata), or added with a new bank id.
    /// </summary>
    private JObject Wallet(JObject payor, JObject requestWallet, bool isBankChange)
    {
        var wallets = (JArray)payor["Wallets"]!;
        var bankId = (int?)requestWallet["BankId"] ?? 0;
        var wallet = wallets.Children<JObject>().FirstOrDefault(w => bankId != 0 && (int?)w["BankId"] == bankId)
            ?? wallets.Children<JObject>().FirstOrDefault(w => (string?)w["BankTrnRtngNbr"] == (string?)requestWallet["BankTrnRtngNbr"]
                                                               && (string?)w["BankAcctOrCrdNumber"] == (string?)requestWallet["BankAcctOrCrdNumber"]);
        if (wallet is null)
        {
            wallet = (JObject)requestWallet.DeepClone();
            var id = (int)File["NextBankId"]!;
            File["NextBankId"] = id + 1;
            wallet["BankId"] = id;
            wallet["BankAcctOrCrdIndc"] = string.IsNullOrWhiteSpace((string?)wallet["BankAcctOrCrdIndc"]) ? "A" : wallet["BankAcctOrCrdIndc"];
            wallet["IsClosed"] = false;
            wallet["Policies"] = new JArray();
            wallets.Add(wallet);
        }
        else if (isBankChange)
        {
            wallet["MetaData"] = requestWallet["MetaData"]?.DeepClone() ?? new JArray();
            foreach (var field in new[] { "BankName", "BankTrnRtngNbr", "BankAcctOrCrdNumber", "AccountType" })
            {
                wallet[field] = requestWallet[field];
            }

            wallet["IsClosed"] = false;
        }

        wallet["RecUpdatedBy"] = requestWallet["RecUpdatedBy"] ?? "hbcusp";
        wallet["RecUpdatedDate"] = Today;
        return wallet;
    }

    /// <summary>
    /// Puts the policy in the given wallet (a policy is paid from one wallet), keeping its payments.
    /// </summary>
    private JObject MovePolicy(string username, JObject wallet, JObject requestPolicy)
    {
        var policyNumber = (string?)requestPolicy["AdminPolicyNumber"];
        var current = Locate(username, policyNumber);
        var payments = current?.Policy["Payments"]?.DeepClone() ?? new JArray();
        current?.Policy.Remove();
        var policy = (JObject)requestPolicy.DeepClone();
        policy["Payments"] = payments;
        policy["SuspCode"] = current?.Policy["SuspCode"] ?? string.Empty;
        ((JArray)wallet["Policies"]!).Add(policy);
        return policy;
    }

    /// <summary>
    /// The answer of a payment call: one payor, wallet (account data plain) and policy with the
    /// given payments.
    /// </summary>
    private static JObject Answer(string username, JObject payor, JObject wallet, JObject policy, JArray payments)
    {
        var answerPolicy = (JObject)policy.DeepClone();
        answerPolicy["Payments"] = payments;
        var answerWallet = (JObject)wallet.DeepClone();
        answerWallet["Policies"] = new JArray(answerPolicy);
        var answerPayor = (JObject)payor.DeepClone();
        answerPayor["Wallets"] = new JArray(answerWallet);
        return new JObject
        {
            ["UserID"] = username,
            ["DataSrc"] = "CUSTPORT",
            ["Payors"] = new JArray(answerPayor),
            ["Transactions"] = new JArray()
        };
    }

    #endregion
}
