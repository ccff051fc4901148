/*
 * Builds the user's inbox by fetching notification records from a web service, pairing each with
 * templates looked up by its event ID, and filling {{name}} placeholders from the record's values.
 * GetInboxNotifications drives this: it calls FetchInboxNotifications, then GetFormattedText for
 * the title and the message, and GetFormattedText uses GetTextSpan to build styled spans. The
 * message therefore comes back both as plain text and as a FormattedString.
 * UpdateInboxNotifications posts an action for a set of queue IDs. Both service calls take the
 * user name from BusinessFacade.Instance.
 */
using Microsoft.Maui.Graphics;
using PelveTra.Models;
using PelveTra.Utilities;
using System.Text.RegularExpressions;
using FormattedString = Microsoft.Maui.Controls.FormattedString;
using Span = Microsoft.Maui.Controls.Span;

namespace PelveTra.Business
{
    public class InboxManager : BaseManager, IInboxManager
    {
        /// <summary>
        /// Returns notifications newest first, dropping records whose event has no templates; any
        /// failure is logged and yields an empty list.
        /// </summary>
        public async Task<List<InboxMessageInfo>> GetInboxNotifications()
        {
            try
            {
                List<InboxMessageInfo> inboxNotifications = [];
                var response = await FetchInboxNotifications();
                // A failed call or a null result gives an empty list rather than an error.
                if (!response.IsSuccess || response.Result == null)
                {
                    return inboxNotifications;
                }

                foreach (var record in response.Result.OrderByDescending(item => item.CreatedDate))
                {
                    var templates = await ConfigurationHandler.GetInboxMessageTemplate(record.NotificationEventID);
                    if (templates != null)
                    {
                        // Stays empty when there is no App_Message template; the title's spans are
                        // built but discarded, so only the message keeps styled spans.
                        FormattedString formattedMessage = string.Empty;
                        var title = templates.TryGetValue("App_Title", out string? titleText)
                                        ? GetFormattedText(titleText, record.MessageText, out var titleformatedMessage)
                                        : string.Empty;
                        var message = templates.TryGetValue("App_Message", out string? messageText)
                                        ? GetFormattedText(messageText, record.MessageText, out formattedMessage)
                                        : string.Empty;
                        var notification = new InboxMessageInfo()
                        {
                            QueueId = record.NotificationQueueID,
                            PolicyNumber = record.PolicyNumber,
                            Title = title,
                            Message = message,
                            FormattedMessage = formattedMessage,
                            NotificationDate = record.CreatedDate,
                            NotificationDateString = record.CreatedDate.ToDateString("MM/dd/yy"),
                            IsRead = record.ReadStatus,
                            AccessibilityInbox = record.PolicyNumber + " Time " + record.CreatedDate.ToString()
                                        + " with following notification " + title
                        };
                        inboxNotifications.Add(notification);
                    }
                }

                return inboxNotifications;
            }
            catch (Exception ex)
            {
                // One failing template lookup throws away every notification already built, not
                // just that record.
                Logger.LogError(ex);
                return new List<InboxMessageInfo>();
            }
        }

        private async Task<ServiceResponse<List<InboxResponse>>> FetchInboxNotifications()
        {
            ServiceUrlInfo WSInfo = new ServiceUrlInfo { Operation = ServiceType.InboxRetrieval, RequestType = WebServiceRequestType.Get };
            // The current user name goes into the URL path, so the call needs a signed-in user.
            string requestURL = string.Format("customers/{0}/getinboxrecords/v1", BusinessFacade.Instance.UserName);
            return await InvokeWebService<List<InboxResponse>>(WSInfo, requestURL);
        }

