namespace PelveTra.Models;

/// <summary>
/// Handles displaying the inner setting menu
/// </summary>
public class SettingsMenu
{
    /// <summary>
    /// Plain data without change notification; values must be set before binding.
    /// </summary>
    public string? IconSource { get; set; }

    public string? Title { get; set; }

    public bool HasSubMenu { get; set; }

    public string? AccessibilitySettings { get; set; }
}
