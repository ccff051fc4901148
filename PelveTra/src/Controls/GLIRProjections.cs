using PelveTra.Views;

namespace PelveTra.Controls;

/// <summary>
/// The guaranteed lifetime income (GLIR) projections card: the projected monthly income at four
/// ages as a bar chart (ProjectionsBarChart, bound to the policy's Projections).
/// </summary>
public class GLIRProjections : ContentView
{
    public GLIRProjections()
    {
        var titleLabel = new Label { Text = "Guaranteed Lifetime Income Projections" };
        titleLabel.SetDynamicResource(StyleProperty, "LabelBaseHeadingBoldStyle");

        var card = new Border
        {
            Padding = new Thickness(15),
            Content = new VerticalStackLayout { Spacing = 15, Children = { titleLabel, new ProjectionsBarChart() } }
        };
        card.SetDynamicResource(StyleProperty, "BorderWhiteCorner5ShadowedStyle");
        Content = card;
    }
}
