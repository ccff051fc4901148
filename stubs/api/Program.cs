// Stands in for the insurer's REST API (the app's default host), its two sign-in hosts
// (www.insurer.example/api/auth0 under /auth0-insurer, www.customer-portal.example/api/auth0 under
// /auth0-portal), the blog feed (blog.example under /blog) and the document service
// (www.insurer.example/api under /docs-api). Every call answers at the app's path and verb with the
// bodies its managers read, working on the data of data/ (see Store.cs). Sign-in is a plain
// stand-in (SignIn.cs). Start: dotnet run --project stubs/api -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelveTra.Utilities;

namespace PelveTra.Api;

/// <summary>
/// Entry point and routes of the API stand-in.
/// </summary>
public static class Program
{
    #region Private Members

    private const string DEFAULT_URL = "http://127.0.0.1:5080";
    private const string USER = "user";
    private static readonly AesEncryptionService Aes = new();
    private static readonly string[] DateFormats = ["yyyyMMdd", "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-dd", "MM-dd-yyyy", "yyyy-MM-ddTHH:mm:ss", "MM/dd/yy"];

    #endregion

    #region Start

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Builds the server. Arguments: --urls (default http://127.0.0.1:5080), --data (the seed
    /// files, default data/ beside the program), --state (where changed data is saved, default
    /// state/ beside the program).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? DEFAULT_URL);
        // Request logs would hide the passcodes and e-mails this server writes to its console.
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var store = new Store(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"),
                              builder.Configuration["state"] ?? Path.Combine(AppContext.BaseDirectory, "state"));
        var app = builder.Build();
        var signIn = new SignIn(store);
        var payments = new Payments(store);

        // One request at a time: the data is plain JSON held in memory.
        var gate = new SemaphoreSlim(1);
        app.Use(async (context, next) =>
        {
            await gate.WaitAsync();
            try { await next(context); }
            finally { gate.Release(); }
        });

        MapSignIn(app, store, signIn);
        MapPublic(app, store);
        var api = app.MapGroup(string.Empty).AddEndpointFilter(async (context, next) =>
        {
            var username = signIn.UserOf(context.HttpContext.Request.Headers.Authorization);
            if (username is null
                || (context.HttpContext.Request.RouteValues.TryGetValue("u", out var pathUser)
                    && !string.Equals(pathUser as string, username, StringComparison.OrdinalIgnoreCase)))
            {
                return Error(401, "authentication failed");
            }

            context.HttpContext.Items[USER] = store.User(username);
            return await next(context);
        });
        MapCustomer(api, store, signIn);
        MapPolicies(api, store);
        MapPayments(api, store, payments);
        return app;
    }

    #endregion

    #region Sign-in hosts

    private static void MapSignIn(WebApplication app, Store store, SignIn signIn)
    {
        app.MapPost("/auth/token", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var token = signIn.Token(Str(body, "username"), Str(body, "password"), Str(body, "refresh_token"));
            return token is null
                ? Results.Content("{\"error\":\"invalid_grant\",\"error_description\":\"Wrong username or password.\"}", "application/json", statusCode: 401)
                : Json(token);
        });

        app.MapPost("/auth/mfa/contacts", async (HttpRequest request) =>
        {
            var user = FindUser(store, await Body(request));
            if (user is null)
            {
                return Results.StatusCode(404);
            }

            return Json(new
            {
                IsSelected = 0,
                DeliveryMethod = new[]
                {
                    new { Id = "email", Type = "email", Contact = SignIn.Mask((string?)user["Email"], true), HashedContact = SignIn.Hash((string?)user["Email"]) },
                    new { Id = "sms", Type = "sms", Contact = SignIn.Mask((string?)user["Mobile"], false), HashedContact = SignIn.Hash((string?)user["Mobile"]) }
                }
            });
        });

