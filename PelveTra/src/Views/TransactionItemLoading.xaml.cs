/*
 * Code-behind whose constructor only builds the view declared in its XAML markup.
 */
using PelveTra.Controls;

namespace PelveTra.Views
{
	public partial class TransactionItemLoading : ContentView
	{
        public TransactionItemLoading()
		{
			InitializeComponent();
		}
    }
}
