using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using PelveTra.Controls;

namespace PelveTra.Views
{
	public partial class PolicySummaryTab : ContentView
	{
		private ScrollView scrollView;
		private GLIRProjections glirLayout;

		/// <summary>
		/// Raised when the "Actions" button is tapped; the sender is the ContextMenuButton, whose
		/// height places the menu below it.
		/// </summary>
		public event EventHandler ContextMenuButtonTapped;

		/// <summary>
		/// Gets the scroll view of the tab, so the host can place tooltips and the context menu.
		/// </summary>
		public ScrollView ContentScrollView => scrollView;

		public PolicySummaryTab()
		{
			InitializeComponent();
		}

		private void OnContextMenuButtonTapped(object sender, EventArgs e)
		{
			ContextMenuButtonTapped?.Invoke(sender, e);
		}

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		[System.Diagnostics.CodeAnalysis.MemberNotNull("scrollView")]
		[System.Diagnostics.CodeAnalysis.MemberNotNull("glirLayout")]
		private void InitializeComponent()
		{
			NameScope nameScope = (NameScope)(NameScope.GetNameScope(this) ?? new NameScope());
			NameScope.SetNameScope(this, nameScope);

			scrollView = new ScrollView();
			((INameScope)nameScope).RegisterName("scrollView", scrollView);
			if (scrollView.StyleId == null)
			{
				scrollView.StyleId = "scrollView";
			}
			scrollView.IsClippedToBounds = true;
			scrollView.Padding = new Thickness(0d);

			var rootStack = new StackLayout();
			rootStack.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("BACKGROUND_GRAY"));
			rootStack.Padding = new Thickness(10d, 15d);
			rootStack.Spacing = 10d;

			// Policy information card
			var policyInfoStack = new StackLayout();
			policyInfoStack.BackgroundColor = Colors.White;
			policyInfoStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPolicyInfoVisibile"));
			policyInfoStack.Padding = new Thickness(20d, 15d, 15d, 20d);
			policyInfoStack.Spacing = 0d;

