/*
 * Code-behind for a setup step that adds spacing above its image and title only on tall screens,
 * and passes biometrics switch toggles to the bound view model.
 */
namespace PelveTra.Views;

using Microsoft.Maui.Controls;
using PelveTra.ViewModels;

public partial class SetupBioMetricsStep : ContentView
{
	public SetupBioMetricsStep()
	{
		InitializeComponent();
		// At exactly 700 or below, both margins stay zero.
		touchIdImage.Margin = App.ScreenHeight > 700 ?
			new Thickness(0, 40, 0, 0) :
			new Thickness(0);

		touchIdTitle.Margin = App.ScreenHeight > 700 ?
			new Thickness(0, 20, 0, 40) :
			new Thickness(0);
	}

	private async void OnBiometricsSwitchToggled(object sender, ToggledEventArgs e)
	{
		// Access the BindingContext and use the base class method
		if (BindingContext is WelcomeSetupViewModel viewModel)
		{
			// If the BindingContext is null or of another type, the toggle is ignored.
			await viewModel.OnBiometricsSwitchToggled();
		}
	}
}