        app.MapPost("/auth/mfa/send", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var user = FindUser(store, body);
            var email = Str(body, "email", "Email");
            // A registration passcode goes to an e-mail address that has no user yet.
            if (user is null && (Str(body, "connection") is null || string.IsNullOrWhiteSpace(email)))
            {
                return Results.StatusCode(404);
            }

            // A forgot-password request names the user's e-mail address too: it must be theirs.
            if (user is not null && Str(body, "connection") is null && !string.IsNullOrWhiteSpace(email) && !Same((string?)user["Email"], email))
            {
                return Error(400, "The username or e-mail address is incorrect.");
            }

            var deliverTo = body["DeliverTo"];
            var selected = deliverTo?["DeliveryMethod"]?.ElementAtOrDefault((int?)deliverTo["IsSelected"] ?? 0);
            var channel = Str(body, "connection") ?? Str(selected, "Type") ?? "email";
            signIn.SendPasscode(user is null ? email! : (string)user["Username"]!, channel,
                                channel.Contains("sms", StringComparison.OrdinalIgnoreCase) ? (string?)user?["Mobile"] : (string?)user?["Email"] ?? email);
            return Text("true");
        });

        app.MapPost("/auth/mfa/verify", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var key = (string?)FindUser(store, body)?["Username"] ?? Str(body, "username", "email");
            var code = Str(body, "code", "otp", "passcode", "VerificationCode");
            return key is not null && signIn.VerifyPasscode(key, code)
                ? Text("true")
                : Error(400, "Wrong email or verification code.", "invalid_grant");
        });

        var insurer = app.MapGroup("/auth0-insurer");
        insurer.MapPost("/ForgotUsername", async (HttpRequest request) =>
        {
            var body = await Body(request);
            if (string.IsNullOrWhiteSpace(Str(body, "Captcha")))
            {
                return Error(400, "Captcha validation failed.");
            }

            var user = store.Users.FirstOrDefault(u => Same((string?)u["Email"], Str(body, "Email")) && Same((string?)u["LastName"], Str(body, "LastName")));
            if (user is null)
            {
                return Results.StatusCode(404);
            }

            Console.WriteLine($"[e-mail to {user["Email"]}] Your username is {user["Username"]}.");
            return Results.Ok();
        });

        insurer.MapPost("/ForgotPasswordChangePassword", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var user = store.User(Str(body, "Username"));
            if (user is null || !Same((string?)user["Email"], Str(body, "Email")))
            {
                return Error(400, "The username or e-mail address is incorrect.");
            }

            if (!signIn.VerifyPasscode((string)user["Username"]!, Str(body, "VerificationCode")))
            {
                return Error(400, "The verification code is incorrect or has expired.");
            }

            // The code is used up only by a reset that succeeds, so a refused password can be retried.
            var result = SetPassword(store, user, Str(body, "Password"));
            if (result is Microsoft.AspNetCore.Http.HttpResults.Ok)
            {
                signIn.VerifyPasscode((string)user["Username"]!, Str(body, "VerificationCode"), consume: true);
            }

            return result;
        });

        insurer.MapPost("/ChangePassword", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var user = store.User(Str(body, "Username"));
            if (user is null)
            {
                return Error(400, "The user is unknown.");
            }

            if ((string?)user["Password"] != Str(body, "CurrentPassword"))
            {
                return Error(400, "Invalid password: user.currentPassword does not match.", "invalid_password");
            }

            return SetPassword(store, user, Str(body, "NewPassword"));
        });

        var portal = app.MapGroup("/auth0-portal");
        portal.MapPost("/IsEmailExists", async (HttpRequest request) =>
        {
            var email = Str(await Body(request), "Email");
            return Text(store.Users.Any(u => Same((string?)u["Email"], email)) ? "true" : "false");
        });

        portal.MapPost("/IsValidCustomer", async (HttpRequest request) => ValidateCustomer(store, await Body(request), true));
        portal.MapPost("/IsValidCustomerData", async (HttpRequest request) => ValidateCustomer(store, await Body(request), false));

        portal.MapGet("/IsValidUsername", (HttpRequest request) =>
            store.User(request.Query["user.uid"]) is null ? Results.Ok() : Results.StatusCode(400));

        portal.MapPost("/RegisterUser", async (HttpRequest request) =>
        {
            var body = await Body(request);
            var username = Str(body, "Username")?.Trim();
            var customer = store.Customer(Str(body, "PartyIdentifier"));
            if (string.IsNullOrWhiteSpace(username) || store.User(username) is not null)
            {
                return Error(400, "Username already taken!");
            }

            if (customer is null || store.Users.Any(u => u["PartyIds"]!.Values<string>().Contains((string?)customer["PartyId"])))
            {
                return Error(400, "The customer could not be registered.");
            }

            var password = Str(body, "Password");
            if (!IsStrongPassword(password))
            {
                return Error(400, "The password must have at least 8 characters with a letter and a digit.");
            }

            var partyId = (string)customer["PartyId"]!;
            if (string.IsNullOrEmpty((string?)customer["UserProfileId"]))
            {
                customer["UserProfileId"] = "UP" + partyId.TrimStart('P');
            }

            var profile = body["CustomerSecurityProfile"] as JObject;
            ((JArray)store["users"]["Users"]!).Add(new JObject
            {
                ["Username"] = username,
                ["Password"] = password,
                ["PasswordHistory"] = new JArray(),
                ["Email"] = Str(body, "Email") ?? Contact(customer, "EM"),
                ["Mobile"] = Str(body, "MobileNo") ?? Contact(customer, "CP"),
                ["FirstName"] = customer["FirstName"],
                ["LastName"] = customer["LastName"],
                ["Sub"] = "auth0|" + (100000 + store.Users.Count() + 1),
                ["PartyIds"] = new JArray(partyId),
                ["LastPasswordReset"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture),
                ["Paperless"] = false,
                ["ContactConfirmed"] = true,
                ["ConsentToDoBusinessFlag"] = Str(profile, "ConsentToDoBusinessFlag") ?? "N",
                ["TermsAcceptedFlag"] = Str(profile, "TermsAcceptedFlag") ?? "N",
                ["UserSignUp"] = new JArray(),
                ["Devices"] = new JArray(),
                ["RefreshTokens"] = new JArray()
            });
            store.Save("users", "customers");
            return Results.Ok();
        });
    }

    /// <summary>
    /// The user a sign-in request names, by username or e-mail address.
    /// </summary>
    private static JObject? FindUser(Store store, JToken body)
    {
        var username = Str(body, "Uid", "Username");
        var email = Str(body, "Email", "EmailId") ?? username;
        return store.User(username) ?? (string.IsNullOrWhiteSpace(email) ? null : store.Users.FirstOrDefault(u => Same((string?)u["Email"], email)));
    }

    private static IResult SetPassword(Store store, JObject user, string? password)
    {
        if (!IsStrongPassword(password))
        {
            return Error(400, "The password must have at least 8 characters with a letter and a digit.");
        }

        var history = (JArray)user["PasswordHistory"]!;
        if ((string?)user["Password"] == password || history.Values<string>().Contains(password))
        {
            return Error(400, "PasswordHistoryError: the password was used recently.");
        }

        history.Insert(0, user["Password"]!);
        while (history.Count > 4)
        {
            history.RemoveAt(history.Count - 1);
        }

        user["Password"] = password;
        user["LastPasswordReset"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
        store.Save("users");
        return Results.Ok();
    }

    private static bool IsStrongPassword(string? password) =>
        password is { Length: >= 8 } && password.Any(char.IsLetter) && password.Any(char.IsDigit);

    /// <summary>
    /// Registration check: the party with the SSN (or trust TIN) and birth year, holding the
    /// policy when one is given; markers for a registered party, no active policy, or only
    /// balanced-opportunity policies; JSON null when no party matches.
    /// </summary>
    private static IResult ValidateCustomer(Store store, JToken body, bool hasPolicyNumber)
    {
        var isTrust = (bool?)body["isTrustRegistration"] == true;
        var ssn = Digits(Str(body, "SSN"));
        var customer = store.Customers.FirstOrDefault(c => isTrust
            ? Digits((string?)c["TAX_ID"]) == ssn && (string?)c["PartyType"] != "PERSON"
            : Digits((string?)c["SSN"]) == ssn && ((string?)c["DateOfBirth"])?.StartsWith(Str(body, "BirthYear") ?? "-") == true);
        var policyNumber = Str(body, "PolicyNo")?.Trim();
        if (customer is null || (hasPolicyNumber && !customer["PolicyNumbers"]!.Values<string>().Contains(policyNumber)))
        {
            return Json(JValue.CreateNull());
        }

        if (store.Users.Any(u => u["PartyIds"]!.Values<string>().Contains((string?)customer["PartyId"])))
        {
            return Text("Customer already registered");
        }

        var policies = customer["PolicyNumbers"]!.Values<string>().Select(store.PolicyRecord).OfType<JObject>()
            .Select(p => (JObject)p["Policy"]!).Where(p => (bool?)p["IsInactive"] != true).ToList();
        if (policies.Count == 0)
        {
            return Text("No active policies found");
        }

        if (policies.All(p => (bool?)p["IsBalancedOpportunityPolicy"] == true))
        {
            return Text("BOP policies only");
        }

        return Json(new
        {
            PartyIdentifier = customer["PartyId"],
            PolicyNumber = hasPolicyNumber ? policyNumber : (string?)policies[0]["PolicyNumber"],
            IsEmailMatch = Same(Contact(customer, "EM"), Str(body, "Email")),
            IsMobileNoMatch = Digits(Contact(customer, "CP")) == Digits(Str(body, "MobileNo"))
        });
    }

    #endregion

    #region Public calls (before sign-in)

    private static void MapPublic(WebApplication app, Store store)
    {
        app.MapGet("/customers/getconfiguration", () => Json(store["configuration"]["Master"]!));
        app.MapGet("/customers/mobileapp/getversion/v2", () => Json(store["configuration"]["Mobile"]!));
        app.MapGet("/customers/geteventinfo/v1", () => Json(new { UserActivityEvents = store["configuration"]["UserActivityEvents"] }));
        app.MapGet("/blog/feed", () => Results.Text(Content.Feed(store["blog"]), "application/rss+xml"));
        app.MapPost("/customers/analytics/postanalytics", async (HttpRequest request) =>
        {
            var events = (await Body(request))["gtmData"]?.Children().ToList() ?? [];
            Console.WriteLine($"[analytics] {events.Count} user activity record(s) received: {string.Join("; ", events.Select(e => $"{Str(e, "CreatedBy")}: {Str(e, "EventName")}"))}");
            return Text("true");
        });
    }

    #endregion

    #region Customer

    private static void MapCustomer(RouteGroupBuilder api, Store store, SignIn signIn)
    {
        api.MapGet("/auth/userinfo", (HttpContext context) => Json(signIn.UserInfo(Me(context))));

        api.MapMethods("/customers/{u}/account", ["DELETE", "POST"], (HttpContext context) =>
        {
            var user = Me(context);
            user.Remove();
            signIn.Revoke((string)user["Username"]!);
            store.Save("users");
            return Json(new { ErrorCode = (string?)null, ErrorMessage = (string?)null, Message = "Success", Status = true });
        });

        api.MapGet("/customers/{u}/transactionshistory/v1", (HttpContext context) =>
            Json(new { MELLELIAData = store.History((string)Me(context)["Username"]!) }));

        api.MapGet("/customers/customersdetails/v2/{u}", (HttpContext context, string? partyId) =>
        {
            var user = Me(context);
            var customers = store.CustomersOf(user).Where(c => string.IsNullOrWhiteSpace(partyId) || (string?)c["PartyId"] == partyId).ToList();
            return customers.Count == 0
                ? Results.StatusCode(404)
                : Json(new { CustomersDetailsList = customers.Select(c => CustomerDetails(store, user, c)) });
        });

        api.MapPost("/customers/getcustomerspolicyrole/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var roles = (await Body(context.Request))["PolicyRoleList"]?.Children<JObject>()
                .Select(item => store.UserPolicy(user, (string?)item["PolicyNumber"])).OfType<JObject>()
                .Select(store.PolicySummary)
                .Select(p => new JObject
                {
                    ["PolicyNumber"] = p["PolicyNumber"],
                    ["ContractRoleAssignmentIdentifier"] = p["ContractRoleAssignmentIdentifier"],
                    ["BusinessValidationFlag"] = p["BusinessValidationFlag"],
                    ["Owners"] = p["Owners"],
                    ["Insured"] = p["Insured"],
                    ["BeneficiaryDetails"] = p["BeneficiaryDetails"]
                });
            return Json(new { Policies = roles ?? [] });
        });

        api.MapPut("/customers/addupdateconsentandterms/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = await Body(context.Request);
            var customer = store.CustomersOf(user).FirstOrDefault(c => (string?)c["PartyId"] == Str(body, "PartyId"));
            if (customer is null)
            {
                return Error(400, "The profile is not one of this user's accounts.");
            }

            user["ConsentToDoBusinessFlag"] = Str(body, "ConsentToDoBusinessFlag") ?? user["ConsentToDoBusinessFlag"];
            user["TermsAcceptedFlag"] = Str(body, "TermsAcceptedFlag") ?? user["TermsAcceptedFlag"];
            foreach (var party in store.CustomersOf(user))
            {
                party["ShowStateConsentToDoBusinessFlag"] = "N";
                party["ShowStateTermsAcceptedFlag"] = "N";
            }

            store.Save("users", "customers");
            return Text("true");
        });

        api.MapGet("/customers/{u}/getnotificationdata/v1", (HttpContext context) =>
        {
            var user = Me(context);
            var configuration = store["configuration"];
            return Json(new
            {
                Notifications = configuration["Notifications"],
                Mediums = configuration["Mediums"],
                NotificationResponse = new[] { new { Username = user["Username"], UserSignUp = user["UserSignUp"] } }
            });
        });

        api.MapPost("/customers/updatenotificationdata/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var mediums = store["configuration"]["Mediums"]!.Children().Select(m => (int)m["NotificationMediumId"]!).ToHashSet();
            var signUps = (await Body(context.Request))["Notifications"]?.Children<JObject>()
                .Select(n => new JObject
                {
                    ["NotificationTypeId"] = n["NotificationTypeId"],
                    ["NotificationMediumId"] = new JArray(n["NotificationMediumId"]?.Values<int>().Where(mediums.Contains).Distinct() ?? [])
                })
                .Where(n => n["NotificationMediumId"]!.HasValues);
            user["UserSignUp"] = new JArray(signUps ?? []);
            store.Save("users");
            return Text("true");
        });

        api.MapPut("/customers/{u}/addresschange/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = await Body(context.Request);
            var address = body["Addresses"]?.FirstOrDefault() as JObject ?? body["Address"] as JObject ?? body as JObject;
            if (address is null || new[] { "AddressLine1", "City", "State", "ZipCode" }.Any(f => string.IsNullOrWhiteSpace(Str(address, f))))
            {
                return Error(400, "Please enter a complete address.");
            }

            var today = DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            foreach (var customer in Accounts(store, user, body))
            {
                var updated = new JObject { ["AddressType"] = Str(address, "AddressType") ?? "MAILING" };
                foreach (var field in new[] { "AddressLine1", "AddressLine2", "AddressLine3", "AddressLine4", "City", "State", "ZipCode", "ZipPlus4Code", "Country" })
                {
                    updated[field] = Str(address, field) ?? string.Empty;
                }

                updated["Country"] = string.IsNullOrEmpty((string?)updated["Country"]) ? "US" : updated["Country"];
                updated["FullAddress"] = string.Join(", ", new[] { $"{updated["AddressLine1"]} {updated["AddressLine2"]}".Trim(), (string?)updated["City"], $"{updated["State"]} {updated["ZipCode"]}" });
                updated["AddressUpdateDate"] = today;
                customer["Addresses"] = new JArray(updated);
                customer["AddressState"] = updated["State"];
            }

            store.Save("customers");
            store.AddHistory((string)user["Username"]!, "AddressUpdateRequests", new JObject { ["UserId"] = user["Username"], ["UpdatedDate"] = Now() });
            return Text("true");
        });

        api.MapPost("/customers/{u}/contactinfoupdate/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = await Body(context.Request);
            var changes = new Dictionary<string, string>();
            foreach (var contact in body["Contacts"]?.Children<JObject>() ?? [])
            {
                changes[((string?)contact["ContactType"] ?? string.Empty).ToUpperInvariant()] = (string?)contact["ContactInfo"] ?? string.Empty;
            }

            AddChange(changes, "EM", Str(body, "Email", "EmailAddress", "EmailId"));
            AddChange(changes, "CP", Str(body, "MobilePhone", "MobileNumber", "MobileNo", "PhoneNumber"));
            AddChange(changes, "HP", Str(body, "HomePhone"));
            AddChange(changes, "WP", Str(body, "WorkPhone"));
            if (changes.Count == 0)
            {
                return Error(400, "Please enter an e-mail address or a phone number.");
            }

            if (changes.TryGetValue("EM", out var email) && !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                return Error(400, "Please enter a valid e-mail address.", "174");
            }

            if (changes.Where(c => c.Key != "EM").Any(c => Digits(c.Value).Length != 10))
            {
                return Error(400, "Please enter a valid 10-digit phone number.", "174");
            }

            var today = DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            foreach (var customer in Accounts(store, user, body))
            {
                var contacts = (JArray)customer["Contacts"]!;
                foreach (var (type, value) in changes)
                {
                    var contact = contacts.Children<JObject>().FirstOrDefault(c => ((string?)c["ContactType"])?.ToUpperInvariant() == type);
                    if (contact is null)
                    {
                        contacts.Add(contact = new JObject { ["ContactId"] = $"C{type}{customer["PartyId"]}", ["ContactType"] = type });
                    }

                    contact["ContactInfo"] = type == "EM" ? value : Digits(value);
                    contact["ContactUpdateDate"] = today;
                }
            }

            user["Email"] = changes.TryGetValue("EM", out var newEmail) ? newEmail : user["Email"];
            user["Mobile"] = changes.TryGetValue("CP", out var newMobile) ? Digits(newMobile) : user["Mobile"];
            store.Save("customers", "users");
            return Text("true");
        });

        api.MapGet("/customers/contactinfo/v1/{u}", (HttpContext context) =>
        {
            var customer = store.CustomersOf(Me(context)).First();
            return Json(new { Username = Me(context)["Username"], PartyId = customer["PartyId"], Contacts = customer["Contacts"], Addresses = customer["Addresses"] });
        });

        api.MapPost("/customers/getcontactconfirmationstatus/v1", (HttpContext context) => Text((bool?)Me(context)["ContactConfirmed"] == true ? "true" : "false"));

        api.MapPost("/customers/contactconfirmation/v1", (HttpContext context) =>
        {
            Me(context)["ContactConfirmed"] = true;
            store.Save("users");
            return Text("true");
        });

        api.MapPost("/customers/{u}/notifications/v2", async (HttpContext context) =>
        {
            var body = await Body(context.Request);
            if (string.IsNullOrWhiteSpace(Str(body, "FromMailAddress")) || string.IsNullOrWhiteSpace(Str(body, "MailMessage")))
            {
                return Error(400, "Please enter your e-mail address and a message.");
            }

            Console.WriteLine($"[e-mail to customer service] from {Str(body, "FromMailAddress")} about policy {Str(body, "PolicyNumber")}: {Str(body, "MailMessage")}");
            ((JArray)store["history"]["TransactionLog"]!).Add(new JObject
            {
                ["CustomerLoginId"] = Me(context)["Username"],
                ["RequestType"] = "E-mail " + Str(body, "Type"),
                ["Description"] = Str(body, "MailMessage"),
                ["PolicyNumber"] = Str(body, "PolicyNumber"),
                ["Date"] = Now()
            });
            store.Save("history");
            return Text("true");
        });

        api.MapPost("/notifications/getpaperlesspreferences", (HttpContext context) =>
            Json(new { PaperLess = (bool?)Me(context)["Paperless"] == true, ErrorMessage = (string?)null }));

        api.MapPost("/notifications/addupdatepaperlesspreferences", async (HttpContext context) =>
        {
            Me(context)["Paperless"] = (bool?)(await Body(context.Request))["PaperLess"] == true;
            store.Save("users");
            return Text("true");
        });

        api.MapGet("/customers/{u}/getinboxrecords/v1", (HttpContext context) => Json(Inbox(store, Me(context))));

        api.MapPost("/customers/updateinboxrecord/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = await Body(context.Request);
            var ids = body["NotificationQueueIDs"]?.Values<string>().ToHashSet() ?? [];
            var action = Str(body, "Action");
            var records = Inbox(store, user).Where(r => ids.Contains((string?)r["NotificationQueueID"])).ToList();
            var known = action is not null && (action.Equals("Read", StringComparison.OrdinalIgnoreCase) || action.Equals("Delete", StringComparison.OrdinalIgnoreCase));
            foreach (var record in known ? records : [])
            {
                if (action!.Equals("Read", StringComparison.OrdinalIgnoreCase))
                {
                    record["ReadStatus"] = true;
                }
                else
                {
                    record.Remove();
                }
            }

            store.Save("inbox");
            var unread = Inbox(store, user).Count(r => (bool?)r["ReadStatus"] != true);
            return Json(new { InboxRecordCount = unread.ToString(CultureInfo.InvariantCulture), Status = known && records.Count > 0 });
        });

        api.MapPost("/customers/policies/policytpadetails/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var asked = (await Body(context.Request))["PolicyNumbers"]?.Values<string>().Where(p => store.UserPolicy(user, p) is not null).ToHashSet() ?? [];
            return Json(store["configuration"]["TPA"]!.Children().Where(t => asked.Contains((string?)t["TpaPolicynumber"])));
        });

        api.MapPost("/customers/addupdatetransactions/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = (JObject)await Body(context.Request);
            body["Date"] = Now();
            ((JArray)store["history"]["TransactionLog"]!).Add(body);
            store.Save("history");
            // A beneficiary change sent as a transaction record is kept in the request history of
            // the policy its description names.
            if (Str(body, "RequestType")?.Contains("beneficiar", StringComparison.OrdinalIgnoreCase) == true)
            {
                var description = Str(body, "Description") ?? string.Empty;
                foreach (var policy in store.PoliciesOf(user).Select(p => (string)p["Policy"]!["PolicyNumber"]!).Where(description.Contains))
                {
                    store.AddHistory((string)user["Username"]!, "ChangeBeneficiaryRequests", new JObject { ["PolicyNumber"] = policy, ["RequestDate"] = Now() });
                }
            }

            return Text("true");
        });

        api.MapPost("/customers/mobileapp/registerdeviceforpushnotification", async (HttpContext context) =>
        {
            var body = await Body(context.Request);
            var handle = Str(body, "Handle");
            if (string.IsNullOrWhiteSpace(handle))
            {
                return Results.StatusCode(400);
            }

            // A device belongs to the last user who registered it.
            foreach (var device in store.Users.SelectMany(u => u["Devices"]!.Children<JObject>()).Where(d => (string?)d["Handle"] == handle).ToList())
            {
                device.Remove();
            }

            ((JArray)Me(context)["Devices"]!).Add(new JObject { ["Platform"] = Str(body, "Platform"), ["Handle"] = handle, ["RegisteredDate"] = Now() });
            store.Save("users");
            Console.WriteLine($"[push] device {handle} ({Str(body, "Platform")}) registered for {Me(context)["Username"]}.");
            return Text("Registered");
        });
    }

    /// <summary>
    /// The customersdetails record of a party: its policies with their roles, the unread inbox
    /// count and the contact confirmation state.
    /// </summary>
    private static JObject CustomerDetails(Store store, JObject user, JObject customer)
    {
        var details = (JObject)customer.DeepClone();
        details.Remove("PolicyNumbers");
        details["Policies"] = new JArray(customer["PolicyNumbers"]!.Values<string>().Select(store.PolicyRecord).OfType<JObject>().Select(store.PolicySummary));
        details["InboxRecordCount"] = Inbox(store, user).Count(r => (bool?)r["ReadStatus"] != true);
        details["IsContactNotConfirmed"] = (bool?)user["ContactConfirmed"] != true;
        return details;
    }

    private static List<JObject> Inbox(Store store, JObject user) =>
        store["inbox"]["Records"]!.Children<JObject>().Where(r => Same((string?)r["UserID"], (string?)user["Username"])).ToList();

    /// <summary>
    /// The user's accounts a profile change applies to: the one named by PartyId, or all.
    /// </summary>
    private static List<JObject> Accounts(Store store, JObject user, JToken body)
    {
        var partyId = Str(body, "PartyId", "ProfileId");
        var all = store.CustomersOf(user).ToList();
        return all.Where(c => (string?)c["PartyId"] == partyId).ToList() is { Count: > 0 } named ? named : all;
    }

    private static void AddChange(Dictionary<string, string> changes, string type, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            changes[type] = value.Trim();
        }
    }

    private static string? Contact(JObject customer, string type) =>
        (string?)customer["Contacts"]?.Children<JObject>().FirstOrDefault(c => (string?)c["ContactType"] == type)?["ContactInfo"];

    #endregion

    #region Policies

    private static void MapPolicies(RouteGroupBuilder api, Store store)
    {
        api.MapGet("/customers/{u}/policies/v1", (HttpContext context, string? policynumber) =>
        {
            var record = store.UserPolicy(Me(context), policynumber);
            var details = record?["Details"] as JObject;
            if (details is null)
            {
                return Results.StatusCode(404);
            }

            // The data keeps whole percentages; the policy service sends them as fractions but for
            // LSWVTG and FAST, as FundAllocationsManager reads them.
            var systemCode = ((string?)record!["Policy"]?["SystemCode"])?.Trim().ToUpperInvariant();
            if (systemCode is not ("LSWVTG" or "FAST") && details["FundInfoList"] is JArray)
            {
                details = (JObject)details.DeepClone();
                foreach (var fund in details["FundInfoList"]!.Children<JObject>())
                {
                    fund["FundAllocation"] = (decimal)fund["FundAllocation"]! / 100;
                }
            }

            return Json(new { PolicyDetailsList = new[] { details } });
        });

        api.MapPost("/customers/policies/newbusinesspolicystatus", async (HttpContext context) =>
        {
            var record = store.UserPolicy(Me(context), Str(await Body(context.Request), "PolicyNumber"));
            return record?["NbStatus"] is JArray status ? Json(status) : Results.StatusCode(404);
        });

        api.MapPost("/customers/{u}/policies/creditinterestdetails/v1", async (HttpContext context) =>
        {
            var body = await Body(context.Request);
            var record = store.UserPolicy(Me(context), Str(body, "PolicyNumber"));
            var details = record?["Details"] as JObject;
            var start = ParseDate(Str(body, "StartDate"));
            var end = ParseDate(Str(body, "EndDate"));
            if (details is null || start is null || end is null || end < start)
            {
                return Results.StatusCode(400);
            }

            // Interest is credited daily at each fund's yearly rate on its value, from the issue
            // date (or the start date) to today (or the end date).
            var issue = ParseDate((string?)details["PolicyIssueDate"]) ?? start.Value;
            var from = start.Value < issue ? issue : start.Value;
            var to = end.Value > DateTime.Today ? DateTime.Today : end.Value;
            var days = Math.Max(0, (to - from).Days);
            var funds = details["FundInfoList"]!.Children<JObject>()
                .Select(f => new
                {
                    Number = int.Parse((string)f["FundNumber"]!, CultureInfo.InvariantCulture),
                    Value = (decimal)f["FundValue"]!,
                    Rate = (decimal?)record!["CreditRates"]![(string)f["FundNumber"]!] ?? 0m
                })
                .Select(f => new { f.Number, f.Value, f.Rate, Interest = Math.Round(f.Value * f.Rate / 100m * days / 365m, 2) })
                .ToList();
            var total = funds.Sum(f => f.Value);
            var anniversary = issue;
            while (anniversary <= DateTime.Today)
            {
                anniversary = anniversary.AddYears(1);
            }

            return Json(new
            {
                TotalInterestEarnedPolicylevel = funds.Sum(f => f.Interest),
                CreditInterestpercentagePolicylevel = total == 0 ? 0 : Math.Round(funds.Sum(f => f.Value * f.Rate) / total, 2),
                NextInterestCreditedDate = anniversary.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                LstCreditInterestResponse = funds.Select(f => new { FundNumber = f.Number, TotalInterestEarnedFundlevel = f.Interest, CreditInterestPercentageFundlevel = f.Rate })
            });
        });

        api.MapPost("/customers/funds/getfunds/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var record = store.UserPolicy(user, Str(await Body(context.Request), "PolicyNumber"));
            if (record?["Details"] is not JObject details)
            {
                return Results.StatusCode(404);
            }

            var owner = store.Customer(record["Owners"]![0]!.ToString());
            var funds = details["FundInfoList"]!.Children<JObject>().ToList();
            var issue = ParseDate((string?)details["PolicyIssueDate"]) ?? DateTime.Today;
            return Json(new
            {
                FirstName = owner?["FirstName"],
                LastName = owner?["LastName"],
                ContractType = record["Policy"]!["ProductClass"],
                ResetDate = issue.AddYears(DateTime.Today.Year - issue.Year + (issue.DayOfYear <= DateTime.Today.DayOfYear ? 1 : 0)).ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                OriginatorCode = "MOBILE",
                SARStatus = (string?)record["SARStatus"] ?? "N",
                FundAllocation = new
                {
                    FundInfo = funds.Select(f => new
                    {
                        FundNumber = int.Parse((string)f["FundNumber"]!, CultureInfo.InvariantCulture),
                        FundName = f["FundName"],
                        FundValue = (double)f["FundValue"]!,
                        FundAllocationPercentage = (double)f["FundAllocation"]! / 100
                    }),
                    TotalFundAmount = funds.Sum(f => (double)f["FundValue"]!),
                    TotalFundPercent = funds.Sum(f => (double)f["FundAllocation"]!) / 100
                },
                DataResponse = new { ReturnCode = "00", MessageArea = "VALIDATION SUCCESSFUL" }
            });
        });

        api.MapPost("/customers/{u}/funds/updatefunds/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = await Body(context.Request);
            var record = store.UserPolicy(user, Str(body, "PolicyNumber"));
            if (record?["Details"] is not JObject details)
            {
                return Results.StatusCode(404);
            }

            var future = Percents(body.SelectToken("FutureAllocation.FundValues.FundInfo"));
            var transfer = Percents(body.SelectToken("FundTransfer.FundValues.FundInfo"));
            if ((future is not null && future.Values.Sum() != 100) || (transfer is not null && transfer.Values.Sum() != 100))
            {
                return Results.StatusCode(400);
            }

            var funds = details["FundInfoList"]!.Children<JObject>().ToList();
            var total = funds.Sum(f => (decimal)f["FundValue"]!);
            foreach (var fund in funds)
            {
                var number = (string)fund["FundNumber"]!;
                if (future is not null)
                {
                    fund["FundAllocation"] = future.GetValueOrDefault(number);
                }

                if (transfer is not null)
                {
                    fund["FundValue"] = Math.Round(total * transfer.GetValueOrDefault(number) / 100m, 2);
                }
            }

            record["SARStatus"] = Str(body.SelectToken("SARChanges"), "SARStatusChange") ?? record["SARStatus"];
            // The FAVE rider's election is kept in its rider type ("FAVE Rider - Enhancer Plus"), where the app reads it.
            if (Str(body, "NewFaveElection") is { Length: > 0 } fave
                && details["RiderList"]?.Children<JObject>().FirstOrDefault(r => ((string?)r["RiderType"])?.StartsWith("FAVE", StringComparison.OrdinalIgnoreCase) == true) is JObject faveRider)
            {
                faveRider["RiderType"] = "FAVE Rider - " + fave;
            }
            store.Save("policies");
            store.AddHistory((string)user["Username"]!, "ChangeAllocationRequests", new JObject { ["PolicyNumber"] = record["Policy"]!["PolicyNumber"], ["RequestDate"] = Now() });
            return Text("SUCCESS");
        });

        api.MapPost("/customers/{u}/policies/projections/v1", async (HttpContext context) =>
        {
            var body = await Body(context.Request);
            var record = store.UserPolicy(Me(context), Str(body, "PolicyNumber"));
            var birth = ParseDate((string?)record?["Insured"]?.FirstOrDefault()?["DateOfBirth"]);
            var retirementAge = (int?)((JObject)body).GetValue("RetirementAge", StringComparison.OrdinalIgnoreCase) ?? 0;
            if (record?["Details"] is not JObject details || birth is null)
            {
                return Results.StatusCode(404);
            }

            var currentAge = DateTime.Today.Year - birth.Value.Year - (DateTime.Today.DayOfYear < birth.Value.DayOfYear ? 1 : 0);
            if (retirementAge <= currentAge || retirementAge > 100)
            {
                return Results.StatusCode(400);
            }

            // The income base rolls up 5% a year (simple, for at most 10 years) plus the monthly
            // contributions; the yearly income is a share of it that grows with the age income starts.
            var monthly = (decimal?)body["MonthlyIncome"] ?? 0m;
            var incomeBase = (decimal?)details["IncomeBaseAmount"] ?? 0m;
            var first = retirementAge - 5 > currentAge ? retirementAge - 5 : retirementAge;
            var ages = Enumerable.Range(0, 4).Select(i => first + (i * 5)).ToList();
            string Income(int age)
            {
                var years = age - currentAge;
                var value = (incomeBase * (1 + (0.05m * Math.Min(years, 10)))) + (monthly * 12 * years);
                var share = age switch { < 60 => 0.04m, < 65 => 0.045m, < 70 => 0.05m, < 75 => 0.055m, _ => 0.06m };
                return Math.Round(value * share, 2).ToString("0.00", CultureInfo.InvariantCulture);
            }

            var projections = new JObject
            {
                ["MonthlyContribution"] = monthly,
                ["RetirementAge"] = retirementAge,
                ["CurrentAge"] = currentAge.ToString(CultureInfo.InvariantCulture)
            };
            for (var i = 0; i < 4; i++)
            {
                projections[$"Age{i + 2}"] = ages[i].ToString(CultureInfo.InvariantCulture);
                projections[$"IncomeAtAge{i + 2}"] = Income(ages[i]);
            }

            return Json(projections);
        });

        api.MapPost("/customers/policies/requestfund/v2", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = await Body(context.Request);
            var record = store.UserPolicy(user, Str(body, "PolicyNumber"));
            var loan = (decimal?)body["RequestedLoanAmount"] ?? 0m;
            var withdrawal = (decimal?)body["RequestedWithdrawalAmount"] ?? 0m;
            if (record?["Details"] is not JObject details || (loan <= 0 && withdrawal <= 0))
            {
                return Json(new { IsSuccess = false, IsProcessedUsingStp = false });
            }

            var policy = (JObject)record["Policy"]!;
            var isLoan = loan > 0;
            var amount = isLoan ? loan : withdrawal;
            var available = isLoan ? (decimal)details["ValueAvailableForCashLoan"]! : (decimal)policy["CashValue"]!;
            if (amount > available)
            {
                return Json(new { IsSuccess = false, IsProcessedUsingStp = false });
            }

            if (isLoan)
            {
                foreach (var field in new[] { "ValueAvailableForCashLoan", "MaxLoanableAmount" })
                {
                    details[field] = (decimal)details[field]! - amount;
                }

                details["LoanPayoff"] = (decimal)details["LoanPayoff"]! + amount;
                details["TotalLoanPayoff"] = (decimal)details["TotalLoanPayoff"]! + amount;
                policy["LoanPayoff"] = details["LoanPayoff"];
            }
            else
            {
                var value = (decimal)details["AccumulatedCashValue"]!;
                foreach (var fund in details["FundInfoList"]!.Children<JObject>())
                {
                    fund["FundValue"] = Math.Round((decimal)fund["FundValue"]! * (value - amount) / value, 2);
                }

                details["AccumulatedCashValue"] = details["AccumulatedValue"] = policy["AccumulatedCashValue"] = value - amount;
                policy["CashValue"] = (decimal)policy["CashValue"]! - amount;
            }

            var policyNumber = (string)policy["PolicyNumber"]!;
            ((JArray)store["transactions"]["Transactions"]!).Add(new JObject
            {
                ["PolicyNumber"] = policyNumber,
                ["TransactionType"] = isLoan ? "Loan" : "Withdrawal",
                ["TransactionAmount"] = amount,
                ["TransactionDate"] = DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
            });
            store.Save("policies", "transactions");
            store.AddHistory((string)user["Username"]!, "LoanRequests", new JObject { ["PolicyNumber"] = policyNumber, ["Amount"] = amount, ["RequestDate"] = Now() });
            var stpLimit = decimal.TryParse((string?)store["configuration"].SelectToken("Master.RequestLoanConfiguration.StpConfiguration.StpLoanAmount"), CultureInfo.InvariantCulture, out var limit) ? limit : 0m;
            var isStp = (bool?)body["IsStpFlow"] == true && amount <= stpLimit;
            Console.WriteLine($"[fund request] {policyNumber}: {(isLoan ? "loan" : "withdrawal")} of {amount:0.00} by {Str(body, "PaymentMethod") ?? "check"}{(isStp ? ", processed straight through" : string.Empty)}.");
            return Json(new { IsSuccess = true, IsProcessedUsingStp = isStp });
        });

        api.MapPost("/customers/{u}/policies/changebeneficiaries/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var body = (JObject)await Body(context.Request);
            var record = store.UserPolicy(user, Str(body, "PolicyNumber"));
            var beneficiaries = body["Beneficiaries"]?.Children<JObject>().ToList() ?? [];
            if (record is null)
            {
                return Results.StatusCode(404);
            }

            // Each type named must total 100, and a change keeps at least one primary beneficiary.
            var totals = beneficiaries.GroupBy(b => Str(b, "BeneficiaryType")?.Trim().ToUpperInvariant() ?? string.Empty)
                .ToDictionary(g => g.Key, g => g.Sum(b => (decimal?)b["Percentage"] ?? 0m));
            if (!totals.ContainsKey("PRIMARY") || totals.Values.Any(total => total != 100m))
            {
                return Results.Content(JsonConvert.SerializeObject(new { ErrorMessage = "The shares of each beneficiary type must total 100%." }), "application/json", statusCode: 400);
            }

            // The request waits for processing: the policy keeps its beneficiaries until then.
            var confirmation = "CB" + DateTime.Now.ToString("yyMMddHHmmssfff", CultureInfo.InvariantCulture);
            body["RequestDate"] = Now();
            body["ConfirmationNumber"] = confirmation;
            store.AddHistory((string)user["Username"]!, "ChangeBeneficiaryRequests", body);
            Console.WriteLine($"[beneficiary change] {Str(body, "PolicyNumber")}: {beneficiaries.Count} beneficiaries, confirmation {confirmation}.");
            return Text(confirmation);
        });

        api.MapPost("/docs-api/customers/{u}/policies/correspondencedocs/v2", async (HttpContext context) =>
        {
            var numbers = (await Body(context.Request)).Children<JObject>().Select(p => (string?)p["PolicyNumber"]);
            return Json(Documents(store, Me(context), numbers));
        });

        api.MapPost("/customers/policies/getpolicydocuments/v2", async (HttpContext context) =>
        {
            var numbers = (await Body(context.Request))["PoliciesRequest"]?.Children<JObject>().Select(p => Decrypt((string?)p["PolicyNumber"])) ?? [];
            return Json(Documents(store, Me(context), numbers));
        });

        api.MapPost("/documents/viewdocument/v2", async (HttpContext context) =>
        {
            var user = Me(context);
            var documentId = Decrypt(Str(await Body(context.Request), "DocumentId", "DocumentID"));
            var record = store.PoliciesOf(user).FirstOrDefault(p => p["Documents"]!.Any(d => (string?)d["DocumentID"] == documentId));
            if (record is null)
            {
                return Results.StatusCode(404);
            }

            var document = (JObject)record["Documents"]!.First(d => (string?)d["DocumentID"] == documentId);
            document["IsNewDocument"] = false;
            store.Save("policies");
            var policy = record["Policy"]!;
            var owner = store.Customer(record["Owners"]![0]!.ToString());
            var address = owner?["Addresses"]?.FirstOrDefault();
            var lines = new List<string>
            {
                $"Date: {ParseDate((string?)document["DocumentDate"]):MM/dd/yyyy}",
                $"{owner?["FullName"]}",
                $"{address?["FullAddress"]}",
                string.Empty,
                $"Policy number: {policy["PolicyNumber"]}",
                $"Product: {policy["ProductName"]} ({policy["ProductClass"]})",
                $"Status: {policy["PolicyStatus"]}",
                $"Current value: {(decimal)policy["AccumulatedCashValue"]!:N2}",
                $"Death benefit: {(decimal)policy["NetDeathBenefit"]!:N2}",
                $"Next payment: {(decimal)policy["NextScheduledPaymentAmount"]!:N2} due {ParseDate((string?)policy["NextScheduledPaymentDate"]):MM/dd/yyyy}",
                $"Loan balance: {(decimal)policy["LoanPayoff"]!:N2}"
            };
            return Results.Bytes(Content.Pdf((string)document["DocumentName"]!, lines), "application/pdf", $"{documentId}.pdf");
        });
    }

    /// <summary>
    /// The correspondence of the asked policies of the user (plain policy numbers).
    /// </summary>
    private static object Documents(Store store, JObject user, IEnumerable<string?> policyNumbers) => new
    {
        Documents = policyNumbers.Select(n => store.UserPolicy(user, n)).OfType<JObject>()
            .Select(p => new { PolicyNumber = p["Policy"]!["PolicyNumber"], Docs = (p["Documents"] as JArray)?.Children<JObject>().Select(d => WithDisplayDate(d, "DocumentDate")) })
    };

    /// <summary>
    /// A copy of a stored record as the service sends it: the date field as the screens show it
    /// (MM/dd/yyyy); the data keeps yyyyMMdd.
    /// </summary>
    private static JObject WithDisplayDate(JObject record, string field)
    {
        var copy = (JObject)record.DeepClone();
        if (ParseDate((string?)record[field]) is { } date)
        {
            copy[field] = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }
        return copy;
    }

    /// <summary>
    /// Fund number to percent of a FundInfo list, or null when the list is absent.
    /// </summary>
    private static Dictionary<string, decimal>? Percents(JToken? fundInfo) =>
        fundInfo is JArray { Count: > 0 } funds
            ? funds.Children<JObject>().ToDictionary(f => (string)f["FundNumber"]!, f => decimal.TryParse((string?)f["FundPercent"], CultureInfo.InvariantCulture, out var p) ? p : 0m)
            : null;

    #endregion

    #region Payments

    private static void MapPayments(RouteGroupBuilder api, Store store, Payments payments)
    {
        // A block body: an expression-bodied async lambda of HttpContext binds as a RequestDelegate
        // and its result is dropped (an empty answer).
        api.MapPost("/customers/{u}/policies/paymentsearch/v3", async (HttpContext context) =>
        {
            return Json(payments.Search((string)Me(context)["Username"]!, await Body(context.Request)));
        });

        api.MapMethods("/customers/{u}/policies/payments/v1", ["POST", "PUT"], async (HttpContext context) =>
        {
            var user = Me(context);
            if (await Body(context.Request) is not JObject request
                || store.UserPolicy(user, (string?)request.SelectToken("Payors[0].Wallets[0].Policies[0].AdminPolicyNumber")) is null)
            {
                return Results.StatusCode(400);
            }

            var (result, error) = payments.Save((string)user["Username"]!, request, HttpMethods.IsPut(context.Request.Method));
            if (result is null)
            {
                Console.WriteLine($"[payment refused] {error}");
                return Results.StatusCode(400);
            }

            return Json(result);
        });

        api.MapPut("/customers/{u}/policies/payments/deletepayments/v1", async (HttpContext context) =>
        {
            var result = await Body(context.Request) is JObject request ? payments.Delete((string)Me(context)["Username"]!, request) : null;
            return result is null ? Results.StatusCode(404) : Json(result);
        });

        api.MapPost("/customers/{u}/policies/payments/skipdraftdate/v1", async (HttpContext context) =>
        {
            var username = (string)Me(context)["Username"]!;
            var body = await Body(context.Request);
            foreach (var item in body["SkipDateResponse"]?.Children<JObject>() ?? [])
            {
                foreach (var skip in item["SkipPayments"]?.Children<JObject>() ?? [])
                {
                    // The auto payment asked about: the policy's one of the frequency sent, of the type where one is sent.
                    var recurring = payments.AutoPayment(username, (string?)item["PolicyNum"], (string?)skip["InputFrequency"], (string?)item["PaymentType"]);
                    skip["DraftDate"] = recurring?["DraftDate"];
                    skip["Frequency"] = recurring?["PaymentFreq"] ?? 0;
                    skip["IsSkipped"] = recurring?["IsSkipped"] ?? "False";
                }
            }

            return Json(body);
        });

        api.MapPost("/customers/{u}/policies/payments/draftdate/search/v1", async (HttpContext context) =>
        {
            var username = (string)Me(context)["Username"]!;
            var items = (await Body(context.Request))["EftRequest"]?.Children<JObject>().Select(item => new
            {
                PolicyNumber = (string?)item["PolNumber"],
                SystemCode = (string?)item["SysCode"],
                SkipDraftDate = Payments.NextDraft((string?)item["CurrentDraftDate"],
                    (int?)payments.Recurring(username, (string?)item["PolNumber"], (string?)item["PaymentType"] ?? "RGP")?["PaymentFreq"] ?? 12)
            });
            return Json(new { SkipResponse = items ?? [] });
        });

        api.MapPost("/customers/{u}/policies/transactions/v1", async (HttpContext context) =>
        {
            var body = await Body(context.Request);
            var list = Transactions(store, Me(context), body["PolicyNumbers"]?.Values<string>(), Str(body, "TransactionType"),
                                    ParseDate(Str(body, "StartDate")), ParseDate(Str(body, "EndDate")));
            var index = (int?)body["Index"] ?? 0;
            var count = (int?)body["PageCount"] is > 0 and var c ? c : 20;
            return Json(new { TransactionList = list.Skip(index).Take(count) });
        });

        api.MapGet("/customers/{u}/policies/{policies}/Transactions/v1", (HttpContext context, string policies, string? transactionType) =>
            Json(new { TransactionList = Transactions(store, Me(context), policies.Split(','), transactionType, null, null) }));

        api.MapPost("/customers/policies/paymentreasoncode/v1", async (HttpContext context) =>
        {
            var user = Me(context);
            var asked = (await Body(context.Request))["PolicyNumbers"]?.Values<string>().Where(p => store.UserPolicy(user, p) is not null).ToHashSet() ?? [];
            return Json(store["transactions"]["ReturnedPayments"]!.Children().Where(r => asked.Contains((string?)r["PolicyNumber"])));
        });

        api.MapGet("/banks/v1", (string? routingNumber) =>
            Json(new { Banks = Banks(store, routingNumber).Select(b => new { BankName = b["BankName"], RoutingNumber = b["RoutingNumber"] }) }));

        api.MapPost("/customers/policies/verifybankdetails/v1", async (HttpContext context) =>
        {
            var body = await Body(context.Request);
            var routing = Digits(Str(body, "RoutingNumber", "BankRoutingNumber", "BankTrnRtngNbr"));
            var account = Digits(Str(body, "AccountNumber", "BankAccountNumber", "BankAcctOrCrdNumber"));
            var type = Str(body, "AccountType", "BankAccountType") ?? "C";
            var bank = Banks(store, routing).FirstOrDefault();
            var code = !IsRoutingNumber(routing) ? "GS01"
                : bank is null ? "ND01"
                : account.Length is < 4 or > 17 ? "GS02"
                : "_1111";
            return Json(new
            {
                BankName = code == "_1111" ? bank?["BankName"] : null,
                BankAccountType = code == "_1111" ? (type.StartsWith("S", StringComparison.OrdinalIgnoreCase) ? "Savings" : "Checking") : null,
                AccountResponse = new { ResponseCode = code }
            });
        });
    }

    /// <summary>
    /// The user's transactions of the given policies, newest first, filtered by the comma
    /// separated types and the date range.
    /// </summary>
    private static List<JObject> Transactions(Store store, JObject user, IEnumerable<string?>? policyNumbers, string? types, DateTime? start, DateTime? end)
    {
        var policies = (policyNumbers ?? []).Where(p => store.UserPolicy(user, p) is not null).ToHashSet();
        var typeList = types?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return store["transactions"]["Transactions"]!.Children<JObject>()
            .Where(t => policies.Contains((string?)t["PolicyNumber"]))
            .Where(t => typeList is not { Length: > 0 } || typeList.Contains((string?)t["TransactionType"], StringComparer.OrdinalIgnoreCase))
            .Where(t => ParseDate((string?)t["TransactionDate"]) is { } date && (start is null || date >= start) && (end is null || date <= end))
            .OrderByDescending(t => (string?)t["TransactionDate"])
            .Select(t => WithDisplayDate(t, "TransactionDate"))
            .ToList();
    }

    private static IEnumerable<JObject> Banks(Store store, string? routingNumber) =>
        store["configuration"]["Banks"]!.Children<JObject>().Where(b => (string?)b["RoutingNumber"] == routingNumber?.Trim());

    /// <summary>
    /// A 9-digit ABA routing number with a valid check digit.
    /// </summary>
    private static bool IsRoutingNumber(string digits) =>
        digits.Length == 9 && Enumerable.Range(0, 9).Sum(i => (digits[i] - '0') * new[] { 3, 7, 1 }[i % 3]) % 10 == 0;

    #endregion

    #region Helpers

    private static JObject Me(HttpContext context) => (JObject)context.Items[USER]!;

    private static async Task<JToken> Body(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        try
        {
            return Store.ParseToken(await reader.ReadToEndAsync());
        }
        catch (JsonException)
        {
            return new JObject();
        }
    }

    /// <summary>
    /// The first of the named properties (any case) that has a value, as text.
    /// </summary>
    private static string? Str(JToken? token, params string[] names)
    {
        if (token is not JObject obj)
        {
            return null;
        }

        foreach (var name in names)
        {
            if (obj.GetValue(name, StringComparison.OrdinalIgnoreCase) is JValue { Value: not null } value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        return null;
    }

    private static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

    private static IResult Text(string text) => Results.Text(text, "text/plain");

    /// <summary>
    /// An ErrorResponse body (ErrorCode, ErrorMessage, Message, Status).
    /// </summary>
    private static IResult Error(int status, string message, string? code = null) =>
        Results.Content(JsonConvert.SerializeObject(new { ErrorCode = code ?? status.ToString(CultureInfo.InvariantCulture), ErrorMessage = message, Message = message, Status = false }),
                        "application/json", statusCode: status);

    private static string Now() => DateTime.Now.ToString("s", CultureInfo.InvariantCulture);

    private static DateTime? ParseDate(string? text) =>
        string.IsNullOrWhiteSpace(text) ? null
        : DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact) ? exact
        : DateTime.TryParse(text, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out var parsed) ? parsed : null;

    private static string Digits(string? text) => new((text ?? string.Empty).Where(char.IsDigit).ToArray());

    private static bool Same(string? a, string? b) => !string.IsNullOrWhiteSpace(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    private static string? Decrypt(string? cipherText)
    {
        try
        {
            return Aes.Decrypt(cipherText);
        }
        catch (Exception ex) when (ex is FormatException or System.Security.Cryptography.CryptographicException)
        {
            return null;
        }
    }

    #endregion
}
