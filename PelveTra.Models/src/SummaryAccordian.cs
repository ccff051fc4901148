using Microsoft.Maui.Controls;

namespace PelveTra.Models;

/// <summary>
/// Plain data without change notification, so values must be in place before binding.
/// </summary>
public class SummaryAccordian
{
    public string? Title { get; set; }

    public string? Value { get; set; }

    public FormattedString? Description { get; set; }

    public bool IsVisible { get; set; }

    public string? AccessibilityExpandCollapse { get; set; }
}
