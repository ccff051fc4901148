/*
 * Placeholder block for loading states whose highlight band slides across it repeatedly while
 * IsAnimating is true. Size and animation are driven by bindable-property changes: height and
 * width requests go to the container grid, and switching IsAnimating on starts an async loop. That
 * loop stops after the pass during which IsAnimating is switched off.
 */
using Microsoft.Maui.Animations;

namespace PelveTra.Controls;

public partial class SkeletonLoader : ContentView
{
	public static readonly BindableProperty PlaceholderHeightProperty =
	 BindableProperty.Create(nameof(PlaceholderHeight), typeof(double), typeof(SkeletonLoader), defaultBindingMode: BindingMode.TwoWay);

	public double PlaceholderHeight
    {
		get => (double)GetValue(PlaceholderHeightProperty);
        set => SetValue(PlaceholderHeightProperty, value);
	}

    public static readonly BindableProperty PlaceholderWidthProperty =
     BindableProperty.Create(nameof(PlaceholderWidth), typeof(double), typeof(SkeletonLoader), defaultBindingMode: BindingMode.TwoWay);

    public double PlaceholderWidth
    {
        get => (double)GetValue(PlaceholderWidthProperty);
        set => SetValue(PlaceholderWidthProperty, value);
    }

    public static readonly BindableProperty IsAnimatingProperty =
     BindableProperty.Create(nameof(IsAnimating), typeof(bool), typeof(SkeletonLoader), defaultBindingMode: BindingMode.TwoWay);

    public bool IsAnimating
    {
        get => (bool)GetValue(IsAnimatingProperty);
        set => SetValue(IsAnimatingProperty, value);
    }

    public SkeletonLoader()
	{
		InitializeComponent();
	}

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(PlaceholderHeight))
        {
            containerGrid.HeightRequest = PlaceholderHeight;
        }
        if (propertyName == nameof(PlaceholderWidth))
        {
            // A fixed width request only takes effect when the grid is not stretched, hence the
            // start alignment.
            containerGrid.HorizontalOptions = LayoutOptions.Start;
            containerGrid.WidthRequest = PlaceholderWidth;
        }
        // Only a change to true starts a loop; a change to false is seen by the running loop at
        // its next check.
        if (propertyName == nameof(IsAnimating) && IsAnimating)
        {
            ShowLoadingAnimation();
        }
    }

    private async void ShowLoadingAnimation()
    {
        do
        {
            // Each pass puts the band one full band width to the left, off the start, then moves
            // it at constant speed to a translation of the grid's width over 600 ms.
            loadingView.TranslationX = -loadingView.Width;
            await loadingView.TranslateTo(containerGrid.Width, 0, 600, Easing.Linear);
        }
        while (IsAnimating && AnimationsEnabled);
    }

    /// <summary>
    /// False when the system's animations are switched off: each pass then ends at once, so the
    /// loop would run without a pause and hold the main thread; the band stays put instead.
    /// </summary>
    private bool AnimationsEnabled => (Handler?.MauiContext ?? Application.Current?.Handler?.MauiContext)?.Services.GetService<IAnimationManager>()?.Ticker.SystemEnabled != false;
}
