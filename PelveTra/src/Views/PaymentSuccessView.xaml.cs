/*
 * Code-behind for a compiled-XAML MAUI page deriving from LoggedInBaseView; its constructor only
 * builds the markup.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Xaml;

namespace PelveTra.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaymentSuccessView : LoggedInBaseView
{
    public PaymentSuccessView()
    {
        // Creates the controls declared in the XAML, so they exist before any later code uses
        // them.
        InitializeComponent();
    }
}
