/*
 * A MAUI content view whose constructor builds its layout from the paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelveTra.Views
{
	public partial class BankErrorPopup : ContentView
	{
		public BankErrorPopup()
		{			
			InitializeComponent();
		}
	}
}
