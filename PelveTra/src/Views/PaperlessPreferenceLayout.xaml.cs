/*
 * Content view whose switch toggle recolors the switch thumb according to the bound view model's
 * IsGoGreen flag.
 */
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class PaperlessPreferenceLayout : ContentView
{
	public PaperlessPreferenceLayout()
	{
		InitializeComponent();
	}
	private void OnSwitchToggled(object sender, ToggledEventArgs e)
	{
		// Ignored unless the binding context is a PreferencesViewModel.
		if (BindingContext is PreferencesViewModel viewModel)
		{
			viewModel.SwitchThumbColor = Color.FromArgb(viewModel.IsGoGreen ? "#3D9B35" : "#F1F1F1");
		}
	}
}
