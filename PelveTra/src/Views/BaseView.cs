using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using PelveTra.Business;
using PelveTra.Controls;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace PelveTra.Views;
[SuppressMessage("Major Bug", "S3966:Objects should not be disposed more than once", Justification = "<Pending>")]
[SuppressMessage("Minor Code Smell", "S1450:Private fields only used as local variables in methods should become local variables", Justification = "<Pending>")]


public class BaseView : ContentPage
{
    #region VARIABLES

    /// <summary>
    /// Represents the layout container for laying out the views within the parent.
    /// </summary>
    private readonly Grid pageLayout = [];
    private Tooltip tooltip;

    /// <summary>
    /// Represents an instance of the UserActivityDataManager class, which handles user activity data.
    /// </summary>
    private IUserActivityDataManager uaEventsLogHandler;

    #endregion

    #region CONSTRUCTORS

    public BaseView()
    {
        // The bar is hidden because the page draws its own header.
        NavigationPage.SetHasNavigationBar(this, false);
        // The layout extends under system bars and notches.
        pageLayout.IgnoreSafeArea = true;
        Content = pageLayout;
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Gets the page content.
    /// </summary>
    /// <value>
    /// The page content of type View.
    /// </value>
    public View PageContent { get; set; }

    /// <summary>
    /// Gets the current view model.
    /// </summary>
    /// <value>The current view model.</value>
    public BaseViewModel CurrentViewModel { get; private set; }

    /// <summary>
    /// Gets the base view model.
    /// </summary>
    /// <value>The base view model.</value>
    private BaseViewModel BaseVM
    {
        get
        {
            // Falls back to a fresh BaseViewModel, so writes made when BindingContext is not a
            // BaseViewModel go to a throwaway instance.
            return BindingContext as BaseViewModel ?? new BaseViewModel();
        }
    }

    /// <summary>
    /// Gets the UAEvents log handler instance.
    /// </summary>
    public IUserActivityDataManager UAEventsLogHandler
    {
        get
        {
            return uaEventsLogHandler ??= DependencyProvider.Instance.GetInstance<IUserActivityDataManager>();
        }
    }

    #endregion

    #region METHODS

    /// <summary>
    /// Initializes the UI Controls
    /// </summary>
    public virtual void InitializeControls()
    {
        // Must run first so the popups' bindings resolve against a subscribed view model.
        InitializeViewModel();
        if (PageContent != null)
            pageLayout.Add(PageContent);

        // Adding tooltip
        tooltip = new Tooltip
        {
            IsVisible = false
        };
        // Overlays are added after the page content so they draw above it in the shared grid cell.
        pageLayout.Add(tooltip);

        // Adding alert popup
        AlertPopup alertPopup = new();
        alertPopup.SetBinding(IsVisibleProperty, "IsAlertPopupVisible");
        pageLayout.Add(alertPopup);

        // Adding text popup
        TextPopup textPopup = new();
        textPopup.SetBinding(IsVisibleProperty, "IsTextPopupVisible");
        pageLayout.Add(textPopup);
        
        // Adding error popup
        ErrorPopup errorPopup = new();
        errorPopup.SetBinding(IsVisibleProperty, "IsErrorPopupVisible");
        pageLayout.Add(errorPopup);

        // Adding loader
        LoadingIndicator loader = new();
        loader.SetBinding(IsVisibleProperty, "IsLoading");
        pageLayout.Add(loader);
    }

    /// <summary>
    /// Called when content is appearing
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        InitializeViewModel();
        CurrentViewModel.OnAppearing();
    }

    /// <summary>
    /// Called when content is disappearing
    /// </summary>
    protected override void OnDisappearing()
    {
        InitializeViewModel();
        CurrentViewModel.OnDisappearing();
        base.OnDisappearing();
    }

    /// <summary>
    /// Initializes the ViewModel.
    /// </summary>
    private void InitializeViewModel()
    {
        // The view model is captured once, so later BindingContext changes are not followed; a
        // null or non-BaseViewModel BindingContext leaves CurrentViewModel null and the next line
        // throws.
        if (CurrentViewModel == null)
            CurrentViewModel = BindingContext as BaseViewModel;
        // Unsubscribing first keeps exactly one handler attached even though this runs on every
        // appearing and disappearing.
        CurrentViewModel.PropertyChanged -= OnPropertyChanged;
        CurrentViewModel.PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Properties the changed handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
    private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e == null)
            return;

        if (e.PropertyName == "PageHeaderLeftButton")
            BaseVM.PageHeaderLeftButtonHorizontalOptions = BaseVM.PageHeaderLeftButton == "navigate_back_icon.png" ? LayoutOptions.Center : LayoutOptions.End;