			var headerGrid = new Grid();
			headerGrid.Padding = new Thickness(0d, 0d, 0d, 20d);
			headerGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			};
			headerGrid.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			};
			headerGrid.ColumnSpacing = 5d;
			headerGrid.RowSpacing = 0d;

			var returnedPaymentFrame = new Frame();
			Grid.SetRow(returnedPaymentFrame, 0);
			Grid.SetColumn(returnedPaymentFrame, 0);
			returnedPaymentFrame.BackgroundColor = new Color(1f, 0.9019608f, 0.9137255f, 1f);
			returnedPaymentFrame.CornerRadius = 4f;
			returnedPaymentFrame.HasShadow = false;
			returnedPaymentFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasReturnedPayment"));
			returnedPaymentFrame.Padding = new Thickness(5d, 2d);
			returnedPaymentFrame.Margin = new Thickness(0d, 0d, 0d, 5d);
			returnedPaymentFrame.HorizontalOptions = LayoutOptions.Start;
			returnedPaymentFrame.VerticalOptions = LayoutOptions.Start;

			var returnedPaymentLabel = new Label();
			returnedPaymentLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelSubTextBoldWhiteStyle"));
			returnedPaymentLabel.SetBinding(Label.TextProperty, new Binding("ReturnedPaymentType", stringFormat: "Last {0} Payment Returned"));
			returnedPaymentLabel.SetValue(Label.TextColorProperty, GetStaticResource("INVALID_RED"));
			returnedPaymentFrame.Content = returnedPaymentLabel;
			headerGrid.Children.Add(returnedPaymentFrame);

			var productTypeLabel = new Label();
			Grid.SetRow(productTypeLabel, 1);
			Grid.SetColumn(productTypeLabel, 0);
			productTypeLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingBoldStyle"));
			productTypeLabel.SetBinding(Label.TextProperty, new Binding("ProductType"));
			productTypeLabel.Margin = new Thickness(0d, 0d, 0d, 5d);
			productTypeLabel.VerticalOptions = LayoutOptions.Center;
			headerGrid.Children.Add(productTypeLabel);

			var policyNumberLabel = new Label();
			Grid.SetRow(policyNumberLabel, 2);
			Grid.SetColumn(policyNumberLabel, 0);
			policyNumberLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelSubTextRegularStyle"));
			policyNumberLabel.SetBinding(Label.TextProperty, new Binding("PolicyNumber", stringFormat: "Policy #{0}"));
			headerGrid.Children.Add(policyNumberLabel);

			var contextMenuButton = new ContextMenuButton();
			Grid.SetColumn(contextMenuButton, 1);
			Grid.SetRowSpan(contextMenuButton, 3);
			contextMenuButton.SetValue(ContextMenuButton.FillColorProperty, GetStaticResource("PRIMARY_GREEN"));
			contextMenuButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSummaryContextMenu"));
			contextMenuButton.SetValue(ContextMenuButton.TextProperty, "Actions");
			contextMenuButton.SetValue(ContextMenuButton.TextColorProperty, Colors.White);
			contextMenuButton.VerticalOptions = LayoutOptions.Start;
			contextMenuButton.Tapped += OnContextMenuButtonTapped;
			headerGrid.Children.Add(contextMenuButton);
			policyInfoStack.Children.Add(headerGrid);

			var notBilledLabel = new Label();
			notBilledLabel.LineHeight = 1.1d;
			notBilledLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyle"));
			notBilledLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotBilledMessageVisible"));
			notBilledLabel.SetBinding(Label.TextProperty, new Binding("NotBilledMessage"));
			policyInfoStack.Children.Add(notBilledLabel);

			// Next payment due
			var paymentDueGrid = new Grid();
			paymentDueGrid.SetBinding(SemanticProperties.DescriptionProperty, new Binding("AccessibilityNextPayment"));
			paymentDueGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaymentDueLayoutVisible"));
			paymentDueGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			};
			paymentDueGrid.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			};
			paymentDueGrid.Padding = new Thickness(0d, 0d, 10d, 0d);
			paymentDueGrid.ColumnSpacing = 5d;
			paymentDueGrid.RowSpacing = 0d;

			var nextPaymentDueByLabel = new Label();
			Grid.SetRow(nextPaymentDueByLabel, 0);
			Grid.SetColumn(nextPaymentDueByLabel, 0);
			nextPaymentDueByLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHeadingBoldStyle"));
			nextPaymentDueByLabel.SetBinding(Label.TextProperty, new Binding("NextPaymentDueByText"));
			nextPaymentDueByLabel.SetValue(Label.TextColorProperty, GetStaticResource("CHARCOAL_GRAY"));
			nextPaymentDueByLabel.VerticalOptions = LayoutOptions.Center;
			paymentDueGrid.Children.Add(nextPaymentDueByLabel);

			var nextPaymentDueAmountLabel = new Label();
			Grid.SetRow(nextPaymentDueAmountLabel, 0);
			Grid.SetColumn(nextPaymentDueAmountLabel, 1);
			nextPaymentDueAmountLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingBoldOrangeStyle"));
			nextPaymentDueAmountLabel.SetBinding(Label.TextProperty, new Binding("NextPaymentDueAmount"));
			nextPaymentDueAmountLabel.VerticalOptions = LayoutOptions.Center;
			paymentDueGrid.Children.Add(nextPaymentDueAmountLabel);

			var overDueLabel = new Label();
			Grid.SetRow(overDueLabel, 1);
			Grid.SetColumnSpan(overDueLabel, 2);
			overDueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOverDueLabelVisible"));
			overDueLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHeadingRegularRedStyle"));
			overDueLabel.SetBinding(Label.TextProperty, new Binding("OverDue"));
			overDueLabel.Margin = new Thickness(0d, 15d, 0d, 0d);
			overDueLabel.HorizontalOptions = LayoutOptions.Center;
			paymentDueGrid.Children.Add(overDueLabel);
			policyInfoStack.Children.Add(paymentDueGrid);

			var contributionSeparator = new BoxView();
			contributionSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsContributionSeparatorVisible"));
			contributionSeparator.SetValue(VisualElement.StyleProperty, GetStaticResource("HorizontalSeparatorThickGrayStyle"));
			contributionSeparator.Margin = new Thickness(0d, 15d, 0d, 5d);
			policyInfoStack.Children.Add(contributionSeparator);

			// Annuity contributions
			var contributionStack = new StackLayout();
			contributionStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnnuityContributionStackVisible"));
			contributionStack.Padding = new Thickness(0d, 10d, 0d, 0d);
			contributionStack.Spacing = 15d;

			var contributionFrequencyGrid = new Grid();
			contributionFrequencyGrid.SetBinding(SemanticProperties.DescriptionProperty, new Binding("ContributionFrequency", stringFormat: "Contribution Frequency {0}"));
			contributionFrequencyGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsContributionFrequencyVisible"));
			contributionFrequencyGrid.Padding = new Thickness(0d);
			contributionFrequencyGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			};
			contributionFrequencyGrid.ColumnSpacing = 0d;

			var contributionFrequencyTitleLabel = new Label();
			Grid.SetColumn(contributionFrequencyTitleLabel, 0);
			contributionFrequencyTitleLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
			contributionFrequencyTitleLabel.Text = "Contribution Frequency";
			contributionFrequencyTitleLabel.VerticalOptions = LayoutOptions.Center;
			contributionFrequencyGrid.Children.Add(contributionFrequencyTitleLabel);

			var contributionFrequencyValueLabel = new Label();
			Grid.SetColumn(contributionFrequencyValueLabel, 1);
			contributionFrequencyValueLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHeadingBoldStyle"));
			contributionFrequencyValueLabel.SetBinding(Label.TextProperty, new Binding("ContributionFrequency"));
			contributionFrequencyValueLabel.SetValue(Label.TextColorProperty, GetStaticResource("SLATE_GRAY"));
			contributionFrequencyValueLabel.VerticalOptions = LayoutOptions.Center;
			contributionFrequencyGrid.Children.Add(contributionFrequencyValueLabel);
			contributionStack.Children.Add(contributionFrequencyGrid);

			var totalContributionsGrid = new Grid();
			totalContributionsGrid.SetBinding(SemanticProperties.DescriptionProperty, new Binding("TotalContributionMade", stringFormat: "Total Contributions Made {0}"));
			totalContributionsGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			};
			totalContributionsGrid.ColumnSpacing = 0d;

			var totalContributionsTitleLabel = new Label();
			Grid.SetColumn(totalContributionsTitleLabel, 0);
			totalContributionsTitleLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
			totalContributionsTitleLabel.Text = "Total Contributions Made";
			totalContributionsTitleLabel.VerticalOptions = LayoutOptions.Center;
			totalContributionsGrid.Children.Add(totalContributionsTitleLabel);

			var singlePremiumContributionLabel = new Label();
			Grid.SetColumn(singlePremiumContributionLabel, 1);
			singlePremiumContributionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSPDAnnuity"));
			singlePremiumContributionLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHighlight1RegularStyle"));
			singlePremiumContributionLabel.SetBinding(Label.TextProperty, new Binding("TotalContributionMade"));
			singlePremiumContributionLabel.VerticalOptions = LayoutOptions.Center;
			singlePremiumContributionLabel.VerticalTextAlignment = TextAlignment.Center;
			totalContributionsGrid.Children.Add(singlePremiumContributionLabel);

			var totalContributionsValueLabel = new Label();
			Grid.SetColumn(totalContributionsValueLabel, 1);
			totalContributionsValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSPDAnnuity", converter: (IValueConverter)GetStaticResource("InverseBoolean")));
			totalContributionsValueLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHeadingBoldStyle"));
			totalContributionsValueLabel.SetBinding(Label.TextProperty, new Binding("TotalContributionMade"));
			totalContributionsValueLabel.SetValue(Label.TextColorProperty, GetStaticResource("SLATE_GRAY"));
			totalContributionsValueLabel.VerticalOptions = LayoutOptions.Center;
			totalContributionsGrid.Children.Add(totalContributionsValueLabel);
			contributionStack.Children.Add(totalContributionsGrid);
			policyInfoStack.Children.Add(contributionStack);

			var fullyPaidLabel = new Label();
			fullyPaidLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPolicyFullyPaid"));
			fullyPaidLabel.LineHeight = 1.1d;
			fullyPaidLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingSemiBoldStyle"));
			fullyPaidLabel.Text = "Your policy is fully paid. No future payments are required!";
			policyInfoStack.Children.Add(fullyPaidLabel);

			// Terminated policy notice
			var terminatedGrid = new Grid();
			terminatedGrid.Padding = new Thickness(0d, 10d, 0d, 0d);
			terminatedGrid.SetBinding(SemanticProperties.DescriptionProperty, new Binding("TerminatedDate", stringFormat: "This policy was terminated on {0}"));
			terminatedGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTerminatedLayoutVisible"));
			terminatedGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)
			};
			terminatedGrid.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			};
			terminatedGrid.ColumnSpacing = 15d;
			terminatedGrid.RowSpacing = 15d;

			var warningImage = new Image();
			Grid.SetRow(warningImage, 0);
			Grid.SetColumn(warningImage, 0);
			warningImage.Source = ImageSource.FromFile("warning_red.png");
			warningImage.HeightRequest = 28d;
			warningImage.VerticalOptions = LayoutOptions.Center;
			terminatedGrid.Children.Add(warningImage);

			var terminatedDateLabel = new Label();
			Grid.SetRow(terminatedDateLabel, 0);
			Grid.SetColumn(terminatedDateLabel, 1);
			terminatedDateLabel.LineHeight = 1.1d;
			terminatedDateLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingSemiBoldStyle"));
			terminatedDateLabel.SetBinding(Label.TextProperty, new Binding("TerminatedDate", stringFormat: "This policy was terminated on\n{0}"));
			terminatedDateLabel.SetValue(Label.TextColorProperty, GetStaticResource("SLATE_GRAY"));
			terminatedDateLabel.VerticalOptions = LayoutOptions.Center;
			terminatedGrid.Children.Add(terminatedDateLabel);

			var contactAgentLabel = new Label();
			Grid.SetRow(contactAgentLabel, 1);
			Grid.SetColumnSpan(contactAgentLabel, 2);
			contactAgentLabel.LineHeight = 1.1d;
			contactAgentLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelSubTextBoldStyle"));
			contactAgentLabel.Text = "Please Contact your Agent with any questions.";
			contactAgentLabel.SetValue(Label.TextColorProperty, GetStaticResource("SLATE_GRAY"));
			terminatedGrid.Children.Add(contactAgentLabel);
			policyInfoStack.Children.Add(terminatedGrid);

			var makePaymentButton = new CustomButton();
			makePaymentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPaymentAllowed"));
			makePaymentButton.SetValue(VisualElement.StyleProperty, GetStaticResource("ButtonGreenStyle"));
			makePaymentButton.SetValue(CustomButton.TextProperty, "Make Payment");
			makePaymentButton.Margin = new Thickness(0d, 15d, 0d, 0d);
			makePaymentButton.SetBinding(CustomButton.CommandProperty, new Binding("MakePaymentCommand"));
			policyInfoStack.Children.Add(makePaymentButton);

			var latestBillStatementLink = new CustomLink();
			latestBillStatementLink.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewLatestBillStatementLinkVisible"));
			latestBillStatementLink.SetBinding(CustomLink.TextProperty, new Binding("ViewLatestBillStatementLinkText"));
			latestBillStatementLink.Margin = new Thickness(0d, 15d, 0d, 0d);
			latestBillStatementLink.SetBinding(CustomLink.CommandProperty, new Binding("ViewLatestBillStatementCommand"));
			policyInfoStack.Children.Add(latestBillStatementLink);
			rootStack.Children.Add(policyInfoStack);

			glirLayout = new GLIRProjections();
			((INameScope)nameScope).RegisterName("glirLayout", glirLayout);
			if (glirLayout.StyleId == null)
			{
				glirLayout.StyleId = "glirLayout";
			}
			glirLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGLIRProjectionsVisible"));
			rootStack.Children.Add(glirLayout);

			// Summary accordion list
			var summaryList = new CustomListView();
			summaryList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAccordianListVisible"));
			summaryList.ItemSpacing = 10d;
			summaryList.SetBinding(CustomListView.ItemSourceProperty, new Binding("SummaryAccordianList"));

			summaryList.SetValue(CustomListView.ItemTemplateProperty, CreateSummaryItemTemplate());
			rootStack.Children.Add(summaryList);

			var loanBalanceAccordian = new LoanBalanceAccordian();
			loanBalanceAccordian.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTotalLoanBalanceCardVisible"));
			rootStack.Children.Add(loanBalanceAccordian);

			// Bonus accumulation value
			var bonusAccordian = new SummaryAccordianTemplate();
			bonusAccordian.SetBinding(SummaryAccordianTemplate.AccessibilityTextProperty, new Binding("BonusAccumulationAccessibilityText"));
			bonusAccordian.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBonusAccumulationValueVisible"));
			bonusAccordian.SetValue(SummaryAccordianTemplate.TitleProperty, "Bonus");
			bonusAccordian.SetBinding(SummaryAccordianTemplate.ValueProperty, new Binding("BonusAccumulationValue"));
			var bonusDescription = new FormattedString();
			bonusDescription.Spans.Add(new Span
			{
				Text = "Also known as the Bonus Accumulation Value. It grows in a side account and vests evenly when your policy is between 11 and 15 years old. If you surrender your policy before this, any remaining Bonus will be forfeit."
			});
			bonusAccordian.SetValue(SummaryAccordianTemplate.DescriptionProperty, bonusDescription);
			rootStack.Children.Add(bonusAccordian);

			var helpfulResourcesLabel = new Label();
			helpfulResourcesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAgentInfoVisible"));
			helpfulResourcesLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelSubTextRegularSteelStyle"));
			helpfulResourcesLabel.Text = "HELPFUL RESOURCES";
			helpfulResourcesLabel.Margin = new Thickness(0d, 5d, 0d, -5d);
			helpfulResourcesLabel.HorizontalOptions = LayoutOptions.Center;
			rootStack.Children.Add(helpfulResourcesLabel);

			var contactAgentCard = new ContactAgentCard();
			contactAgentCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAgentInfoVisible"));
			rootStack.Children.Add(contactAgentCard);

			var contactTpaAgentCard = new ContactTPAAgentCard();
			contactTpaAgentCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasTPADetails"));
			rootStack.Children.Add(contactTpaAgentCard);

			// Product information link
			var productInfoGrid = new Grid();
			productInfoGrid.BackgroundColor = Colors.White;
			productInfoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProductInfoVisible"));
			productInfoGrid.Padding = new Thickness(20d, 15d);
			productInfoGrid.ColumnSpacing = 10d;
			productInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			productInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var productTapGesture = new TapGestureRecognizer();
			productTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ProductContentCommand"));
			productInfoGrid.GestureRecognizers.Add(productTapGesture);

			var productInfoLabel = new Label();
			Grid.SetColumn(productInfoLabel, 0);
			productInfoLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelRegularHyperLinkTealBlueStyle"));
			productInfoLabel.Text = "Want to know more about this product?";
			productInfoGrid.Children.Add(productInfoLabel);

			var navigateImage = new Image();
			Grid.SetColumn(navigateImage, 1);
			navigateImage.Source = ImageSource.FromFile("navigate_icon_blue.png");
			navigateImage.VerticalOptions = LayoutOptions.Center;
			productInfoGrid.Children.Add(navigateImage);
			rootStack.Children.Add(productInfoGrid);

			scrollView.Content = rootStack;
			Content = scrollView;
		}

		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
