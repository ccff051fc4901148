/*
 * Describes the stages of a new-business policy status tracker and the review sub-tasks within a
 * stage, as plain properties without change notification.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace PelveTra.Models;

public class NewBusinessPolicyStatus
{
    public int TrackerStage { get; set; }
    public string StatusImage { get; set; }
    public string CustomerPolicyStatus { get; set; }
    public FormattedString StatusTitle { get; set; }
    public string Description { get; set; }
    public string StatusCode { get; set; }
    public bool IsCurrentStatus { get; set; }
    public bool NeedAttention { get; set; }
    public string ContactAgentTitle { get; set; }
    public string ContactAgentMessage { get; set; }
    public string ContactAgentButtonText { get; set; }
    public bool IsAgentContactsAvailable { get; set; }
    public string EffectiveDate { get; set; }
    /// <summary>
    /// True only when EffectiveDate has non-whitespace text, so null, empty and blank values all
    /// hide it.
    /// </summary>
    public bool IsEffectiveDateVisible => !string.IsNullOrWhiteSpace(EffectiveDate);
    public bool IsStatusLineHidden { get; set; }
    public List<ReviewSubTask> SubTaskDetails { get; set; }
}

public class ReviewSubTask
{
    public string SubTask { get; set; }
    public string SubTaskDescription { get; set; }
    /// <summary>
    /// Newtonsoft.Json reads and writes this as "SubtaksStatus", so the JSON must use that exact
    /// spelling.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("SubtaksStatus")]
    public bool Status { get; set; }
    public string SubStatusCode { get; set; }
    public string StatusImage { get; set; }

    /// <summary>
    /// Each new sub-task shows oval_green.png until StatusImage is reassigned.
    /// </summary>
    public ReviewSubTask() { StatusImage = "oval_green.png"; }
}
