namespace PelveTra.Views;

public partial class KeyValuePairTemplate : ContentView
{
    /// <summary>
    /// One summary row: the item's Key on the left and its Value on the right.
    /// </summary>
    public KeyValuePairTemplate()
    {
        InitializeComponent();
    }
}
