/*
 * Code-behind for a content view whose constructor only loads its XAML layout.
 */
using PelveTra.Views;

namespace PelveTra.Views;

public partial class ChangeAllocationsStep3 : ContentView
{
    public ChangeAllocationsStep3()
    {
        InitializeComponent();
    }
}
