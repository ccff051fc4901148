/*
 * Builds, in code, the layout for one status step: a narrow left column holding the status icon
 * above a thin vertical line, and a wide right column with title, description, effective date, an
 * attention panel and a sub-task list. Most elements bind to properties of the step object that
 * becomes their binding context. The contact button's command is the exception: it binds through
 * the view itself. A handler on the icon sets its screen-reader text each time a step arrives.
 */
using PelveTra;
using PelveTra.Controls;
using PelveTra.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelveTra.Views;

public partial class NewBusinessPolicyStatusView : BaseView
{
    /// <summary>
    /// Returns a new grid on each call and sets no binding context, so every relative path resolves
    /// against whatever object the caller later assigns to the grid.
    /// </summary>
    private Grid CreateStatusStepView()
    {
        // The Auto column sizes to the icon column's content, and the Star column takes all
        // remaining width.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10
        };

        var indicatorStack = new StackLayout
        {
            Padding = new Thickness(0),
            Spacing = 3
        };
        Grid.SetColumn(indicatorStack, 0);

        var statusImage = new Image
        {
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.Center
        };
        statusImage.SetBinding(Image.SourceProperty, "StatusImage");
        // Handling the context change rather than setting the description once keeps it current
        // when the same grid receives a different step.
        statusImage.BindingContextChanged += OnStatusImageBindingContextChanged;
        indicatorStack.Children.Add(statusImage);

        // A 1-unit-wide box that stretches vertically to fill whatever height the indicator stack
        // gets.
        var statusLine = new BoxView
        {
            BackgroundColor = (Color)GetStaticResource("SILVER"),
            WidthRequest = 1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        // The converter inverts the flag, so IsStatusLineHidden = true hides the line and false
        // shows it.
        statusLine.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("IsStatusLineHidden", converter: (IValueConverter)GetStaticResource("InverseBoolean")));
        indicatorStack.Children.Add(statusLine);

        grid.Children.Add(indicatorStack);

        // The 20-unit bottom padding spaces this step from the next and also makes the row taller,
        // which lengthens the line in column 0.
        var contentStack = new StackLayout
        {
            Padding = new Thickness(0, 0, 0, 20),
            Spacing = 10
        };
        Grid.SetColumn(contentStack, 1);

        var titleLabel = new Label
        {
            Margin = new Thickness(0, -4, 0, 0),
            VerticalOptions = LayoutOptions.Start
        };
        // Binds FormattedText, not Text, so StatusTitle is read as a formatted string.
        titleLabel.SetBinding(Label.FormattedTextProperty, "StatusTitle");
        contentStack.Children.Add(titleLabel);

        var descriptionLabel = new Label
        {
            Style = (Style)GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"),
            Margin = new Thickness(0, -2, 0, 0)
        };
        descriptionLabel.SetBinding(Label.TextProperty, "Description");
        contentStack.Children.Add(descriptionLabel);

        var effectiveDateLabel = new Label
        {
            Style = (Style)GetStaticResource("LabelSubTextRegularStyle")
        };
        effectiveDateLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEffectiveDateVisible");
        effectiveDateLabel.SetBinding(Label.TextProperty, "EffectiveDate");
        contentStack.Children.Add(effectiveDateLabel);

        // The -17 left margin shifts the grey panel left of the content column, while the 20-unit
        // inner padding keeps its text inset.
        var attentionStack = new StackLayout
        {
            BackgroundColor = (Color)GetStaticResource("BACKGROUND_GRAY"),
            Margin = new Thickness(-17, 0, 0, 0),
            Padding = new Thickness(20, 15, 20, 10),
            Spacing = 10
        };
        attentionStack.SetBinding(VisualElement.IsVisibleProperty, "NeedAttention");

        var contactAgentTitleLabel = new Label
        {
            Style = (Style)GetStaticResource("LabelBoldOrangeStyle")
        };
        contactAgentTitleLabel.SetBinding(Label.TextProperty, "ContactAgentTitle");
        attentionStack.Children.Add(contactAgentTitleLabel);

        var contactAgentMessageLabel = new Label
        {
            Style = (Style)GetStaticResource("LabelBaseHeadingRegularStyleSlateGray")
        };
        contactAgentMessageLabel.SetBinding(Label.TextProperty, "ContactAgentMessage");
        attentionStack.Children.Add(contactAgentMessageLabel);

        var contactAgentButton = new CustomButton
        {
            Style = (Style)GetStaticResource("ButtonGreenStyle")
        };
        contactAgentButton.SetBinding(VisualElement.IsVisibleProperty, "IsAgentContactsAvailable");
        contactAgentButton.SetBinding(CustomButton.TextProperty, "ContactAgentButtonText");
        // With source set to the view, the path reads the view's own binding context, so every
        // step's button uses one command rather than one from the step.
        contactAgentButton.SetBinding(CustomButton.CommandProperty,
            new Binding("BindingContext.ContactAgentCommand", source: this));
        attentionStack.Children.Add(contactAgentButton);

        contentStack.Children.Add(attentionStack);

        var subTaskList = new CustomListView
        {
            ItemSpacing = 3
        };
        subTaskList.SetBinding(CustomListView.ItemSourceProperty, "SubTaskDetails");
        // The template is assigned directly, not bound, and LoadSubTaskTemplate is called to build
        // the view for each sub-task item.
        subTaskList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(LoadSubTaskTemplate));
        contentStack.Children.Add(subTaskList);

        grid.Children.Add(contentStack);

        return grid;
    }

    /// <summary>
    /// The status icon alone tells the step's state, so a screen reader gets the status name.
    /// </summary>
    private void OnStatusImageBindingContextChanged(object sender, EventArgs e)
    {
        // If the context is null or of another type, the description is left as it was.
        if (sender is Image statusImage && statusImage.BindingContext is NewBusinessPolicyStatus step)
        {
            SemanticProperties.SetDescription(statusImage, step.CustomerPolicyStatus);
        }
    }
}
