/*
 * One inbox notification: its identifiers, a read flag and a creation time. MessageText is kept as
 * a loose string-to-object dictionary rather than a typed shape.
 */
using System;
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class InboxResponse
    {
        public string UserID { get; set; }
        public string PolicyNumber { get; set; }
        public string NotificationQueueID { get; set; }
        public int NotificationEventID { get; set; }
        public Dictionary<string, object> MessageText { get; set; }
        public bool ReadStatus { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
