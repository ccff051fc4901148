/*
 * Declares fetching inbox notifications, updating several by ID in one InboxUpdateMode call, and
 * text formatting; does not extend IBaseManager.
 */
using PelveTra.Models;

namespace PelveTra.Business
{
    public interface IInboxManager
    {
        Task<List<InboxMessageInfo>> GetInboxNotifications();

        Task<ServiceResponse<InboxUpdateResponse>> UpdateInboxNotifications(List<string> notificationIds, InboxUpdateMode operation);

        string GetFormattedText(string text, Dictionary<string, object> keyValues, out Microsoft.Maui.Controls.FormattedString formattedMessage);
    }
}