        // Only fills the label when it is blank, so setting it here raises the event again without
        // looping.
        if (e.PropertyName == "BioMetricsType" && string.IsNullOrWhiteSpace(BaseVM.BioMetricsType))
            GetBioMetricsType();

        if (e.PropertyName == "DisplayAuthenticationError" && BaseVM.DisplayAuthenticationError)
        {
            // The alert is awaited, so logout happens only after the user dismisses it.
            await DisplayAlert("Session Timeout", "Login session has expired. Please login again to continue.", "Ok");
            BaseVM.Logout(false);
            // Resetting the flag lets a later expiry raise the alert again; setting it to true a
            // second time without this would not raise a change.
            BaseVM.DisplayAuthenticationError = false;
        }

        if (e.PropertyName == "DisplayError" && BaseVM.DisplayError)
        {
            var errorMessage = string.IsNullOrWhiteSpace(BaseVM.ErrorMessage) ? "We are sorry! Due to technical difficulties, we are unable to process your request at this time." : BaseVM.ErrorMessage;
            // This message (with its double space) is matched case-insensitively and suppressed;
            // any other wording still shows.
            if (errorMessage.ToLower() != "no  data found for given input.")
            {
                ShowAlert("Error", errorMessage);
            }
            // Cleared even when suppressed, so the next error can fire.
            BaseVM.DisplayError = false;
        }
        
    }


    /// <summary>
    /// Sets the bio metrics type.
    /// </summary>
    private void GetBioMetricsType()
    {
        // On iOS a screen height of 812 or more is taken as Face ID, otherwise Touch ID; other
        // platforms get a fingerprint label.
        BaseVM.BioMetricsType = DeviceInfo.Platform == DevicePlatform.iOS ? (App.ScreenHeight >= 812 ? "Face ID" : "Touch ID") : "Fingerprint Login";
        // Yields "face" or "fingerprint" in lower case.
        BaseVM.BioMetricsAuthenticationSource = (DeviceInfo.Platform == DevicePlatform.iOS && App.ScreenHeight >= 812 ? "Face" : "Fingerprint").ToLower();
    }

    /// <summary>
    /// Displays the tooltip.
    /// </summary>
    /// <param name="scrollView">The scroll view.</param>
    /// <param name="tooltipIcon">The tooltip icon.</param>
    /// <param name="text">The text.</param>
    internal void DisplayTooltip(ScrollView scrollView, View tooltipIcon, string text)
    {
        if (!string.IsNullOrWhiteSpace(text))
        {
            tooltip.IsVisible = true;
            tooltip.DisplayTooltip(scrollView, tooltipIcon, GetType(), text);
        }
    }

    /// <summary>
    /// Displays the tooltip.
    /// </summary>
    /// <param name="scrollView">The scroll view.</param>
    /// <param name="tooltipIcon">The tooltip icon.</param>
    /// <param name="formattedText">The formatted text.</param>
    /// <param name="command">The command.</param>
    /// <param name="commandParameter">The command parameter.</param>
    internal void DisplayTooltip(ScrollView scrollView, View tooltipIcon, FormattedString formattedText, string command, string commandParameter)
    {
        if (formattedText != null)
        {
            tooltip.IsVisible = true;
            tooltip.DisplayTooltip(scrollView, tooltipIcon, GetType(), formattedText, command, commandParameter);
        }
    }

    /// <summary>
    /// Shows an alert on the main thread.
    /// </summary>
    /// <param name="title">The alert title.</param>
    /// <param name="message">The alert message.</param>
    /// <param name="cancel">The cancel button text.</param>
    public void ShowAlert(string title, string message, string cancel = "Ok")
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // The returned task is not awaited, so this returns before the alert closes.
            DisplayAlert(title, message, cancel);
        });
    }

    /// <summary>
    /// Gets the coordinates of a view.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <param name="containerType">The custom container type.</param>
    /// <returns>Screen coordinates</returns>
    public static Point GetScreenCoordinates(VisualElement view, Type containerType)
    {
        var absoluteX = view.X;
        var absoluteY = view.Y;

        // Sums X and Y up the parent chain until the parent is of containerType, giving a position
        // relative to that container. Example: view at (10,5) inside a parent at (0,100) whose
        // parent is the container gives (10,105).
        if (view.Parent.GetType() != containerType)
        {
            var parent = view.Parent as VisualElement;
            while (parent != null)
            {
                absoluteX += parent.X;
                absoluteY += parent.Y;
                // Throws if the chain ends before reaching containerType, since Parent becomes
                // null.
                parent = parent.Parent.GetType() == containerType ? null : parent.Parent as VisualElement;
            }
        }
        return new Point(absoluteX, absoluteY);
    }

    #endregion
}