        /// <summary>
        /// Example: "Hi {{Name}}, see {{EndLink}} now" with Name=Ann and no EndLink value gives
        /// spans "Hi ", "Ann" (placeholder), ", see " (link style), " now" and returns "Hi Ann, see
        /// now".
        /// </summary>
        public string GetFormattedText(string text, Dictionary<string, object>? keyValues, out FormattedString formattedMessage)
        {
            formattedMessage = new FormattedString();
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            //Remove extra line breaks
            text = text.Replace("\r", "").Replace("\n", "");
            // {{ProductClass}} is filled from the current customer's policy matching the record's
            // trimmed PolicyNumber; if no policy matches, it stays and is handled as an ordinary
            // placeholder.
            if (text.Contains("{{ProductClass}}") && keyValues != null &&
                    keyValues.TryGetValue("PolicyNumber", out var policyNumber))
            {
                var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(p => p.PolicyNumber == policyNumber.ToString().Trim());
                if (policy != null)
                {
                    text = text.Replace("{{ProductClass}}", policy.ProductClass);
                }
            }
            // When "}}" is absent or sits at index 0, the text counts as having no placeholders,
            // becomes one plain span and is returned unchanged.
            var lastIndex = text.LastIndexOf("}}");
            // The text after the last "}}" is kept apart and appended as the final span once the
            // loop ends.
            var sufix = lastIndex > 0 ? text.Substring((lastIndex + 2), text.Length - (lastIndex + 2)) : text;
            var lastSpan = GetTextSpan(sufix);
            if (lastIndex <= 0)
            {
                formattedMessage.Spans.Add(lastSpan);
                return text;
            }
            var transformedText = text;
            var remainingText = text;
            // The regex matches the name between each "{{" and "}}" in order of appearance; remainingText
            // is trimmed as each match is consumed so its first "{{" always lines up with the
            // current match.
            foreach (Match match in Regex.Matches(text, @"(?<=\{\{)[^}]*(?=\}\})"))
            {
                var isBold = false;
                var startIndex = remainingText.IndexOf("{{");
                // Link styling goes to the prefix text before a placeholder whose name starts with
                // End, not to the placeholder itself.
                var isLink = remainingText.IndexOf("{{End") == startIndex;
                if (startIndex > 0)
                {
                    var prefix = remainingText.Substring(0, startIndex);
                    formattedMessage.Spans.Add(GetTextSpan(prefix, isBold, isLink));
                }

                var value = match.Value;
                // The 4 skips the two-character "{{" and "}}" around the name, so remainingText
                // starts just after this placeholder.
                remainingText = remainingText.Substring(startIndex + value.Length + 4);
                var replacement = (keyValues != null && keyValues.TryGetValue(value, out var replacementValue) ? replacementValue?.ToString() : string.Empty) ?? string.Empty;
                // A name with no value, or a null value, becomes empty text; Replace removes every
                // repeat of the same placeholder in one pass.
                transformedText = transformedText.Replace("{{" + value + "}}", replacement);
                // Blank replacements add no span, so the prefix and the next text join with
                // nothing between them.
                if (!string.IsNullOrWhiteSpace(replacement))
                {
                    formattedMessage.Spans.Add(GetTextSpan(replacement, isPlaceHolder: true));
                }
            }

            // GetTextSpan always returns a Span, so the suffix span is always added.
            if (lastSpan != null)
            {
                formattedMessage.Spans.Add(lastSpan);
            }

            return transformedText;
        }

        private Span? GetTextSpan(string text, bool isPlaceHolder = false, bool isLink = false)
        {
            // A placeholder style wins over a link style when both flags are set; both use the
            // semibold font.
            var fontColor = isPlaceHolder ? "#202020" : isLink ? "#3389A3" : "#616365";
            var fontFamily = (isPlaceHolder || isLink) ? "OSSemibold" : "OSRegular";
            return new Span
            {
                Text = text,
                TextColor = Color.FromArgb(fontColor),
                FontFamily = fontFamily,
                FontSize = 14,
                LineHeight = 1.25
            };
        }

        public async Task<ServiceResponse<InboxUpdateResponse>> UpdateInboxNotifications(List<string> notificationIds, InboxUpdateMode operation)
        {
            ServiceUrlInfo WSInfo = new ServiceUrlInfo { Operation = ServiceType.InboxUpdates, RequestType = WebServiceRequestType.Post };
            // The action is sent as the enum member's name.
            var param = new InboxUpdateRequest { Username = BusinessFacade.Instance.UserName, NotificationQueueIDs = notificationIds, Action = operation.ToString() };
            return await InvokeWebService<InboxUpdateResponse>(WSInfo, "customers/updateinboxrecord/v1", param);
        }
    }
}
