/*
 * Builds a two-tab registration carousel, one tab for individuals and one for trust or corporate
 * holders, and shares the page's view model with both tab layouts. Switching tabs resizes the
 * carousel and blanks the fields and errors of the tab being shown. Tooltip taps from either
 * layout are routed to DisplayTooltip over the scroll view.
 */
namespace PelveTra.Views;

public partial class RegistrationView : BaseView
{
	IndividualRegistrationLayout individualRegistrationLayout;
	TrustRegistrationLayout trustRegistrationLayout;

	ViewModels.RegistrationViewModel RegistrationVM
	{
		// When BindingContext is not a RegistrationViewModel, each read returns a new instance
		// that nothing binds to.
		get => (BindingContext is ViewModels.RegistrationViewModel) ? BindingContext as ViewModels.RegistrationViewModel : new ViewModels.RegistrationViewModel();
	}

	#region Constructor

	public RegistrationView()
	{
		InitializeComponent();

		// The image takes 60% of the screen height, so an 800-unit screen gives 480.
		backgroundImage.HeightRequest = App.ScreenHeight * 0.6;
	}

	public override void InitializeControls()
	{
		base.InitializeControls();

		SetCarouselTabs();
	}

	#endregion

	#region Methods

	void SetCarouselTabs()
	{
		List<Models.CarouselItemInfo> carouselItemsInfo = new List<Models.CarouselItemInfo>();

		// Both layouts take the page's BindingContext as it is when this method runs.
		individualRegistrationLayout = new IndividualRegistrationLayout
		{
			BindingContext = BindingContext
		};

		individualRegistrationLayout.TooltipTapped += OnTooltipTapped;

		carouselItemsInfo.Add(new Models.CarouselItemInfo
		{
			Position = 0,
			Title = "INDIVIDUAL",
			CarouselItemTemplate = individualRegistrationLayout
		});

		trustRegistrationLayout = new TrustRegistrationLayout
		{
			BindingContext = BindingContext,
		};

		trustRegistrationLayout.TooltipTapped += OnTooltipTapped;

		carouselItemsInfo.Add(new Models.CarouselItemInfo
		{
			Position = 1,
			Title = "TRUST/CORPORATE",
			CarouselItemTemplate = trustRegistrationLayout
		});

		// Tabs share the screen width less 100, so a 400-unit screen leaves 300.
		carouselView.AvailableTabWidth = App.ScreenWidth - 100;
		carouselView.ItemSource = carouselItemsInfo;
		carouselView.CarouselFlipped += OnCarouselFlipped;
	}

	void OnCarouselFlipped(object sender, CurrentItemChangedEventArgs e)
	{
		if (e.CurrentItem is not Models.CarouselItemInfo carouselItem)
		{
			return;
		}

		if (carouselItem.Position == 0)
		{
			// On Android, a screen height of 800 gives 450 and one of 650 gives 490; other
			// platforms use 430.
			carouselView.HeightRequest = (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android) ? (App.ScreenHeight > 700 ? 450 : 490) : 430;
			RegistrationVM.IsTrustRegistration = false;
			// The visible entry and the bound values are both cleared, so the tab opens blank.
			individualRegistrationLayout.SSNEntry.EntryText = string.Empty;
			RegistrationVM.SSN = RegistrationVM.BirthYear = RegistrationVM.Mobile = RegistrationVM.Email = string.Empty;
			RegistrationVM.SSNError = RegistrationVM.BirthYearError = RegistrationVM.MobileError = RegistrationVM.EmailError = string.Empty;
		}
		else
		{
            // On Android, a screen height of 650 gives 310.
            carouselView.HeightRequest = (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android) ? (App.ScreenHeight > 700 ? 300 : 310) : 285;
            RegistrationVM.IsTrustRegistration = true;
			trustRegistrationLayout.TaxIdEntry.EntryText = string.Empty;
			RegistrationVM.TaxId = RegistrationVM.PolicyNumber = RegistrationVM.InsuredBirthYear = string.Empty;
			RegistrationVM.TaxIdError = RegistrationVM.PolicyNumberError = RegistrationVM.InsuredBirthYearError = string.Empty;
		}
	}

	void OnTooltipTapped(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
	{
		// The tap must come from an Image whose parameter is a string, or a cast throws.
		var message = (string)e.Parameter;

		DisplayTooltip(scrollView, (Microsoft.Maui.Controls.Image)sender, message);
	}

	#endregion
}
