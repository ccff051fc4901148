/*
 * A MAUI content view whose constructor only builds the layout declared in its XAML.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Layouts;
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class BankVerificationErrorPopup : ContentView
{
    public BankVerificationErrorPopup()
    {
        InitializeComponent();
    }
}
