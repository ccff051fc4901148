/*
 * Edits one beneficiary's allocation percentage and keeps a slider value and an entry value in
 * step. It watches its own property changes and those of the bound allocation item, and moves that
 * subscription whenever the binding context changes. A change to the entry-side value is copied to
 * the slider, then the parent view model recalculates the total and a ChangeBeneficiariesStep1
 * ancestor updates its overlay. The text handlers hold input to whole numbers no greater than 100.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views
{
	public partial class EditBeneficiaryItemTemplate : ContentView
	{
		public static readonly BindableProperty InitializeProperty = BindableProperty.Create(nameof(Initialize), typeof(bool), typeof(EditBeneficiaryItemTemplate));

		public bool Initialize
		{
			get { return (bool)GetValue(InitializeProperty); }
			set { SetValue(InitializeProperty, value); }
		}

		/// <summary>
		/// If the context is not an allocation item, each read returns a new empty item, so writes
		/// through it reach nothing bound.
		/// </summary>
		BeneficiaryAllocationItem? BeneficiaryAllocation
			=> BindingContext as BeneficiaryAllocationItem ?? new BeneficiaryAllocationItem();

		BeneficiaryAllocationItem? subscribedAllocation;

		public EditBeneficiaryItemTemplate()
		{
			InitializeComponent();

			PropertyChanged += OnPropertyChanged;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Detaching first stops the previous item from still raising events into this view.
			if (subscribedAllocation != null)
			{
				subscribedAllocation.PropertyChanged -= OnPropertyChanged;
			}
			subscribedAllocation = BeneficiaryAllocation;
			subscribedAllocation!.PropertyChanged += OnPropertyChanged;
		}

		void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Initialize))
			{
				slider.InitializeSlider();
			}

			if (e.PropertyName == nameof(BeneficiaryAllocation.SliderAllocationValue))
			{
				// This is becuase we have two separate settings for slider && labels / entry.
				var abs = Math.Abs(BeneficiaryAllocation!.AllocationValue - BeneficiaryAllocation.SliderAllocationValue);
				// Example: entry 40 and slider 43 differ by 3, so nothing changes; slider 46
				// differs by 6, so the entry value becomes 46.
				if (abs >= 5)
				{
					BeneficiaryAllocation.AllocationValue = BeneficiaryAllocation.SliderAllocationValue;
				}
			}

			if (e.PropertyName == nameof(BeneficiaryAllocation.AllocationValue))
			{
				BeneficiaryAllocation!.SliderAllocationValue = BeneficiaryAllocation.AllocationValue;
				
				if (Parent.BindingContext is ChangeBeneficiariesViewModel vm)
				{
					vm.SetTotalAllocation();
				}
				
				// Walks exactly six parents up; any other view there is left alone.
				if (Parent.Parent.Parent.Parent.Parent.Parent is ChangeBeneficiariesStep1 step1)
				{
					step1.SetTotalOverlayVisibility();
				}
			}
		}

		void OnAllocationEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			entryAllocation.ErrorText = string.Empty;

			if (string.IsNullOrWhiteSpace(e.NewTextValue)) return;
			
			// Trim special characters, such as paste from external notepad
			var trimmedText = e.NewTextValue.TrimSpecialCharacters(allowEmpty: false);

			if (!int.TryParse(trimmedText, out var newValue))
			{
				// Text that does not parse after trimming resets to "0".
				entryAllocation.EntryText = "0";
				return;
			}
			
			// Check value
			if (newValue > 100)
			{
				// Example: "150" becomes "15"; if the old text was "100", "1000" stays "100".
				entryAllocation.EntryText = e.OldTextValue == "100" ? "100" : trimmedText.Substring(0, 2);				
				return;
			}

			entryAllocation.EntryText = trimmedText;
		}

		void OnAllocationEntryUnfocused(object sender, FocusEventArgs e)
		{
			if (string.IsNullOrWhiteSpace(entryAllocation.EntryText))
			{
				entryAllocation.EntryText = "0";
				return;
			}

			if (!int.TryParse(entryAllocation.EntryText.TrimSpecialCharacters(allowEmpty: false), out var value))
			{
				entryAllocation.EntryText = "0";
				return;
			}

			// Example: "3" becomes "5", while "0" is kept.
			if (value > 0 && value < 5)
			{
				entryAllocation.EntryText = "5";
			}
		}
		
		void OnEditBeneficiaryDetailsTapped(object? sender, EventArgs e)
		{
			if (Parent.BindingContext is ChangeBeneficiariesViewModel vm)
			{
				// Passes the action name and this item as one array parameter.
				vm.AddEditBeneficairyCommand.Execute(new object[] { "Edit", BeneficiaryAllocation! });
			}
		}
	}
}
