namespace PelveTra.Views;

public partial class ChangeAllocationsStep2 : ContentView
{
    /// <summary>
    /// Step 2 of change allocations: the option election of the FAVE rider, before the summary of
    /// step 3.
    /// </summary>
    public ChangeAllocationsStep2()
    {
        InitializeComponent();
    }
}
