namespace PelveTra.Controls;

/// <summary>
/// The total loan balance of the policy as a summary card: the outstanding loan amount, with what
/// it means shown on expanding.
/// </summary>
public class LoanBalanceAccordian : SummaryAccordianTemplate
{
    public LoanBalanceAccordian()
    {
        Title = "Total Loan Balance";
        SetBinding(ValueProperty, new Binding("TotalOutstandingLoan"));
        var description = new FormattedString();
        description.Spans.Add(new Span
        {
            Text = "The amount you owe on all loans taken against this policy, including interest. An unpaid balance reduces the death benefit and the cash value."
        });
        Description = description;
    }
}
