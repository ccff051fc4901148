/*
 * Builds a fixed, non-bindable card: an orange warning icon beside a bold title and a wrapped
 * explanation. It takes its look from dynamic styles, so it follows the app's theme resources.
 */
namespace PelveTra.Controls;

/// <summary>
/// A warning card shown for a policy in Modified Endowment Contract (MEC) status.
/// </summary>
public class MECCard : ContentView
{
    public MECCard()
    {
        // Start alignment keeps the icon level with the title rather than centered against a
        // multi-line message.
        var warningImage = new Image { Source = "warning_orange.png", WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Start };

        var titleLabel = new Label { Text = "Modified Endowment Contract" };
        titleLabel.SetDynamicResource(StyleProperty, "LabelBaseHeadingBoldOrangeStyle");

        var messageLabel = new Label { Text = "This policy is a Modified Endowment Contract (MEC). Loans and withdrawals from it may be taxable and may carry a tax penalty." };
        messageLabel.SetDynamicResource(StyleProperty, "LabelSubTextRegularCharcoalStyle");

        // The Auto column keeps the icon at its 24-point width. The Star column gives the text the
        // rest, so the message wraps beside the icon.
        var layout = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
            ColumnSpacing = 10
        };
        layout.Add(warningImage, 0);
        layout.Add(new VerticalStackLayout { Spacing = 5, Children = { titleLabel, messageLabel } }, 1);

        var card = new Border { Padding = new Thickness(15), Content = layout };
        card.SetDynamicResource(StyleProperty, "BorderWhiteCorner5ShadowedStyle");
        Content = card;
    }
}
