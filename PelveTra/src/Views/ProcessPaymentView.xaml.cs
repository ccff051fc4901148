using PelveTra.Controls;
using Microsoft.Maui.Graphics;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ProcessPaymentView : LoggedInBaseView
{
	const string OTHER_AMOUNT_ALERT = "You are paying less than the planned amount for your policy.";

	const string RECURRING_OPTION_INFO = "Set it and forget it: in addition to your one time payment, future payments will be made automatically to ensure continued coverage for your policy.";

	/// <summary>
	/// Casting can yield null before a binding context is set; a fresh view model is then returned
	/// on each access, so values written through it in that state are lost.
	/// </summary>
	public ProcessPaymentViewModel ProcessPaymentVM => BindingContext as ProcessPaymentViewModel ?? new ProcessPaymentViewModel();

	public ProcessPaymentView()
	{
		InitializeComponent();

		// event to handle calendar date selection
		CalendarDateSelected += OnPaymentDateSelected;
	}

	public override void InitializeControls()
    {
        base.InitializeControls();

		// update the error message visibility based on the error message text
		CurrentViewModel.PropertyChanged += OnViewModelPropertyChanged;

	}

	void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(ProcessPaymentVM.InvalidError))
		{
			// update the error message visibility based on the error message text
			ProcessPaymentVM.IsInvalidErrorVisible = !string.IsNullOrWhiteSpace(ProcessPaymentVM.InvalidError);
		}
	}

	void OnDueAmountSelected(object sender, EventArgs e)
	{
		// trigger this command to clear other amount and set payment due amount
		ProcessPaymentVM.DueAmountSelectedCommand.Execute(null);
	}

	void SchedulePaymentOtherAmountUnfocused(object sender, EventArgs e)
	{
		// The underpayment check applies only when the due text names a planned premium and the
		// user chose another amount.
		if (ProcessPaymentVM.CurrentPaymentInfo.PaymentDueDateText.Contains("Planned Premium") &&
			ProcessPaymentVM.CurrentPaymentInfo.IsOtherAmount)
		{
			double planPremium;
			double otherAmount;
			// validate if the other amount is less than the planned amount
			if (double.TryParse(ProcessPaymentVM.CurrentPaymentInfo.PaymentDueAmount.TrimSpecialCharacters(false, true), out planPremium) &&
				double.TryParse(ProcessPaymentVM.CurrentPaymentInfo.NewPaymentAmount, out otherAmount))
			{
				// show a tool tip instead of warning since there is an overall warning message for this view
				if (otherAmount < planPremium)
				{
					DisplayTooltip(scrollView, (CustomEntry)sender, OTHER_AMOUNT_ALERT);
				}
			}
		}
	}

	void OnPaymentDateTapped(object sender, DateTimeEventArgs e)
	{
        if(!ProcessPaymentVM.CanChangePaymentDate) return;

        // limit the calendar to the maximum allowed OTP date
        ProcessPaymentVM.CalendarMaximumDate = ProcessPaymentVM.otpMaxDate;

        // A null event or an unset date opens the calendar on today.
        var date = e != null && e.DateTime != DateTime.MinValue ? e.DateTime : DateTime.Now; // default to the current date, if selected date is unavailable

        // display custom calendar
        DisplayCalendar("Payment Date", date);
	}

	void OnDraftDateTapped(object sender, DateTimeEventArgs e)
	{
		// no maximum date restriction to display the calendar
		ProcessPaymentVM.CalendarMaximumDate = DateTime.MaxValue;

        var date = e != null && e.DateTime != DateTime.MinValue ? e.DateTime : DateTime.Now; // default to the current date, if selected date is unavailable

        // display custom calendar
        DisplayCalendar("Draft Date", date);
	}

	void OnPaymentDateSelected(object sender, DateTimeEventArgs e)
	{
		if (e == null)
			return;

		var selectedDate = e.DateTime.ToDateString("MM/dd/yyyy");

		// identify the field this data is applicable to
		// and update
		if (e.Identifier == "Payment Date")
		{
            ProcessPaymentVM.CurrentPaymentInfo.ScheduledPaymentDate = selectedDate;
            // The flag tells the recurring message whether the payment date (true) or the draft
            // date (false) changed.
            ProcessPaymentVM.UpdateRecurringPaymentMessage(true);
		}
		else if (e.Identifier == "Draft Date")
		{
            ProcessPaymentVM.CurrentPaymentInfo.DraftDate = selectedDate;
            ProcessPaymentVM.UpdateRecurringPaymentMessage(false);
		}
	}

	void OnRecurringPaymentToggled(object sender, ToggledEventArgs e)
	{
		// update the recurring payment message and UI accordingly
		ProcessPaymentVM.SetupRecurringPaymentUI();
	}

	void OnPaymentFrequencySelected(object sender, EventArgs e)
	{
        // A new frequency refreshes the message the same way a new payment date does.
        ProcessPaymentVM.UpdateRecurringPaymentMessage(true);
	}

	void OnTooltipTapped(object sender, EventArgs e)
	{
		DisplayTooltip(scrollView, infoIcon, RECURRING_OPTION_INFO);
	}
}
