/*
 * Notification settings reply. It holds lookup lists of notification types and delivery mediums,
 * plus per-user preferences that pair each notification type id with a list of medium ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class NotificationsResponse
    {
        public IList<Notification> Notifications { get; set; }
        public IList<Medium> Mediums { get; set; }

        /// <summary>
        /// The property binds only to the JSON key NotificationResponse, so a reply that uses a
        /// Preferences key leaves it null.
        /// </summary>
        [JsonProperty("NotificationResponse")]
        public IList<Preference> Preferences { get; set; }
    }

    public class Notification
    {
        public int NotificationTypeId { get; set; }
        public string NotificationType { get; set; }
    }

    public class Medium
    {
        public int NotificationMediumId { get; set; }
        public string NotificationMedium { get; set; }
    }

    public class Preference
    {
        public string Username { get; set; }
        public IList<UserSignUp> UserSignUp { get; set; }
    }

    public class UserSignUp
    {
        public int NotificationTypeId { get; set; }

        /// <summary>
        /// The singular key NotificationMediumId holds an array of ints; for example, [1, 3] names
        /// two medium ids for that type.
        /// </summary>
        [JsonProperty("NotificationMediumId")]
        public IList<int> NotificationMediumIdList { get; set; }
    }
}
