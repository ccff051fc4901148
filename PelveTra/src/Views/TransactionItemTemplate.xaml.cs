/*
 * Code-behind for a XAML ContentView; construction just loads its markup-defined layout.
 */
using PelveTra.Controls;

namespace PelveTra.Views
{
	public partial class TransactionItemTemplate : ContentView
	{
        public TransactionItemTemplate()
		{
			InitializeComponent();
		}
    }
}
