// Stands in for the data stores behind the insurer's API (customer master, policy administration,
// bank master, ledgers, inbox, sign-in directory). It holds the JSON files of data/ in memory and
// saves every change to a copy in the state folder, never to the seed files.
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelveTra.Api;

/// <summary>
/// The API's data: one JSON document per file of data/, read from the state copy when one exists.
/// </summary>
public sealed partial class Store
{
    #region Private Members

    private readonly string stateDirectory;
    private readonly Dictionary<string, JObject> files = new(StringComparer.OrdinalIgnoreCase);

    #endregion

    #region Constructor

    /// <param name="dataDirectory">the seed files</param>
    /// <param name="stateDirectory">where the changed files are saved and read back on the next start</param>
    public Store(string dataDirectory, string stateDirectory)
    {
        this.stateDirectory = stateDirectory;
        foreach (var seed in Directory.GetFiles(dataDirectory, "*.json"))
        {
            var name = Path.GetFileNameWithoutExtension(seed);
            var state = Path.Combine(stateDirectory, Path.GetFileName(seed));
            files[name] = File.Exists(state)
                ? Parse(File.ReadAllText(state))
                : Parse(ResolveDates(File.ReadAllText(seed)));
        }
    }

    #endregion

    #region Files

    private static readonly JsonSerializerSettings JsonSettings = new() { DateParseHandling = DateParseHandling.None };

    /// <summary>
    /// Parses JSON keeping date texts as they are written.
    /// </summary>
    public static JObject Parse(string json) =>
        string.IsNullOrWhiteSpace(json) ? new JObject() : JsonConvert.DeserializeObject<JToken>(json, JsonSettings) as JObject ?? new JObject();

    /// <summary>
    /// Parses a request body, which may also be an array or a bare value.
    /// </summary>
    public static JToken ParseToken(string json) =>
        string.IsNullOrWhiteSpace(json) ? new JObject() : JsonConvert.DeserializeObject<JToken>(json, JsonSettings) ?? new JObject();

    public JObject this[string name] => files[name];

    /// <summary>
    /// Writes the named files to the state folder.
    /// </summary>
    public void Save(params string[] names)
    {
        Directory.CreateDirectory(stateDirectory);
        foreach (var name in names)
        {
            File.WriteAllText(Path.Combine(stateDirectory, name + ".json"), files[name].ToString(Formatting.Indented));
        }
    }

    /// <summary>
    /// Seed dates are written relative to the day the data is first loaded: {d+30} is a yyyyMMdd
    /// date 30 days on, {mdy+30} the same as MM/dd/yyyy, {iso-12} an ISO 8601 time 12 days back.
    /// </summary>
    private static string ResolveDates(string json) => DateToken().Replace(json, match =>
    {
        var days = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
        return match.Groups[1].Value switch
        {
            "d" => DateTime.Today.AddDays(days).ToString("yyyyMMdd", CultureInfo.InvariantCulture),
            "mdy" => DateTime.Today.AddDays(days).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
            _ => DateTime.Now.AddDays(days).ToString("s", CultureInfo.InvariantCulture)
        };
    });

    [GeneratedRegex(@"\{(d|mdy|iso)([+-]\d+)\}")]
    private static partial Regex DateToken();

    #endregion

    #region Look-ups

    public IEnumerable<JObject> Users => this["users"]["Users"]!.Children<JObject>();

    public JObject? User(string? username) =>
        Users.FirstOrDefault(u => string.Equals((string?)u["Username"], username, StringComparison.OrdinalIgnoreCase));

    public IEnumerable<JObject> Customers => this["customers"]["Customers"]!.Children<JObject>();

    public JObject? Customer(string? partyId) => Customers.FirstOrDefault(c => (string?)c["PartyId"] == partyId);

    /// <summary>
    /// The parties (accounts) the user signs in to.
    /// </summary>
    public IEnumerable<JObject> CustomersOf(JObject user) =>
        user["PartyIds"]!.Values<string>().Select(Customer).OfType<JObject>();

    public IEnumerable<JObject> PolicyRecords => this["policies"]["Policies"]!.Children<JObject>();

    /// <summary>
    /// A policy record: Policy (summary), Details, Owners, Insured, Beneficiaries, CreditRates, Documents.
    /// </summary>
    public JObject? PolicyRecord(string? policyNumber) =>
        PolicyRecords.FirstOrDefault(p => (string?)p["Policy"]!["PolicyNumber"] == policyNumber?.Trim());

    /// <summary>
    /// The records of every policy held by one of the user's parties.
    /// </summary>
    public List<JObject> PoliciesOf(JObject user) => CustomersOf(user)
        .SelectMany(c => c["PolicyNumbers"]!.Values<string>())
        .Distinct().Select(PolicyRecord).OfType<JObject>().ToList();

    public JObject? UserPolicy(JObject user, string? policyNumber) =>
        PoliciesOf(user).FirstOrDefault(p => (string?)p["Policy"]!["PolicyNumber"] == policyNumber?.Trim());

    /// <summary>
    /// The customer request history of the user (created empty on first use).
    /// </summary>
    public JObject History(string username)
    {
        var all = (JObject)this["history"]["History"]!;
        if (all[username] is not JObject history)
        {
            history = JObject.FromObject(new
            {
                LoanRequests = Array.Empty<object>(),
                ChangeAllocationRequests = Array.Empty<object>(),
                ChangeBeneficiaryRequests = Array.Empty<object>(),
                AddressUpdateRequests = Array.Empty<object>()
            });
            all[username] = history;
        }

        return history;
    }

    /// <summary>
    /// Adds a request to the user's history with the current time.
    /// </summary>
    public void AddHistory(string username, string list, JObject item)
    {
        ((JArray)History(username)[list]!).Add(item);
        Save("history");
    }

    #endregion

    #region Parties

    /// <summary>
    /// A policy role party built from a customer (the Party shape).
    /// </summary>
    public JObject Party(JObject customer, string? roleId) => new()
    {
        ["PartyId"] = customer["PartyId"],
        ["PartyType"] = customer["PartyType"],
        ["ContractRoleAssignmentIdentifier"] = roleId,
        ["FirstName"] = customer["FirstName"],
        ["MiddleName"] = customer["MiddleName"],
        ["LastName"] = customer["LastName"],
        ["FullName"] = customer["FullName"],
        ["SSN"] = customer["SSN"],
        ["DateOfBirth"] = customer["DateOfBirth"],
        ["TaxId"] = customer["TAX_ID"],
        ["Addresses"] = customer["Addresses"]?.DeepClone(),
        ["Contacts"] = customer["Contacts"]?.DeepClone()
    };

    /// <summary>
    /// The policy summary with its roles (owners resolved from the customer master).
    /// </summary>
    public JObject PolicySummary(JObject record)
    {
        var policy = (JObject)record["Policy"]!.DeepClone();
        var roleId = (string?)policy["ContractRoleAssignmentIdentifier"];
        policy["Owners"] = new JArray(record["Owners"]!.Values<string>().Select(Customer).OfType<JObject>().Select(c => Party(c, roleId)));
        policy["Insured"] = record["Insured"]!.DeepClone();
        policy["BeneficiaryDetails"] = record["Beneficiaries"]!.DeepClone();
        return policy;
    }

    #endregion
}
