/*
 * Maps a decimal range onto an inner slider whose positions span SLIDER_RANGE units above
 * slider.Minimum, and converts the user's drags back into that range. Bindable properties supply
 * the range, step, value and thresholds. OnPropertyChanged reacts to a new SliderValue by moving
 * the inner slider and resizing the filled line, and to a new type or bound by relabeling the
 * ends. OnSliderValueChanged turns a drag into a decimal, snaps it to the step, caps it at the
 * maximum and writes SliderValue. InitializeSlider is called separately to apply margins, the
 * color and any threshold markers.
 */
using PelveTra.Models;
using PelveTra.Utilities;
using System.Runtime.CompilerServices;

namespace PelveTra.Controls;

public partial class CustomSlider : ContentView
{
	#region BindableProperties

	/// <summary>
	/// Conversions in both directions scale by this span, so a slider offset of 9 corresponds to
	/// SliderMaxValue.
	/// </summary>
	const int SLIDER_RANGE = 9;
	const int SLIDER_VALUE_INDICATOR_WIDTH = 62;

	public static readonly BindableProperty SliderTypeProperty = BindableProperty.Create(nameof(SliderType), typeof(SliderValueType), typeof(CustomSlider), SliderValueType.Percentage, BindingMode.OneWay);
	public SliderValueType SliderType
	{
		get => (SliderValueType)GetValue(SliderTypeProperty);
		set => SetValue(SliderTypeProperty, value);
	}

	public static readonly BindableProperty SliderDisabledProperty = BindableProperty.Create(nameof(SliderDisabled), typeof(bool), typeof(CustomSlider), default, BindingMode.OneWay);
	public bool SliderDisabled
	{
		get => (bool)GetValue(SliderDisabledProperty);
		set => SetValue(SliderDisabledProperty, value);
	}

	public static readonly BindableProperty SliderMinValueProperty = BindableProperty.Create(nameof(SliderMinValue), typeof(decimal), typeof(CustomSlider), default, BindingMode.OneWay);
	public decimal SliderMinValue
	{
		get => (decimal)GetValue(SliderMinValueProperty);
		set => SetValue(SliderMinValueProperty, value);
	}

	public static readonly BindableProperty SliderMaxValueProperty = BindableProperty.Create(nameof(SliderMaxValue), typeof(decimal), typeof(CustomSlider), default, BindingMode.OneWay);
	public decimal SliderMaxValue
	{
		get => (decimal)GetValue(SliderMaxValueProperty);
		set => SetValue(SliderMaxValueProperty, value);
	}

	public static readonly BindableProperty SliderStepValueProperty = BindableProperty.Create(nameof(SliderStepValue), typeof(int), typeof(CustomSlider), default, BindingMode.OneWay);
	public int SliderStepValue
	{
		get => (int)GetValue(SliderStepValueProperty);
		set => SetValue(SliderStepValueProperty, value);
	}

	/// <summary>
	/// Two-way, so a snapped value from a drag flows back to the binding source.
	/// </summary>
	public static readonly BindableProperty SliderValueProperty = BindableProperty.Create(nameof(SliderValue), typeof(decimal), typeof(CustomSlider), decimal.Zero, BindingMode.TwoWay);
	public decimal SliderValue
	{
		get => (decimal)GetValue(SliderValueProperty);
		set => SetValue(SliderValueProperty, value);
	}

	/// <summary>
	/// Only used to pick the color against threshold 1; it does not move the slider.
	/// </summary>
	public static readonly BindableProperty SliderRealValueProperty = BindableProperty.Create(nameof(SliderRealValue), typeof(decimal), typeof(CustomSlider), decimal.Zero, BindingMode.TwoWay);
	public decimal SliderRealValue
	{
		get => (decimal)GetValue(SliderRealValueProperty);
		set => SetValue(SliderRealValueProperty, value);
	}

	public static readonly BindableProperty HasThreshold1Property = BindableProperty.Create(nameof(HasThreshold1), typeof(bool), typeof(CustomSlider), default, BindingMode.OneWay);
	public bool HasThreshold1
	{
		get => (bool)GetValue(HasThreshold1Property);
		set => SetValue(HasThreshold1Property, value);
	}

	public static readonly BindableProperty HasThreshold2Property = BindableProperty.Create(nameof(HasThreshold2), typeof(bool), typeof(CustomSlider), default, BindingMode.OneWay);
	public bool HasThreshold2
	{
		get => (bool)GetValue(HasThreshold2Property);
		set => SetValue(HasThreshold2Property, value);
	}

	public static readonly BindableProperty SliderThreshold1ValueProperty = BindableProperty.Create(nameof(SliderThreshold1Value), typeof(decimal), typeof(CustomSlider), default, BindingMode.OneWay);
	public decimal SliderThreshold1Value
	{
		get => (decimal)GetValue(SliderThreshold1ValueProperty);
		set => SetValue(SliderThreshold1ValueProperty, value);
	}

	public static readonly BindableProperty SliderThreshold2ValueProperty = BindableProperty.Create(nameof(SliderThreshold2Value), typeof(decimal), typeof(CustomSlider), default, BindingMode.OneWay);
	public decimal SliderThreshold2Value
	{
		get => (decimal)GetValue(SliderThreshold2ValueProperty);
		set => SetValue(SliderThreshold2ValueProperty, value);
	}

	#endregion

	#region Private properties

