/*
 * Shows the review step of a funds request, with a loan disclosure that expands and collapses and
 * two links back to earlier steps. The collapsed or expanded state lives only in the Read More
 * button's text, which the toggle handler reads and then flips. Navigation is handed to the
 * RequestFundsViewModel found in BindingContext. Hosts can subscribe to an event that fires each
 * time the disclosure is expanded.
 */
namespace PelveTra.Views;

public partial class ReviewAndSubmitStep : ContentView
{
    /// <summary>
    /// These exact strings double as the toggle state, so the comparisons in the tap handler depend
    /// on them matching the button text.
    /// </summary>
    private const string READ_MORE = "Read More";
    private const string READ_LESS = "Read Less";
    /// <summary>
    /// This text is the full disclosure cut off after "to determine", with an ellipsis added.
    /// </summary>
    private const string REQUEST_FUNDS_DISCLOSURE_SHORT = "I hereby represent that the proceeds of this loan fall under IRC Section 72(p), if applicable. I further represent that this loan, when added to all my outstanding loans on qualified plans from the same employer in which I am a participant, does not exceed the lesser of $50,000, less the highest outstanding loan balance in the past 12 months, or the greater of (a) one-half the Cash Surrender Value or (b) $10,000. Contact your Plan Administrator to determine...";
    private const string REQUEST_FUNDS_DISCLOSURE_FULL = "I hereby represent that the proceeds of this loan fall under IRC Section 72(p), if applicable. I further represent that this loan, when added to all my outstanding loans on qualified plans from the same employer in which I am a participant, does not exceed the lesser of $50,000, less the highest outstanding loan balance in the past 12 months, or the greater of (a) one-half the Cash Surrender Value or (b) $10,000. Contact your Plan Administrator to determine loan availability and required approval. The Policy or Certificate is assigned to the Company as security for repayment of the loan. Interest is payable at the times and manner provided in the loan provision of the Policy or Certificate. If interest is not paid when due, the defaulted amount will be reported as income to the IRS. The loan balance will continue to bear interest at the same rate until a qualifying event has occurred. If the amount owed to the Company becomes more than the Cash Surrender Value of the Policy or Certificate, the Cash Surrender Value will be treated as a distribution and the policy will be closed out with no future benefits or coverage. Any outstanding loan balance at the time of death will be deducted from the proceeds upon settlement of any claim under this Policy or Certificate. The loan interest rate, required payment, and amortization period are shown on the amortization schedule which will be sent to me. The loan is payable according to the Policy's loan provision. I further understand that the Company is furnishing this form and participating in this loan transaction at my specific request. The Loan Agreement shall be automatically amended so as to maintain compliance with all laws and regulations applicable to such loan. W9: Under penalties of perjury, I hereby certify that: (1) the number shown on this application is my correct taxpayer identification number; (2) the IRS has never notified me that I am subject to backup withholding, or has notified me that I am no longer subject to such withholding or I am exempt from such withholding; (3) I am a U.S. person (including a U.S. resident alien); and (4) I am exempt from FATCA reporting. You must cross out item 2 if you have been notified by the IRS that you are currently subject to backup withholding because of under reporting interest or dividends on your tax return.";

    public ReviewAndSubmitStep()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Resets the view to the collapsed state by putting the short text and the Read More label
    /// back together, so that the button text and the label content stay in step.
    /// </summary>
    public void InitializeDisclosureContent()
    {
        lblDisclosure.Text = REQUEST_FUNDS_DISCLOSURE_SHORT;
        btnReadMoreOrLess.Text = READ_MORE;
    }

    private void OnChangeLoanTypeTapped(object sender, EventArgs e)
    {
        // If the binding context is not a RequestFundsViewModel, for example still null, the tap
        // does nothing.
        if (BindingContext is ViewModels.RequestFundsViewModel viewModel)
        {
            viewModel.DisplayLoanTypeStep();
        }
    }

    private void OnChangeDisburseMethodTapped(object sender, EventArgs e)
    {
        if (BindingContext is ViewModels.RequestFundsViewModel viewModel)
        {
            viewModel.DisplayFundDisburseStep();
        }
    }

    /// <summary>
    /// Raised only when the disclosure is expanded, with the title label passed as the sender
    /// instead of the tapped button.
    /// </summary>
    public event EventHandler DisclosureReadMoreOrLessTapped;
    private void OnDisclosureReadMoreOrLessTapped(object sender, EventArgs e)
    {
        // This reads the button text before the next line flips it, so the two lines must stay in
        // this order. On "Read More" the label gets the full text.
        lblDisclosure.Text = btnReadMoreOrLess.Text == READ_MORE ? REQUEST_FUNDS_DISCLOSURE_FULL : REQUEST_FUNDS_DISCLOSURE_SHORT;
        btnReadMoreOrLess.Text = btnReadMoreOrLess.Text == READ_MORE ? READ_LESS : READ_MORE;
        // After the flip, "Read Less" means the text was just expanded, so collapsing the
        // disclosure raises no event.
        if (btnReadMoreOrLess.Text == READ_LESS)
            DisclosureReadMoreOrLessTapped?.Invoke(lblDisclosureTitle, e);
    }
}
