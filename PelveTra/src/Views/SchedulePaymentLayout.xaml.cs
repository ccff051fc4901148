using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class SchedulePaymentLayout : ContentView
{
    /// <summary>
    /// Raised when the due amount is chosen instead of another amount.
    /// </summary>
    public event EventHandler DueAmountSelected;

    /// <summary>
    /// Raised when the other-amount entry loses focus; the sender is that CustomEntry, so the page
    /// can place a tooltip on it.
    /// </summary>
    public event EventHandler OtherAmountUnfocused;

    /// <summary>
    /// The amount of a payment: the amount due, or another amount typed by the user.
    /// </summary>
    public SchedulePaymentLayout()
    {
        InitializeComponent();
    }

    private void OnDueAmountTapped(object sender, TappedEventArgs e)
    {
        DueAmountSelected?.Invoke(this, EventArgs.Empty);
    }

    private void OnOtherAmountTextChanged(object sender, TextChangedEventArgs e)
    {
        // Typing an amount chooses "other amount"; clearing it goes back to the amount due.
        if (BindingContext is ProcessPaymentViewModel processPaymentVM && processPaymentVM.CurrentPaymentInfo != null)
        {
            processPaymentVM.CurrentPaymentInfo.IsOtherAmount = !string.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }

    private void OnOtherAmountUnfocused(object sender, FocusEventArgs e)
    {
        OtherAmountUnfocused?.Invoke(otherAmountEntry, EventArgs.Empty);
    }
}
