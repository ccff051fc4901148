/*
 * Builds in code a payment card for one policy whose BindingContext is a PaymentInfo, with header
 * badges, due or automatic payment details, warnings and action buttons bound to it. ParentContext
 * carries the list page's view model: bindings sourced on this view read its country flags, and
 * the click handlers use its Navigator. FindStaticResource supplies styles and converters while
 * the constructor builds the card.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class PaymentInfoItemTemplate : ContentView
{
	/// <summary>
	/// No default value is given, so it starts null and every handler does nothing until a page
	/// view model is assigned.
	/// </summary>
	public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(PaymentInfoItemTemplate));

	/// <summary>
	/// Gets or sets the binding context of the list page (the payments view model), whose
	/// country-restriction message and payment actions the card uses.
	/// </summary>
	public object ParentContext
	{
		get => GetValue(ParentContextProperty);
		set => SetValue(ParentContextProperty, value);
	}

	/// <summary>
	/// The root of the card, named "this" as in the XAML it was made from; bindings with
	/// <c>source: this</c> read ParentContext through it.
	/// </summary>
	private PaymentInfoItemTemplate @this;

	public PaymentInfoItemTemplate()
	{
		InitializeComponent();
	}

	private async void OnMakePaymentClicked(object sender, EventArgs e)
	{
		// A one-time payment of this card's policy, on the payment screen.
		if (ParentContext is BaseViewModel baseVM && BindingContext is PaymentInfo paymentInfo)
		{
			paymentInfo.IsMakePayment = true;
			// Both mode flags are set before navigating so the payment screen reads a definite
			// one-time mode.
			paymentInfo.IsNewAutoPayment = false;
			await baseVM.Navigator.NavigateTo(PageName.ProcessPaymentView, paymentInfo, "make-payment");
		}
	}

	private async void OnEditAutoPaymentClicked(object sender, EventArgs e)
	{
		// The automatic payment of this card's policy, set up or changed on the payment screen.
		if (ParentContext is BaseViewModel baseVM && BindingContext is PaymentInfo paymentInfo)
		{
			// IsNewAutoPayment is left as it was, unlike the one-time path.
			paymentInfo.IsMakePayment = false;
			await baseVM.Navigator.NavigateTo(PageName.ProcessPaymentView, paymentInfo, "make-payment");
		}
	}

	private void OnPhoneNumberTapped(object sender, TappedEventArgs e)
	{
		// The tapped span holds the number to dial.
		if (ParentContext is BaseViewModel baseVM && sender is Span phoneSpan)
		{
			// The span's text goes to the command as shown, dashes included.
			baseVM.PhoneDiallerCommand.Execute(phoneSpan.Text);
		}
	}

	[MemberNotNull(nameof(@this))]
	private void InitializeComponent()
	{
		this.@this = this;

		var rootLayout = new StackLayout
		{
			BackgroundColor = Colors.White,
			Padding = new Thickness(20, 15),
			Spacing = 10
		};

		// Header: returned payment notice, policy type, payment type badges
		var headerGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)),
			RowDefinitions = new RowDefinitionCollection(
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)),
			ColumnSpacing = 10,
			RowSpacing = 5
		};

		var returnedPaymentFrame = new Frame
		{
			BackgroundColor = new Color(1f, 0.9019608f, 0.9137255f, 1f),
			CornerRadius = 4f,
			HasShadow = false,
			Padding = new Thickness(5, 2),
			Margin = new Thickness(0, 0, 0, 5),
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(returnedPaymentFrame, 0);
		Grid.SetColumn(returnedPaymentFrame, 0);
		Grid.SetColumnSpan(returnedPaymentFrame, 2);
		returnedPaymentFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasReturnedPayment"));
		var returnedPaymentLabel = new Label();
		returnedPaymentLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextBoldWhiteStyle"));
		returnedPaymentLabel.SetBinding(Label.TextProperty, new Binding("ReturnedPaymentType", stringFormat: "Last {0} Payment Returned"));
		returnedPaymentLabel.SetValue(Label.TextColorProperty, FindStaticResource("INVALID_RED"));
		returnedPaymentFrame.Content = returnedPaymentLabel;
		headerGrid.Children.Add(returnedPaymentFrame);

		var policyTypeLabel = new Label();
		Grid.SetRow(policyTypeLabel, 1);
		Grid.SetColumn(policyTypeLabel, 0);
		policyTypeLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingBoldStyle"));
		policyTypeLabel.SetBinding(Label.TextProperty, new Binding("PolicyType"));
		headerGrid.Children.Add(policyTypeLabel);

		var primaryTitleFrame = new Frame
		{
			BorderColor = Colors.Transparent,
			CornerRadius = 4f,
			HasShadow = false,
			Padding = new Thickness(5, 2),
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetRow(primaryTitleFrame, 1);
		Grid.SetColumn(primaryTitleFrame, 1);
		primaryTitleFrame.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BACKGROUND_GRAY"));
		var primaryTitleLabel = new Label();
		primaryTitleLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextRegularCharcoalStyle"));
		primaryTitleLabel.SetBinding(Label.TextProperty, new Binding("PaymentTypePrimaryTitle"));
		primaryTitleFrame.Content = primaryTitleLabel;
		headerGrid.Children.Add(primaryTitleFrame);

		var policyNumberLayout = new StackLayout
		{
			Padding = new Thickness(0),
			Spacing = 5
		};
		Grid.SetRow(policyNumberLayout, 2);
		Grid.SetColumn(policyNumberLayout, 0);
		var policyNumberLabel = new Label();
		policyNumberLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		policyNumberLabel.SetBinding(Label.TextProperty, new Binding("PolicyNumber", stringFormat: "Policy #{0}"));
		policyNumberLayout.Children.Add(policyNumberLabel);
		var loanCodeLabel = new Label();
		loanCodeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLSWAnnuityLoan"));
		loanCodeLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		loanCodeLabel.SetBinding(Label.TextProperty, new Binding("LoanCode", stringFormat: "Loan #{0}"));
		policyNumberLayout.Children.Add(loanCodeLabel);
		headerGrid.Children.Add(policyNumberLayout);

		var secondaryTitleLayout = new HorizontalStackLayout
		{
			Padding = new Thickness(5, 2),
			Spacing = 5,
			VerticalOptions = LayoutOptions.Start,
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetRow(secondaryTitleLayout, 2);
		Grid.SetColumn(secondaryTitleLayout, 1);
		secondaryTitleLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("PaymentTypeSecondaryTitleColor"));
		secondaryTitleLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("PaymentTypeSecondaryTitle", converter: (IValueConverter)FindStaticResource("StringToBoolean")));
		var secondaryTitleImage = new Image();
		secondaryTitleImage.SetBinding(Image.SourceProperty, new Binding("PaymentTypeSecondaryTitleImage"));
		secondaryTitleLayout.Children.Add(secondaryTitleImage);
		var secondaryTitleLabel = new Label();
		secondaryTitleLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextBoldWhiteStyle"));
		secondaryTitleLabel.SetBinding(Label.TextProperty, new Binding("PaymentTypeSecondaryTitle"));
		secondaryTitleLayout.Children.Add(secondaryTitleLabel);
		headerGrid.Children.Add(secondaryTitleLayout);
		rootLayout.Children.Add(headerGrid);

		var separator = new BoxView
		{
			Margin = new Thickness(-20, 5)
		};
		separator.SetValue(VisualElement.StyleProperty, FindStaticResource("HorizontalSeparatorThickGrayStyle"));
		rootLayout.Children.Add(separator);

		// Payment due (no automatic payment)
		var paymentDueGrid = new Grid
		{
			Padding = new Thickness(0, 0, 0, 10),
			RowDefinitions = new RowDefinitionCollection(
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)),
			RowSpacing = 5
		};
		paymentDueGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAutoPayment", converter: (IValueConverter)FindStaticResource("InverseBoolean")));
		var paymentDueDateLabel = new Label();
		Grid.SetRow(paymentDueDateLabel, 0);
		paymentDueDateLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelHeadingBoldStyle"));
		paymentDueDateLabel.SetBinding(Label.TextProperty, new Binding("PaymentDueDateText"));
		paymentDueGrid.Children.Add(paymentDueDateLabel);
		var paymentDueLayout = new HorizontalStackLayout
		{
			Padding = new Thickness(0),
			Spacing = 12
		};
		Grid.SetRow(paymentDueLayout, 1);
		var paymentDueAmountLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center
		};
		paymentDueAmountLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelHighlight1OrangeStyle"));
		paymentDueAmountLabel.SetBinding(Label.TextProperty, new Binding("PaymentDueAmount"));
		paymentDueLayout.Children.Add(paymentDueAmountLabel);
		var overDueLabel = new Label
		{
			Margin = new Thickness(0, 5, 0, 0),
			VerticalOptions = LayoutOptions.Center
		};
		overDueLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelHeadingBoldStyle"));
		overDueLabel.SetBinding(Label.TextProperty, new Binding("OverDueText"));
		overDueLabel.SetBinding(Label.TextColorProperty, new Binding("OverDueColor"));
		paymentDueLayout.Children.Add(overDueLabel);
		paymentDueGrid.Children.Add(paymentDueLayout);
		rootLayout.Children.Add(paymentDueGrid);

		// Automatic payment details
		var autoPaymentGrid = new Grid
		{
			Padding = new Thickness(0, 0, 0, 10),
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)),
			RowDefinitions = new RowDefinitionCollection(
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)),
			ColumnSpacing = 10,
			RowSpacing = 10
		};
		autoPaymentGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAutoPayment"));

		var scheduledAmountCaption = new Label { Text = "Scheduled Amount" };
		Grid.SetRow(scheduledAmountCaption, 0);
		Grid.SetColumn(scheduledAmountCaption, 0);
		scheduledAmountCaption.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		autoPaymentGrid.Children.Add(scheduledAmountCaption);

		var scheduledAmountLabel = new Label { HorizontalOptions = LayoutOptions.End };
		Grid.SetRow(scheduledAmountLabel, 0);
		Grid.SetColumn(scheduledAmountLabel, 1);
		scheduledAmountLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingBoldStyle"));
		scheduledAmountLabel.SetBinding(Label.TextProperty, new Binding("PaymentDueAmount"));
		autoPaymentGrid.Children.Add(scheduledAmountLabel);

		var bankAccountCaption = new Label { Text = "Bank Account" };
		Grid.SetRow(bankAccountCaption, 1);
		Grid.SetColumn(bankAccountCaption, 0);
		bankAccountCaption.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		autoPaymentGrid.Children.Add(bankAccountCaption);

		var bankAccountLabel = new Label
		{
			LineHeight = 1.1,
			HorizontalOptions = LayoutOptions.End,
			HorizontalTextAlignment = TextAlignment.End
		};
		Grid.SetRow(bankAccountLabel, 1);
		Grid.SetColumn(bankAccountLabel, 1);
		bankAccountLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelHeadingBoldStyle"));
		bankAccountLabel.SetBinding(Label.TextProperty, new Binding("BankAccount"));
		autoPaymentGrid.Children.Add(bankAccountLabel);

		var frequencyCaption = new Label { Text = "Frequency" };
		Grid.SetRow(frequencyCaption, 2);
		Grid.SetColumn(frequencyCaption, 0);
		frequencyCaption.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		autoPaymentGrid.Children.Add(frequencyCaption);

		var frequencyLabel = new Label { HorizontalOptions = LayoutOptions.End };
		Grid.SetRow(frequencyLabel, 2);
		Grid.SetColumn(frequencyLabel, 1);
		frequencyLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelHeadingBoldStyle"));
		frequencyLabel.SetBinding(Label.TextProperty, new Binding("Frequency"));
		autoPaymentGrid.Children.Add(frequencyLabel);

		var draftDateCaption = new Label { Text = "Draft Date" };
		Grid.SetRow(draftDateCaption, 3);
		Grid.SetColumn(draftDateCaption, 0);
		draftDateCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("Is403bLabelVisible", converter: (IValueConverter)FindStaticResource("InverseBoolean")));
		draftDateCaption.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		autoPaymentGrid.Children.Add(draftDateCaption);

		var lastContributionCaption = new Label { Text = "Last Contribution" };
		Grid.SetRow(lastContributionCaption, 3);
		Grid.SetColumn(lastContributionCaption, 0);
		lastContributionCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("Is403bLabelVisible"));
		lastContributionCaption.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
		autoPaymentGrid.Children.Add(lastContributionCaption);

		var draftDayLabel = new Label { HorizontalOptions = LayoutOptions.End };
		Grid.SetRow(draftDayLabel, 3);
		Grid.SetColumn(draftDayLabel, 1);
		draftDayLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelHeadingBoldStyle"));
		draftDayLabel.SetBinding(Label.TextProperty, new Binding("DraftDay"));
		autoPaymentGrid.Children.Add(draftDayLabel);
		rootLayout.Children.Add(autoPaymentGrid);

		// Warning messages
		var warningGrid = new Grid
		{
			Padding = new Thickness(0, 5),
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)),
			ColumnSpacing = 10
		};
		warningGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWarningMessageVisible"));

		var warningImage = new Image
		{
			Source = ImageSource.FromFile("warning_orange.png"),
			HeightRequest = 30
		};
		Grid.SetColumn(warningImage, 0);
		warningGrid.Children.Add(warningImage);

		var contactUsLabel = new Label();
		Grid.SetColumn(contactUsLabel, 1);
		contactUsLabel.SetBinding(Label.FormattedTextProperty, new Binding("ParentContext.ContactUsMessage", source: this));
		contactUsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ParentContext.IsLoginOutsideAllowedCountries", source: this));
		warningGrid.Children.Add(contactUsLabel);

		var warningMessagesLayout = new StackLayout
		{
			Padding = new Thickness(0),
			Spacing = 0
		};
		Grid.SetColumn(warningMessagesLayout, 1);
		warningMessagesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ParentContext.IsLoginOutsideAllowedCountries", converter: (IValueConverter)FindStaticResource("InverseBoolean"), source: this));

		var suspendedPolicyLabel = new Label { LineHeight = 1.1 };
		suspendedPolicyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSuspendedPolicy"));
		suspendedPolicyLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextRegularCharcoalStyle"));
		var suspendedPolicyText = new FormattedString();
		suspendedPolicyText.Spans.Add(new Span { Text = "Your payments for this policy are currently suspended. To resume payments, please contact us at " });
		var suspendedPolicyPhoneSpan = new Span
		{
			FontFamily = "OSSemibold",
			FontSize = 12,
			Text = "800-555-0101"
		};
		suspendedPolicyPhoneSpan.SetValue(Span.TextColorProperty, FindStaticResource("FLAT_BLUE"));
		var suspendedPolicyPhoneTap = new TapGestureRecognizer();
		suspendedPolicyPhoneTap.Tapped += OnPhoneNumberTapped;
		suspendedPolicyPhoneSpan.GestureRecognizers.Add(suspendedPolicyPhoneTap);
		suspendedPolicyText.Spans.Add(suspendedPolicyPhoneSpan);
		suspendedPolicyText.Spans.Add(new Span { Text = " and include your policy number." });
		suspendedPolicyLabel.FormattedText = suspendedPolicyText;
		warningMessagesLayout.Children.Add(suspendedPolicyLabel);

		var retirementPlanLabel = new Label { LineHeight = 1.1 };
		retirementPlanLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBOPProduct"));
		retirementPlanLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextRegularCharcoalStyle"));
		var retirementPlanText = new FormattedString();
		retirementPlanText.Spans.Add(new Span { Text = "You are a participant in a retirement plan. To make changes in your plan, please contact your plan's administrator at " });
		var retirementPlanPhoneSpan = new Span
		{
			FontFamily = "OSSemibold",
			FontSize = 12,
			Text = "877-555-0102"
		};
		retirementPlanPhoneSpan.SetValue(Span.TextColorProperty, FindStaticResource("FLAT_BLUE"));
		var retirementPlanPhoneTap = new TapGestureRecognizer();
		retirementPlanPhoneTap.Tapped += OnPhoneNumberTapped;
		retirementPlanPhoneSpan.GestureRecognizers.Add(retirementPlanPhoneTap);
		retirementPlanText.Spans.Add(retirementPlanPhoneSpan);
		retirementPlanLabel.FormattedText = retirementPlanText;
		warningMessagesLayout.Children.Add(retirementPlanLabel);

		var variableProductWithPhoneLabel = new Label();
		variableProductWithPhoneLabel.SetBinding(Label.FormattedTextProperty, new Binding("VPWithPhoneMessage"));
		variableProductWithPhoneLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVariableProductWithPhonePriv"));
		warningMessagesLayout.Children.Add(variableProductWithPhoneLabel);

		var variableProductWithoutPhoneLabel = new Label();
		variableProductWithoutPhoneLabel.SetBinding(Label.FormattedTextProperty, new Binding("VPWithoutPhoneMessage"));
		variableProductWithoutPhoneLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVariableProductWithoutPhonePriv"));
		warningMessagesLayout.Children.Add(variableProductWithoutPhoneLabel);

		var employerContactLabel = new Label { Text = "Please contact your employer to make any changes to your contributions." };
		employerContactLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Is403bLabelVisible"));
		employerContactLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextRegularCharcoalStyle"));
		warningMessagesLayout.Children.Add(employerContactLabel);

		var advancePaymentLabel = new Label { Text = "Payments for this policy cannot be made more than 3 months in advance." };
		advancePaymentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAdvancePaymentTextVisible"));
		advancePaymentLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextRegularCharcoalStyle"));
		warningMessagesLayout.Children.Add(advancePaymentLabel);

		var groupRemittanceLabel = new Label { Text = "Your policy is on a group billing plan. Please contact us for information on changing your billing options." };
		groupRemittanceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGroupRemittanceTextVisible"));
		groupRemittanceLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelSubTextRegularCharcoalStyle"));
		warningMessagesLayout.Children.Add(groupRemittanceLabel);

		warningGrid.Children.Add(warningMessagesLayout);
		rootLayout.Children.Add(warningGrid);

		// Action buttons
		var makePaymentButton = new CustomButton();
		makePaymentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMakeOTPAllowed"));
		makePaymentButton.SetValue(VisualElement.StyleProperty, FindStaticResource("ButtonGreenStyle"));
		makePaymentButton.SetBinding(Button.TextProperty, new Binding("MakePaymentText"));
		makePaymentButton.Clicked += OnMakePaymentClicked;
		rootLayout.Children.Add(makePaymentButton);

		var editAutoPaymentGrayButton = new CustomButton();
		editAutoPaymentGrayButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditRGPAllowedGray"));
		editAutoPaymentGrayButton.SetValue(VisualElement.StyleProperty, FindStaticResource("ButtonGrayStyle"));
		editAutoPaymentGrayButton.SetBinding(Button.TextProperty, new Binding("EditAutoPaymentText"));
		editAutoPaymentGrayButton.Clicked += OnEditAutoPaymentClicked;
		rootLayout.Children.Add(editAutoPaymentGrayButton);

		var editAutoPaymentGreenButton = new CustomButton();
		editAutoPaymentGreenButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditRGPAllowedGreen"));
		editAutoPaymentGreenButton.SetValue(VisualElement.StyleProperty, FindStaticResource("ButtonGreenStyle"));
		editAutoPaymentGreenButton.SetBinding(Button.TextProperty, new Binding("EditAutoPaymentText"));
		editAutoPaymentGreenButton.Clicked += OnEditAutoPaymentClicked;
		rootLayout.Children.Add(editAutoPaymentGreenButton);

		Content = rootLayout;
	}

	/// <summary>
	/// Looks in this view's own resources first, then the application's; returns null if neither
	/// has the key, so casts and styles must tolerate it.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out var localValue))
			return localValue;
		// Application.Current can be null, such as outside a running app, and then the key is
		// treated as missing.
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			return appValue;
		return null;
	}
}
