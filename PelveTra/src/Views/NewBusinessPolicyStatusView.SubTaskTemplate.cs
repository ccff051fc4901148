/*
 * Builds the view for one sub-task row of the new business policy status page;
 * CreateStatusStepView hands LoadSubTaskTemplate to a DataTemplate, so it runs once for each item
 * in a step's SubTaskDetails. The row is a grid with three auto columns and two rows. It holds a
 * short horizontal connector, a round dot coloured by the item's StatusImage, and the sub-task
 * title with its description under it. Every binding resolves against the sub-task item that
 * becomes the grid's BindingContext.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PelveTra.Views;

public partial class NewBusinessPolicyStatusView : global::PelveTra.Views.BaseView
{
	/// <summary>
	/// Creates new elements on each call, so no two rows share a view, as a DataTemplate factory
	/// requires.
	/// </summary>
	private object LoadSubTaskTemplate()
	{
		BoxView connector = new BoxView();
		BoxView statusDot = new BoxView();
		Label subTaskLabel = new Label();
		Label descriptionLabel = new Label();
		Grid grid = new Grid();

		// The negative left margin pulls each row 17 units left of its container.
		grid.SetValue(View.MarginProperty, new Thickness(-17, 0, 0, 0));
		// Auto columns size to their content: the 15-wide connector, the 14-wide dot, then the
		// text, with 10 units between each.
		grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto)));
		grid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star)));
		grid.SetValue(Grid.ColumnSpacingProperty, 10.0);

		connector.SetValue(Grid.RowProperty, 0);
		connector.SetValue(Grid.ColumnProperty, 0);
		connector.SetValue(BoxView.ColorProperty, GetStaticResource("SILVER"));
		connector.SetValue(VisualElement.HeightRequestProperty, 1.0);
		connector.SetValue(VisualElement.WidthRequestProperty, 15.0);
		// Centred in row 0, the 1-high line meets the middle of the dot beside it.
		connector.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
		grid.Children.Add(connector);

		// The dot sits in row 0 so it lines up with the title, not the description.
		statusDot.SetValue(Grid.RowProperty, 0);
		statusDot.SetValue(Grid.ColumnProperty, 1);
		// StatusImage is applied directly as the dot's colour, with no converter.
		statusDot.SetBinding(BoxView.ColorProperty, new Binding("StatusImage"));
		// A radius of 7 is half the 14×14 size, so the dot draws as a circle.
		statusDot.SetValue(BoxView.CornerRadiusProperty, new CornerRadius(7));
		statusDot.SetValue(VisualElement.HeightRequestProperty, 14.0);
		statusDot.SetValue(VisualElement.WidthRequestProperty, 14.0);
		statusDot.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
		grid.Children.Add(statusDot);

		subTaskLabel.SetValue(Grid.RowProperty, 0);
		subTaskLabel.SetValue(Grid.ColumnProperty, 2);
		subTaskLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingBoldStyle"));
		subTaskLabel.SetBinding(Label.TextProperty, new Binding("SubTask"));
		subTaskLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
		grid.Children.Add(subTaskLabel);

		// Row 1 puts the description under the title in the text column, leaving the first two
		// columns empty there.
		descriptionLabel.SetValue(Grid.RowProperty, 1);
		descriptionLabel.SetValue(Grid.ColumnProperty, 2);
		descriptionLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		descriptionLabel.SetBinding(Label.TextProperty, new Binding("SubTaskDescription"));
		descriptionLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
		grid.Children.Add(descriptionLabel);

		return grid;
	}
}
