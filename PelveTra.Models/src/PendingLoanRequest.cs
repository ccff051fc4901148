/*
 * Tracks whether a policy has a pending loan request, with its amount and date as strings. Those
 * three properties notify bound views through OnPropertyChanged; PolicyNumber is plain.
 */
namespace PelveTra.Models;

public class PendingLoanRequest : BaseModel
{
    bool hasPendingLoanRequest;
    string loanAmount;
    string loanDate;

    public string PolicyNumber { get; set; }

    public bool HasPendingLoanRequest
    {
        get => hasPendingLoanRequest;

        set
        {
            hasPendingLoanRequest = value;
            OnPropertyChanged("HasPendingLoanRequest");
        }
    }

    /// <summary>
    /// Amount and date are stored as given, with no parsing or formatting.
    /// </summary>
    public string LoanAmount
    {
        get => loanAmount;

        set
        {
            loanAmount = value;
            OnPropertyChanged("LoanAmount");
        }
    }

    public string LoanDate
    {
        get => loanDate;

        set
        {
            loanDate = value;
            OnPropertyChanged("LoanDate");
        }
    }
}
