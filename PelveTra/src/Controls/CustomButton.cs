namespace PelveTra.Controls;

/// <summary>
/// The app's button, styled through its Style (ButtonGreenStyle, ButtonGrayStyle, ...). A
/// disabled button is greyed out and ignores taps.
/// </summary>
public class CustomButton : Button
{
    public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
        nameof(IsDisabled), typeof(bool), typeof(CustomButton), false, propertyChanged: OnIsDisabledChanged);

    public bool IsDisabled
    {
        get => (bool)GetValue(IsDisabledProperty);
        set => SetValue(IsDisabledProperty, value);
    }

    private static void OnIsDisabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var button = (CustomButton)bindable;
        bool isDisabled = (bool)newValue;
        button.IsEnabled = !isDisabled;
        button.Opacity = isDisabled ? 0.5 : 1;
    }
}
