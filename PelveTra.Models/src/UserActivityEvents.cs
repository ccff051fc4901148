namespace PelveTra.Models;

/// <summary>
/// Ids of the user-activity events; they match the server's event catalogue (the event info
/// service), which holds the text of each event.
/// </summary>
public enum UserActivityEventId
{
    AppLogin = 1,
    DisplaySettingsItem = 2,
    TabDisplay = 3,
    MenuOpen = 4,
    CoverageDetailsTable = 5,
    CalendarOpened = 6,
    HomeDisplay = 8,
    ClientLogMessage = 10,
    ClientErrorMessage = 11,
    ServerErrorMessage = 12,
    Exception = 13,
    TrackingChannel = 20,
    EContractSubmit = 21,
    PaperLessOptIn = 30,
    PaperLessOptOut = 31,
    SuccessfullyChangePassword = 40,
    SuccessfullyClosedUserAccount = 41,
    ReturnedPaymentDismissed = 401,
}

/// <summary>
/// User-activity event ids as the settings pages name them.
/// </summary>
public static class UAEvent
{
    public const int SuccessfullyChangePassword = (int)UserActivityEventId.SuccessfullyChangePassword;
    public const int SuccessfullyClosedUserAccount = (int)UserActivityEventId.SuccessfullyClosedUserAccount;
}

/// <summary>
/// User-activity event ids as the preferences page names them.
/// </summary>
public static class UAEvents
{
    public const int PaperLessOptIn = (int)UserActivityEventId.PaperLessOptIn;
    public const int PaperLessOptOut = (int)UserActivityEventId.PaperLessOptOut;
}

/// <summary>
/// User-activity event ids as the policy details page names them.
/// </summary>
public static class UAEventsLog
{
    public const int CalendarOpened = (int)UserActivityEventId.CalendarOpened;
}

/// <summary>
/// User-activity event ids as the app menu names them.
/// </summary>
public static class ActivityEventType
{
    public const int MENUOPEN = (int)UserActivityEventId.MenuOpen;
}

/// <summary>
/// User-activity event ids as the app log service names them.
/// </summary>
public static class AuditUsages
{
    public const int Exception = (int)UserActivityEventId.Exception;
}
