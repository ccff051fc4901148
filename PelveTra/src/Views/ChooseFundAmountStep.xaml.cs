/*
 * Code-behind for the fund-amount step, keeping a typed amount, a slider and a death-benefit curve
 * in step with RequestFundsViewModel. The view model's property changes arrive through
 * OnViewModelPropertyChanged: entry text is parsed into FundAmount, the curve is redrawn and a
 * threshold warning slides in or out. While typing, the entry is trimmed to the whole-number digit
 * count of the maximum and to two decimals; on losing focus it is clamped to the allowed range.
 */
using PelveTra.ViewModels;
using PelveTra.Utilities;
using System.Globalization;

namespace PelveTra.Views;

public partial class ChooseFundAmountStep : ContentView
{
    /// <summary>
    /// When BindingContext is not a RequestFundsViewModel, every read of this property builds a new
    /// instance.
    /// </summary>
    private RequestFundsViewModel RequestFundsVM => BindingContext as RequestFundsViewModel ?? new RequestFundsViewModel();

    public ChooseFundAmountStep()
    {
        InitializeComponent();
    }

    public async void OnViewModelPropertyChanged(string propertyName)
    {
        // A one-shot flag: the setup runs and the flag is reset to false, so it runs again only
        // when set true anew.
        if (propertyName == nameof(RequestFundsVM.InitializeFundsRequestUI)
            && RequestFundsVM.InitializeFundsRequestUI)
        {
            slider.InitializeSlider();
            SetGdbThresholdWarningMessage();
            RequestFundsVM.InitializeFundsRequestUI = false;
        }
        // Entry text is replaced only when it is in range and at least one slider step away, e.g.
        // step 100, entry 1,000 and FundAmount 1,050 differ by 50, so the typed text is kept.
        if (propertyName == nameof(RequestFundsVM.FundAmount)
            && decimal.TryParse(RequestFundsVM.EntryFundAmount.TrimSpecialCharacters().Replace(",", ""), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal newFundAmount)
            && Math.Abs(newFundAmount - RequestFundsVM.FundAmount) >= (decimal)RequestFundsVM.SliderStepAmount
            && newFundAmount >= RequestFundsVM.MinFundAmount
            && newFundAmount <= RequestFundsVM.MaxFundAmount)
        {
            RequestFundsVM.EntryFundAmount = RequestFundsVM.FundAmount.ToAmountFormat();
        }
        if (propertyName == nameof(RequestFundsVM.EntryFundAmount)
            && decimal.TryParse(RequestFundsVM.EntryFundAmount.TrimSpecialCharacters().Replace(",", ""), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal entryFundAmount))
        {
            // After the parsed amount is stored, the curve data is rebuilt before the canvas
            // reloads, and the warning is checked last.
            RequestFundsVM.FundAmount = entryFundAmount;
            RequestFundsVM.RefreshDeathBenefitCurve();
            deathBenefitCurve.ReloadCanvas();
            await ShowHideWarningMessage();
        }
    }

    void SetGdbThresholdWarningMessage()
    {
        // At setup the warning is shown whenever even the minimum amount reaches the threshold.
        warningText.IsVisible = RequestFundsVM.ThresholdAmount <= RequestFundsVM.MinFundAmount;
    }

    async Task ShowHideWarningMessage()
    {
        if (!RequestFundsVM.HasThreshold)
        {
            return;
        }

        // Compares FinalAmount, not FundAmount; the early returns below stop an already shown or
        // hidden warning from animating again.
        if (RequestFundsVM.FinalAmount > RequestFundsVM.ThresholdAmount)
        {
            if (warningText.IsVisible)
            {
                return;
            }

            animateLayout.TranslationY = -20;
            warningText.IsVisible = true;
            await animateLayout.TranslateTo(0, 0, 400, Easing.Linear);
        }
        else
        {
            if (!warningText.IsVisible)
            {
                return;
            }

            // On hiding, the slide runs first and the text disappears only once it ends.
            animateLayout.TranslationY = 20;
            await animateLayout.TranslateTo(0, 0, 200, Easing.Linear);
            warningText.IsVisible = false;
        }
    }

    private void OnSliderEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        fundAmountEntry.ErrorText = string.Empty;

        // Empty input is reset to a bare "$" rather than left blank.
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            fundAmountEntry.EntryText = "$";
            return;
        }

        var valueArr = e.NewTextValue.TrimSpecialCharacters().Replace(",", "").Split('.');

        // With a maximum of 50000 (five digits), typing 123456 drops the last digit, giving 12345
        // formatted plus any decimal part.
        if (valueArr[0].Length > Math.Floor(RequestFundsVM.MaxFundAmount).ToString().Length)
        {
            var numPart = valueArr[0];
            string entryFundAmount = decimal.TryParse(numPart.Substring(0, numPart.Length - 1), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal amt) ? amt.ToAmountFormat(false) : "$0";
            if (valueArr.Length > 1)
            {
                entryFundAmount += "." + valueArr[1];
            }
            fundAmountEntry.EntryText = entryFundAmount;
        }

        if (valueArr.Length > 1 && valueArr[1].Length > 2)
        {
            fundAmountEntry.EntryText = (decimal.TryParse(valueArr[0], NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal amt) ? amt.ToAmountFormat(false) : "$0") + "." + valueArr[1].Substring(0, 2);
        }
    }

    private void OnSliderEntryUnfocused(object sender, FocusEventArgs e)
    {
        // Unparsable text or an amount below the minimum becomes the minimum; above the maximum
        // becomes the maximum.
        if (string.IsNullOrWhiteSpace(fundAmountEntry.EntryText) || !decimal.TryParse(fundAmountEntry.EntryText.TrimSpecialCharacters(), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal amount) || amount < RequestFundsVM.MinFundAmount)
        {
            fundAmountEntry.EntryText = RequestFundsVM.MinFundAmount.ToAmountFormat();
        }
        else if (amount > RequestFundsVM.MaxFundAmount)
        {
            fundAmountEntry.EntryText = RequestFundsVM.MaxFundAmount.ToAmountFormat();
        }
        else
        {
            fundAmountEntry.EntryText = amount.ToAmountFormat();
        }
    }
}
