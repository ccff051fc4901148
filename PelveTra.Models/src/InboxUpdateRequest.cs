/*
 * Applies one Action string to a list of notification queue IDs for a user.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class InboxUpdateRequest
    {
        public string Username { get; set; }
        public List<string> NotificationQueueIDs { get; set; }
        public string Action { get; set; }
    }
}
