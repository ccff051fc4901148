namespace PelveTra.Controls;

/// <summary>
/// The frame CustomEntry and CustomPicker put around their input: the title above it, an
/// underline below it and the error text in red under that; the underline turns red too while
/// the error text is not empty.
/// </summary>
internal sealed class TitledFieldFrame
{
    private readonly BoxView underline;
    private readonly Label errorLabel;

    /// <summary>
    /// Sets the owner's content; the labels show the owner's Title and ErrorText properties.
    /// </summary>
    public TitledFieldFrame(ContentView owner, View input)
    {
        var titleLabel = new Label();
        titleLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelSubTextRegularStyle");
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title", source: owner));

        underline = new BoxView { HeightRequest = 1 };
        underline.SetDynamicResource(BoxView.ColorProperty, "SILVER");

        errorLabel = new Label { IsVisible = false };
        errorLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelSubTextRegularRedStyle");
        errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorText", source: owner));

        owner.Content = new VerticalStackLayout
        {
            Spacing = 2,
            Children = { titleLabel, input, underline, errorLabel }
        };
    }

    /// <summary>
    /// Shows the error text, with a red underline, while it is not empty.
    /// </summary>
    public void ShowError(string errorText)
    {
        bool hasError = !string.IsNullOrEmpty(errorText);
        errorLabel.IsVisible = hasError;
        underline.SetDynamicResource(BoxView.ColorProperty, hasError ? "INVALID_RED" : "SILVER");
    }
}
