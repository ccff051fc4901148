#nullable disable
using System.ComponentModel;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class EditAllocationItemTemplate : ContentView
{

	public bool Initialize
	{
		get => (bool)GetValue(InitializeProperty);
		set => SetValue(InitializeProperty, value);
	}
	private FundAllocationItem FundAllocation => BindingContext as FundAllocationItem ?? new FundAllocationItem();
	private FundAllocationItem _subscribedAllocation;

	public static readonly BindableProperty InitializeProperty = BindableProperty.Create("Initialize", typeof(bool), typeof(EditAllocationItemTemplate), null, BindingMode.OneWay);

	public EditAllocationItemTemplate()
	{
		InitializeComponent();
		// The same handler receives this view's own property changes (such as Initialize) and,
		// once OnBindingContextChanged subscribes it, the bound item's changes too.
		PropertyChanged += OnPropertyChanged;
	}

	protected override void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();
		if (_subscribedAllocation != null)
		{
			_subscribedAllocation.PropertyChanged -= OnPropertyChanged;
		}
		// Detaching from the previous item first means a reused template stops reacting to the
		// item it showed before.
		_subscribedAllocation = FundAllocation;
		_subscribedAllocation.PropertyChanged += OnPropertyChanged;
	}

	private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Initialize")
		{
			slider.InitializeSlider();
			if (string.IsNullOrWhiteSpace(entryAllocation.EntryText))
			{
				FundAllocation.StrategyValue = 0;
			}
		}

		// Slider moves only update StrategyValue once they differ by at least 5: with
		// StrategyValue 20, a slider value of 23 is ignored, but 25 sets it to 25.
		if (e.PropertyName == "SliderStrategyValue" && Math.Abs(FundAllocation.StrategyValue - FundAllocation.SliderStrategyValue) >= 5)
		{
			FundAllocation.StrategyValue = FundAllocation.SliderStrategyValue;
		}

		if (e.PropertyName == "StrategyValue")
		{
			// Mirroring back to the slider gives a difference of zero, so the slider branch above
			// does not fire again.
			FundAllocation.SliderStrategyValue = FundAllocation.StrategyValue;
			if (Parent.BindingContext is ChangeAllocationsViewModel changeAllocationsVM)
			{
				changeAllocationsVM.ErrorText = string.Empty;
				changeAllocationsVM.SetTotalAllocation();
			}

			// Six parent steps up is where the step page sits; if it is found there, its total
			// overlay is refreshed.
			if (Parent.Parent.Parent.Parent.Parent.Parent is ChangeAllocationsStep1 changeAllocationStep1)
			{
				changeAllocationStep1.SetTotalOverlayVisibility();
			}
		}
	}

	private void OnAllocationEntryTextChanged(object sender, TextChangedEventArgs e)
	{
		entryAllocation.ErrorText = string.Empty;
		if (string.IsNullOrWhiteSpace(e.NewTextValue))
		{
			return;
		}

		var current = e.NewTextValue.TrimSpecialCharacters(false, false);
		if (!int.TryParse(current, out var currentValue))
		{
			entryAllocation.EntryText = "0";
			return;
		}

		if (currentValue > 100)
		{
			// Values over 100 keep their first two digits, so "150" becomes "15". If the old text
			// was "100", that value is kept instead.
			entryAllocation.EntryText = e.OldTextValue == "100" ? "100" : current[..2];
			return;
		}

		entryAllocation.EntryText = current;
	}

	private void OnAllocationEntryUnfocused(object sender, FocusEventArgs e)
	{
		if (string.IsNullOrWhiteSpace(entryAllocation.EntryText))
		{
			entryAllocation.EntryText = "0";
			return;
		}

		if (!int.TryParse(entryAllocation.EntryText.TrimSpecialCharacters(false, false), out var currentValue))
		{
			entryAllocation.EntryText = "0";
			return;
		}

		// Values from 1 to 4 are raised to 5 when focus leaves, so "3" becomes "5". Zero stays 0.
		if (currentValue > 0 && currentValue < 5)
		{
			entryAllocation.EntryText = "5";
		}
	}
}
