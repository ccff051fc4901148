/*
 * Declares logging of user activity events: storing event master data, recording events, then
 * reading, sending and clearing the event log.
 */
using PelveTra.Models;
using System.Collections;


namespace PelveTra.Business;
public interface IUserActivityDataManager
{
    Task<int> StoreUAEventsMasterData();
    /// <summary>
    /// Only eventId is required; the rest default to empty strings or null.
    /// </summary>
    void LogUAEvent(int eventId, string eventInfo = "", string policyNumber = "", Dictionary<string, object> additionalInfo = null);
    void SendLoginAndDeviceInfo();
    IList<UserActivityData> GetUAEventsLog();
    Task SendUAEventsLog();
    /// <summary>
    /// Returns an int.
    /// </summary>
    int ClearUAEventsLog();
    Task<ServiceResponse<bool>> SendTransactionsLog(AddTransactionsRequest addTransactionsRequest);
}
