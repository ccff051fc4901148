// This file contains the PolicyBeneficiariesTab view which displays all beneficiaries

using PelveTra.Controls;

namespace PelveTra.Views;

public partial class PolicyBeneficiariesTab : ContentView
{
   /// <summary>
   /// Exposes the named ScrollView from the XAML so a host page can scroll or reset this tab's
   /// content directly.
   /// </summary>
   public ScrollView ContentScrollView => scrollView;

    // Constructor
    public PolicyBeneficiariesTab()
    {
        // Must run first; it builds the XAML tree and assigns scrollView, which ContentScrollView
        // returns.
        InitializeComponent();
    }
}
