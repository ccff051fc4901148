/*
 * Builds a card for either a loan or a withdrawal from its constructor arguments. It fills the
 * labels and picks which layouts to show from three things: eligibility, whether a charge title is
 * given, and whether a warning is passed. Only the exact mode "Loan" gets the loan notes; any
 * other mode text gets the withdrawal notes. Tapping an eligible card copies its mode into the
 * bound view model.
 */
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class LoanOrWithdrawalTemplate : ContentView
{
	private readonly bool isTemplateEligible;
	private readonly string templateFundMode;

	private const string REQUEST_FUND_INELIGIBLE_ERROR = "Your policy does not currently have the values required to take a {0}";
	private const string REQUEST_FUND_NOTE_1 = "s will reduce the policy's death benefit and cash value.";
	private const string LOAN_NOTE_2 = "Policy loans do not have to be paid back within any specific time frame.";
	private const string LOAN_NOTE_3 = "Loan interest will be charged annually.";
	private const string LOAN_NOTE_4 = "Loans against your cash value are received income tax-free.";
	private const string WITHDRAWAL_NOTE_2 = "Withdrawal values cannot be restored.";
	private const string WITHDRAWAL_NOTE_3 = "Withdrawals of policy values up to your cost basis in the policy(sum of premiums) are received income tax-free.";

	public Image SelectImage => selectImage;

	public LoanOrWithdrawalTemplate(string fundMode, bool isEligible, string eligibleAmount, 
									string fundChargeTitle,string fundCharge, FormattedString warningMessage)
	{
		InitializeComponent();
		bool isLoan = fundMode == "Loan";
        isTemplateEligible = isEligible;
        templateFundMode = lblFundMode.Text = fundMode;

        if (isEligible)
		{
			// Without a charge title only the single-amount layout shows; with one, the layout
			// holding both the limit and the charge shows instead.
			if (string.IsNullOrWhiteSpace(fundChargeTitle))
			{
				lblFundAmountTitle1.Text = $"{fundMode} Limit";
                lblFundAmount1.Text = eligibleAmount;
				lytFundAmount.IsVisible = true;
				lytAmounts.IsVisible = false;
            }
			else
			{
                lblFundAmountTitle2.Text = $"{fundMode} Limit";
                lblFundAmount2.Text = eligibleAmount;
				lblFundChargeTitle.Text = fundChargeTitle;
				lblFundCharge.Text = fundCharge;
                lytAmounts.IsVisible = true;
                lytFundAmount.IsVisible = false;
            }

			// A null warning, or one whose text is blank, leaves the warning label hidden.
			if(!string.IsNullOrWhiteSpace(warningMessage?.ToString()))
			{
				lblWarningError.FormattedText = warningMessage;
				lblWarningError.IsVisible = true;
			}
        }
		else
		{
			// For example, mode "Loan" ends the message with "to take a loan".
			lblDisabledError.Text = string.Format(REQUEST_FUND_INELIGIBLE_ERROR, fundMode.ToLower());
			lblDisabledError.IsVisible = true;
			lytFundAmount.IsVisible = lytAmounts.IsVisible = false;
		}

		// The withdrawal tax note is dropped whenever any warning object is passed, even one with
		// blank text.
		bool showNote3 = !isLoan && warningMessage == null;

        // For example, "Withdrawal" becomes "Withdrawals will reduce the policy's death benefit
        // and cash value."
        note1.Text = $"{fundMode}{REQUEST_FUND_NOTE_1}";
		note2.Text = isLoan ? LOAN_NOTE_2 : WITHDRAWAL_NOTE_2;
		note3.Text = isLoan ? LOAN_NOTE_3 : showNote3 ? WITHDRAWAL_NOTE_3 : null;
		// Each bullet point's visibility follows its note's.
		note3.IsVisible = point3.IsVisible = note3.Text != null;
		note4.Text = isLoan ? LOAN_NOTE_4 : null;
		note4.IsVisible = point4.IsVisible = isLoan;
	}

	private void OnSelected(object sender, EventArgs e)
	{
		// Ineligible cards ignore taps, and the mode is set only when the binding context is a
		// RequestFundsViewModel.
		if(isTemplateEligible)
			if (BindingContext is RequestFundsViewModel requestFundsViewModel)
				requestFundsViewModel.FundMode = templateFundMode;
    }
}
