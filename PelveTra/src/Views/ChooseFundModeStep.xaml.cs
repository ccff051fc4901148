/*
 * Builds the first step of a funds request, where the user picks a loan or a withdrawal.
 * PlaceLoanWithdrawalLayouts creates one template per option from the bound view model, adds both
 * to the container in an order set by eligibility, and sets FundMode. OnViewModelPropertyChanged
 * reflects FundMode changes in the radio images and step image, so it needs the layouts placed
 * first. Both methods read and write the view model through RequestFundsVM.
 */
using PelveTra.Utilities;
using PelveTra.ViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace PelveTra.Views;

public partial class ChooseFundModeStep : ContentView
{
    LoanOrWithdrawalTemplate loanLayout;
    LoanOrWithdrawalTemplate withdrawalLayout;
    const string WITHDRAWAL_TAXABLE_WARNING = "Please note, this withdrawal request may be subject to a taxable gain. For more information please call us at ";

    /// <summary>
    /// If the binding context is not a RequestFundsViewModel, each access yields a fresh instance,
    /// so values written through it are not kept.
    /// </summary>
    RequestFundsViewModel RequestFundsVM => BindingContext as RequestFundsViewModel ?? new();

    public ChooseFundModeStep()
	{
		InitializeComponent();
	}

    public void OnViewModelPropertyChanged(string propertyName)
    {
        switch (propertyName)
        {
            case nameof(RequestFundsVM.FundMode):
                if (RequestFundsVM.IsLoan)
                {
                    loanLayout.SelectImage.Source = "radio_on.png";
                    withdrawalLayout.SelectImage.Source = "radio_off.png";
					// A withdrawal always has four steps; a loan has five only when a loan type
					// applies.
					RequestFundsVM.StepImage = RequestFundsVM.isLoanTypeApplicable ? "step1of5.png" : "step1of4.png";
				}
                else
                {
                    loanLayout.SelectImage.Source = "radio_off.png";
                    withdrawalLayout.SelectImage.Source = "radio_on.png";
                    RequestFundsVM.StepImage = "step1of4.png";
                }
                break;
        }
    }

    public void PlaceLoanWithdrawalLayouts()
    {
        // Clearing first keeps repeated calls from adding the templates twice.
        container.Children.Clear();

        string loanChargeTitle = RequestFundsVM.isInterestRateVisible ? "Interest Rate" : "";
        string withdrawalChargeTitle = RequestFundsVM.isCostBasisOverridden ? "" : "Cost Basis";
        var taxableWarningText = GetWithdrawalTaxableWarningText();

        loanLayout = new LoanOrWithdrawalTemplate("Loan", RequestFundsVM.isEligibleForLoan,
            RequestFundsVM.maxLoanRequestAmount.ToAmountFormat(), loanChargeTitle, $"{RequestFundsVM.InterestRate.ToString()}%", null);

        withdrawalLayout = new LoanOrWithdrawalTemplate("Withdrawal", RequestFundsVM.isEligibleForWithdrawal,
            RequestFundsVM.eligibleAmountForWithdrawal.ToAmountFormat(), withdrawalChargeTitle, RequestFundsVM.costBasisAmount.ToAmountFormat(), taxableWarningText);

        // When only one option is eligible, it is preselected and listed first, and the other's
        // radio is dimmed.
        if (RequestFundsVM.isEligibleForLoan && !RequestFundsVM.isEligibleForWithdrawal)
        {
            RequestFundsVM.FundMode = "Loan";
            withdrawalLayout.SelectImage.Opacity = 0.3;
            container.Children.Add(loanLayout);
            container.Children.Add(withdrawalLayout);
        }
        else if (RequestFundsVM.isEligibleForWithdrawal && !RequestFundsVM.isEligibleForLoan)
        {
            RequestFundsVM.FundMode = "Withdrawal";
            loanLayout.SelectImage.Opacity = 0.3;
            container.Children.Add(withdrawalLayout);
            container.Children.Add(loanLayout);
        }
        else
        {
            // When both or neither are eligible, the order is picked at random: for example, 4 is
            // even, so the loan comes first.
            if (Helpers.GetRandomNumber(1, 10) % 2 == 0)
            {
                RequestFundsVM.FundMode = "Loan";
                container.Children.Add(loanLayout);
                container.Children.Add(withdrawalLayout);
            }
            else
            {
                RequestFundsVM.FundMode = "Withdrawal";
                container.Children.Add(withdrawalLayout);
                container.Children.Add(loanLayout);
            }
        }
    }

    FormattedString GetWithdrawalTaxableWarningText()
    {
        // A cost basis indicator of "Y" suppresses the warning, and the withdrawal template
        // receives null.
        if (RequestFundsVM.currentPolicy.PolicyDetails.CostBasisIndicator == "Y")
            return null;

        return new FormattedString()
        {
            Spans =
            {
                RequestFundsVM.GetRegularTextSpan(WITHDRAWAL_TAXABLE_WARNING, "#D0021B"),
                RequestFundsVM.GetServicePhoneSpan("800-555-0100"),
                RequestFundsVM.GetRegularTextSpan(".", "#D0021B")
            }
        };
    }
}
