/*
 * Shows a tooltip bubble with a pointer next to a tapped icon inside a scroll view, and hides it
 * again when the overlay is tapped. Both DisplayTooltip overloads put the same content into the
 * visible label and a hidden twin label. AnimateTooltip then uses the twin's measured height to
 * choose whether the bubble goes below or above the icon. The formatted overload can also attach a
 * tap command to the label.
 */
using Microsoft.Maui.Controls.Shapes;
using PelveTra.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace PelveTra.Controls;

public partial class Tooltip : ContentView
{
    private TapGestureRecognizer? commandTapGesture;
    public Tooltip()
    {
        InitializeComponent();
        // The twin label is laid out below the screen so its height can be measured without it
        // being seen.
        duplicateLabel.TranslationY= App.ScreenHeight + 50; // Ensure it is off-screen initially
    }

    internal async Task DisplayTooltip(ScrollView scrollView, View tooltipIcon, Type containerType, string text)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            tooltipLabel.Text = duplicateLabel.Text = text;
            await Task.Delay(50); // Ensure text is set before measuring size;
            AnimateTooltip(scrollView, tooltipIcon, containerType);
        }
        catch (Exception ex)
        {
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, false);
        }
    }

    internal void DisplayTooltip(ScrollView scrollView, View tooltipIcon, Type containerType, FormattedString formattedText, string command, string commandParameter)
    {
        try
        {
            if (formattedText is null)
            {
                return;
            }

            tooltipLabel.FormattedText = duplicateLabel.FormattedText = formattedText;

            // The earlier recognizer is removed first so that repeated calls do not stack several
            // command handlers on the label.
            if (commandTapGesture is not null)
            {
                tooltipLabel.GestureRecognizers.Remove(commandTapGesture);
                commandTapGesture = null;
            }

            if (!string.IsNullOrWhiteSpace(command))
            {
                var tapGesture = new TapGestureRecognizer
                {
                    CommandParameter = commandParameter
                };
                // The command string is used as a binding path, resolved against the label's
                // binding context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, command);
                tooltipLabel.GestureRecognizers.Add(tapGesture);
                commandTapGesture = tapGesture;
            }

            AnimateTooltip(scrollView, tooltipIcon, containerType);
        }
        catch (Exception ex)
        {
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, false);
        }
    }


    private void AnimateTooltip(ScrollView scrollView, View tooltipIcon, Type containerType)
    {
        overlay.IsVisible = true;

        // Get absolute position of the tappedView
        var tooltipIconHeight = tooltipIcon is Image image ? image.Height : tooltipIcon.Height - 20;
        var iconPos = Views.BaseView.GetScreenCoordinates(tooltipIcon, containerType);

        double startY, endY;

        // For example, an icon at Y 300 with height 24, a pointer height of 10 and a measured text
        // height of 80 gives 414. If the scroll content is taller than that, the bubble goes below
        // the icon.
        if (iconPos.Y + tooltipIconHeight + tooltipPointer.Height + duplicateLabel.Height < scrollView.Content.Height)
        {
            // 📌 Place below the tapped view
            tooltipPointer.Rotation = 0;
            // Subtracting ScrollY turns content coordinates into on-screen offsets at the current
            // scroll position.
            startY = iconPos.Y + tooltipIconHeight - scrollView.ScrollY + 2;

            tooltipPointer.TranslationY = tooltipLabel.TranslationY = startY;

            endY = tooltipLabel.TranslationY + 20;
        }
        else
        {
            // 📌 Place above the tapped view
            tooltipPointer.Rotation = 180;
            startY = iconPos.Y - scrollView.ScrollY - 2;

            tooltipPointer.TranslationY = startY - 20;
            // The label's bottom edge lines up with startY, using the twin's measured height.
            tooltipLabel.TranslationY = startY - duplicateLabel.Height;

            endY = tooltipLabel.TranslationY - 20;
        }

        tooltipPointer.TranslationX = iconPos.X - 10;
        tooltipLabel.TranslationX = 0;

        tooltipPointer.IsVisible = tooltipLabel.IsVisible = true;
        // Only the label slides by 20 over 150 ms; the pointer stays where it was placed.
        tooltipLabel.TranslateTo(0, endY, 150, Easing.Linear);
    }

    internal void OnOverlayTapped(object sender, EventArgs e)
    {
        // The control itself is hidden too, not just the overlay and the bubble parts.
        overlay.IsVisible = IsVisible = tooltipLabel.IsVisible = tooltipPointer.IsVisible= false;
    }
}