	/// <summary>
	/// Track length in pixels, used to turn a 0..1 factor into an X offset; a screen width of 420
	/// gives 360.
	/// </summary>
	int SliderLength => App.ScreenWidth - 60;
	decimal SliderValueRange => SliderMaxValue - SliderMinValue;
	/// <summary>
	/// Fraction of the range covered by the value; min 0, max 200, value 50 gives 0.25. An equal
	/// min and max makes the decimal division throw, which both callers catch and log.
	/// </summary>
	double SliderValueFactor => (double)((SliderValue - SliderMinValue) / SliderValueRange);

	#endregion

	#region Constructors

	public CustomSlider()
	{
		InitializeComponent();
		SliderType = SliderValueType.Percentage;
		// The filled line stays empty until the first SliderValue change sizes it.
		sliderValueLine.WidthRequest = 0;
	}

	#endregion

	#region Public methods

	public void InitializeSlider()
	{
		try
		{
			sliderBaseLine.Margin = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(2, 0, 2, 0) : new Thickness(0);
			sliderValueLine.Margin = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(2, 0, 0, 0) : new Thickness(0);
			slider.Margin = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(0) : new Thickness(-15, 0);

			SetSliderValueColor();

			// With a factor of 0.25 this sets the slider 2.25 units above its minimum.
			slider.Value = (SliderValueFactor * SLIDER_RANGE) + (slider.Minimum);

			if (HasThreshold1)
			{
				// With a threshold of 150 on 0..200 and a length of 360, the marker shifts 0.75 ×
				// 360 = 270 pixels. Markers are only shown here and are never hidden again.
				double thresholdFactor = (double)((SliderThreshold1Value - SliderMinValue) / SliderValueRange);
				double thresholdPos = thresholdFactor * SliderLength;
				thresholdIndicator.TranslationX = thresholdPos;
				thresholdIndicator.IsVisible = true;
			}
			if (HasThreshold2)
			{
				double thresholdFactor = (double)((SliderThreshold2Value - SliderMinValue) / SliderValueRange);
				double thresholdPos = thresholdFactor * SliderLength;
				threshold2Indicator.TranslationX = thresholdPos;
				threshold2Indicator.IsVisible = true;
			}
		}
		catch (Exception ex)
		{
			DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex);
		}
	}

	#endregion

	#region Private methods

	protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);
		switch (propertyName)
		{
			case nameof(SliderValue):
				try
				{
					// Keeps the inner slider in step with a value set from the binding rather than
					// from a drag.
					slider.Value = (SliderValueFactor * SLIDER_RANGE) + (slider.Minimum);

					double sliderPos = SliderValueFactor * SliderLength;
					if (DeviceInfo.Platform == DevicePlatform.iOS)
					{
						// On iOS the filled line needs a thumb-dependent correction to line up
						// with the thumb.
						sliderPos += GetSliderThumbXFactors();
					}
					sliderValueLine.WidthRequest = sliderPos;
				}
				catch (Exception ex)
				{
					DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex);
				}
				break;
			case nameof(SliderType):
			case nameof(SliderMinValue):
			case nameof(SliderMaxValue):
				// Amount values use the app's amount format; otherwise the number gets a percent
				// sign, so 50 shows as "50%".
				sliderMin.Text = SliderType == SliderValueType.Amount ? SliderMinValue.ToAmountFormat(true) : SliderMinValue.ToString() + "%";
				sliderMax.Text = SliderType == SliderValueType.Amount ? SliderMaxValue.ToAmountFormat(true) : SliderMaxValue.ToString() + "%";
				break;
			case nameof(SliderRealValue):
				SetSliderValueColor();
				break;
		}
	}

	double GetSliderThumbXFactors()
	{
		int sliderValueRange = 4;
		// The offset is measured from the minimum below 4 units and from the maximum from there
		// on, then times 3. With Minimum 0 and Maximum 9, a value of 2 gives 6 and a value of 6
		// gives −9.
		double posFactor = (slider.Value - slider.Minimum < sliderValueRange ? slider.Value - slider.Minimum : slider.Value - slider.Maximum) * 12 / sliderValueRange;
		// Tested against the raw value rather than the offset; with Maximum 9, a value of 9 ends
		// at 0 − 4 = −4.
		if (slider.Value > 8)
			posFactor -= 4;

		return posFactor;
	}

	void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
	{
		if (e == null)
			return;
		// An offset of 4.5 gives 0.5; on 0..200 that is 100, and a step of 30 snaps it to
		// Math.Round(3.33) × 30 = 90. Decimal Math.Round rounds midpoints to even. The exact ends
		// skip snapping so the min and max stay reachable.
		decimal percentageValue = (decimal)(e.NewValue - slider.Minimum) / SLIDER_RANGE;
		decimal actualValue = SliderMinValue + (SliderValueRange * percentageValue);
		decimal snappedValue = SliderStepValue > 0 && e.NewValue != slider.Minimum && e.NewValue != slider.Maximum
													? Math.Round(actualValue / SliderStepValue) * SliderStepValue
													: actualValue;
		// Rounding can overshoot the maximum: on 0..200 with step 30, a drag to 196 snaps to 210
		// and is capped at 200.
		SliderValue = snappedValue > SliderMaxValue ? SliderMaxValue : snappedValue;
		SetSliderValueColor();
	}

	void SetSliderValueColor()
	{
		// The disabled color wins. Otherwise the color changes only when threshold 1 is set and
		// exceeded, and threshold 2 is never checked.
		string colorCode = SliderDisabled
									? "#CBCFD4"
									: HasThreshold1 && SliderRealValue > SliderThreshold1Value
										? "#E07424"
										: "#3D9B35";
		// One color is shared by the thumb, the filled line and the minimum track, so they always
		// match.
		slider.ThumbColor = sliderValueLine.Color = slider.MinimumTrackColor = Color.FromArgb(colorCode);
	}

	#endregion
}
