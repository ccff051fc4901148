using PelveTra.Business;
using PelveTra.Controls;
using PelveTra.ViewModels;
using PelveTra.Models;

namespace PelveTra.Views;

// public class-LoggedInBaseView
/// <summary>The logged in base view.</summary>
public partial class LoggedInBaseView : BaseView
{
    // public property-MainContent
    /// <summary>Gets or sets the main content.</summary>
    /// <value>The main content.</value>
    public View MainContent { get; set; }

    // public property-BaseVM
    public BaseViewModel BaseVM
    {
        // With no BaseViewModel binding context, each read returns a fresh default instance, so
        // values set through it are not kept.
        get { return BindingContext as BaseViewModel ?? new BaseViewModel(); }
    }

    // public constructor-LoggedInBaseView
    /// <summary>Initializes a new instance of the <see cref="LoggedInBaseView"/> class.</summary>
    public LoggedInBaseView()
	{
		InitializeComponent();

		// Initial placement of the Menu and Calendar if they are not open
		appMenu.TranslationX = App.ScreenWidth;
		// Starting one full screen width or height away keeps the menu and calendar out of view
		// until they are animated to zero.
		calendar.TranslationY = App.ScreenHeight;

		// Make a Default Calendar for Fast App Loading
		LoadCalendar("", DateTime.MinValue, DateTime.MaxValue, DateTime.Now);
	}

	// public method-InitializeControls
	public override void InitializeControls()
	{
		// Stack all the layouts with the Base View
		if (MainContent != null)
		{
			// Row 1 is the "*" row between header and footer; adding it before
			// base.InitializeControls places the page content before the base view finishes setup.
			contentGrid.Add(MainContent, 0, 1);
		}
		base.InitializeControls();

	}

	// public event-RightNavigationIconTapped
	/// <summary>Occurs when Right Navigation Icon Tapped.</summary>
	public event EventHandler RightNavigationIconTapped;

	// method-OnPageRightNavigationTapped
	private void OnPageRightNavigationTapped(object sender, EventArgs e)
	{
		// The claim detail page handles the right navigation icon itself
		if (BaseVM.Navigator.CurrentPage != PageName.CLAIM_DETAIL)
		{
			// Slide the menu in from the right edge of the screen to the left edge
			appMenu.TranslateTo(0, 0, 250, Easing.Linear);

			// Log the menu opening
			IUserActivityDataManager userActivityManager = Utilities.DependencyProvider.Instance.GetInstance<IUserActivityDataManager>();
			// The empty strings and null are passed unchanged for this event type.
			userActivityManager.LogUAEvent(ActivityEventType.MENUOPEN, "", "", null);

		}
		else
		{
			// Notify the page that the Right Navigation Icon Tapped
			RightNavigationIconTapped?.Invoke(sender, e);
		}
	}

	// method-OnHideAppMenuTapped
	private void OnHideAppMenuTapped(object sender, EventArgs e)
	{
		// Hide the app menu
		HideAppMenu();
	}

	// internal method-HideAppMenu
	internal void HideAppMenu()
	{
		// Sliding back to ScreenWidth restores the hidden position set in the constructor.
		appMenu.TranslateTo(App.ScreenWidth, 0, 250, Easing.Linear);
	}

	// protected method-DisplayCalendar
	protected void DisplayCalendar(string identifier, DateTime currentSelectedDate)
	{
		// Reloading on every display applies the view model's current date range and the caller's
		// identifier, which comes back as the event's title.
		LoadCalendar(identifier, BaseVM.CalendarMinimumDate, BaseVM.CalendarMaximumDate, currentSelectedDate);
		calendar.TranslateTo(0, 0, 500, Easing.Linear);
		calendar.FadeBackgroundTo(0.5);
	}

	// method-LoadCalendar
	private void LoadCalendar(string identifier, DateTime minimumDate, DateTime maximumDate, DateTime selectedDate)
	{
		// Setup
		calendar.CalendarTitle = identifier;
		calendar.MinimumDate = minimumDate;
		calendar.MaximumDate = maximumDate;
		calendar.SelectedDate = selectedDate;
		calendar.LoadCalendar();
	}

	// public eventhandler-CalendarDateSelected
	public event EventHandler<DateTimeEventArgs> CalendarDateSelected;

	// method-OnCloseCalendarTapped
	private void OnCloseCalendarTapped(object sender, TappedEventArgs e)
	{
		// Any close other than a string parameter of "DONE" only hides the calendar and reports no
		// date.
		if (e is not null)
		{
			if (e.Parameter is string parameterString)
			{
				// This let's us know if we were here because the Done button was tapped
				if (parameterString == "DONE")
				{
					// Notify the Current Page that a date was selected
					CalendarDateSelected?.Invoke(sender, new DateTimeEventArgs(calendar.CalendarTitle, calendar.SelectedDate));
				}
			}
		}

		// Animate the Calendar away
		calendar.TranslateTo(0, App.ScreenHeight, 250);
		// The fade to 0.0 undoes the 0.5 set when the calendar is shown.
		calendar.FadeBackgroundTo(0.0);
	}

}
