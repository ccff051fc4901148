/*
 * Handles a tap on a loan type: when bound to a RequestFundsViewModel, it enables continuing and
 * marks the tapped entry as the only selected one.
 */
using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ChooseLoanTypeStep : ContentView
{
    public ChooseLoanTypeStep()
    {
        InitializeComponent();
    }

    void OnLoanTypeSelected(object sender, TappedEventArgs e)
    {
        if (BindingContext is RequestFundsViewModel viewModel)
        {
            if (e.Parameter is LoanTypeInfo selectedLoanType)
            {
                viewModel.IsContinueButtonDisabled = false;
                // Matching is by Title, so every entry sharing the tapped title becomes selected,
                // and all others are cleared.
                viewModel.LoanTypeList.ForEach(item => item.IsSelected = item.Title == selectedLoanType.Title);
            }
        }
    }
}
