/*
 * Page code-behind that loads its XAML-declared layout when constructed.
 */
using Plugin.Fingerprint;
using Microsoft.Maui.Controls.Compatibility;
namespace PelveTra.Views;

public partial class PreferencesView : LoggedInBaseView
{
    public PreferencesView() 
    {
        InitializeComponent();
    }
}
