using PelveTra.Controls;

namespace PelveTra.Views;

/// <summary>
/// Represents the policy summary tab.
/// </summary>
public partial class PolicySummaryTab : ContentView
{
	/// <summary>
	/// Creates the item template for the summary accordion list.
	/// </summary>
	private static DataTemplate CreateSummaryItemTemplate()
	{
		// Runs once per realized row, and its bindings resolve against that row's item.
		return new DataTemplate(() =>
		{
			var summaryItem = new SummaryAccordianTemplate();
			// Paths are plain strings, so renaming an item property silently leaves the binding
			// unset.
			summaryItem.SetBinding(SummaryAccordianTemplate.AccessibilityTextProperty, "AccessibilityExpandCollapse");
			summaryItem.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
			summaryItem.SetBinding(SummaryAccordianTemplate.TitleProperty, "Title");
			summaryItem.SetBinding(SummaryAccordianTemplate.ValueProperty, "Value");
			summaryItem.SetBinding(SummaryAccordianTemplate.DescriptionProperty, "Description");
			return summaryItem;
		});
	}
}
