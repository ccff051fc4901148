namespace PelveTra.Views;

public partial class InactivePolicyCardTemplate : ContentView
{
    public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(InactivePolicyCardTemplate));

    /// <summary>
    /// Gets or sets the binding context of the home page, whose contact-us message the card shows
    /// under the inactive policy's own message.
    /// </summary>
    public object ParentContext
    {
        get => GetValue(ParentContextProperty);
        set => SetValue(ParentContextProperty, value);
    }

    public InactivePolicyCardTemplate()
    {
        InitializeComponent();
    }
}
