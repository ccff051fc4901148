/*
 * Content view whose constructor only builds its XAML-declared layout through InitializeComponent.
 */
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class InactivePolicyCardLoading : ContentView
{
    #region Constructor
    public InactivePolicyCardLoading()
    {
        InitializeComponent();
    }
    #endregion
}
