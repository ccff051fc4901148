/*
 * Code-behind for a XAML content view whose constructor only loads its markup.
 */
namespace PelveTra.Views;

public partial class ProjectionsBarChart : ContentView
{
    public ProjectionsBarChart()
    {
        // Builds the elements declared in the paired XAML file.
        InitializeComponent();
    }
}
