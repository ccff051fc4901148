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

			var summaryItemTemplate = new DataTemplate();
			var templateLoader = new SummaryItemTemplateLoader();
			templateLoader._scope0 = nameScope;
			templateLoader._scope1 = nameScope;
			templateLoader._scope2 = nameScope;
			templateLoader._scope3 = nameScope;
			templateLoader._scope4 = nameScope;
			templateLoader._scope5 = nameScope;
			templateLoader._scope6 = nameScope;
			templateLoader._scope7 = nameScope;
			templateLoader._scope8 = nameScope;
			templateLoader._scope9 = nameScope;
			templateLoader._scope10 = nameScope;
			templateLoader._scope11 = nameScope;
			templateLoader._scope12 = nameScope;
			templateLoader._scope13 = nameScope;
			templateLoader._scope14 = nameScope;
			templateLoader._scope15 = nameScope;
			templateLoader._scope16 = nameScope;
			templateLoader._scope17 = nameScope;
			templateLoader._scope18 = nameScope;
			templateLoader._scope19 = nameScope;
			templateLoader._scope20 = nameScope;
			templateLoader._scope21 = nameScope;
			templateLoader._scope22 = nameScope;
			templateLoader._scope23 = nameScope;
			templateLoader._scope24 = nameScope;
			templateLoader._scope25 = nameScope;
			templateLoader._scope26 = nameScope;
			templateLoader._scope27 = nameScope;
			templateLoader._scope28 = nameScope;
			templateLoader._scope29 = nameScope;
			templateLoader._scope30 = nameScope;
			templateLoader._scope31 = nameScope;
			templateLoader._scope32 = nameScope;
			templateLoader._scope33 = nameScope;
			templateLoader._scope34 = nameScope;
			templateLoader._scope35 = nameScope;
			templateLoader._scope36 = nameScope;
			templateLoader._scope37 = nameScope;
			templateLoader._scope38 = nameScope;
			templateLoader._scope39 = nameScope;
			templateLoader._scope40 = nameScope;
			templateLoader._scope41 = nameScope;
			templateLoader._scope42 = nameScope;
			templateLoader._scope43 = nameScope;
			templateLoader._scope44 = nameScope;
			templateLoader._scope45 = nameScope;
			templateLoader._scope46 = nameScope;
			templateLoader._scope47 = nameScope;
			templateLoader._scope48 = nameScope;
			templateLoader._scope49 = nameScope;
			templateLoader._scope50 = nameScope;
			templateLoader._scope51 = nameScope;
			templateLoader._scope52 = nameScope;
			templateLoader._scope53 = nameScope;
			templateLoader._scope54 = nameScope;
			templateLoader._scope55 = nameScope;
			templateLoader._scope56 = nameScope;
			templateLoader._scope57 = nameScope;
			templateLoader._scope58 = nameScope;
			templateLoader._scope59 = nameScope;
			templateLoader._scope60 = nameScope;
			templateLoader._scope61 = nameScope;
			templateLoader._scope62 = nameScope;
			templateLoader._scope63 = nameScope;
			templateLoader._scope64 = nameScope;
			templateLoader._scope65 = nameScope;
			templateLoader._scope66 = nameScope;
			templateLoader._scope67 = nameScope;
			templateLoader._scope68 = nameScope;
			templateLoader._scope69 = nameScope;
			templateLoader._scope70 = nameScope;
			templateLoader._scope71 = nameScope;
			templateLoader._scope72 = nameScope;
			templateLoader._scope73 = nameScope;
			templateLoader._scope74 = nameScope;
			templateLoader._scope75 = nameScope;
			templateLoader._scope76 = nameScope;
			templateLoader._scope77 = nameScope;
			templateLoader._scope78 = nameScope;
			templateLoader._scope79 = nameScope;
			templateLoader._scope80 = nameScope;
			templateLoader._scope81 = nameScope;
			templateLoader._scope82 = nameScope;
			templateLoader._scope83 = nameScope;
			templateLoader._scope84 = nameScope;
			templateLoader._scope85 = nameScope;
			templateLoader._scope86 = nameScope;
			templateLoader._scope87 = nameScope;
			templateLoader._scope88 = nameScope;
			templateLoader._scope89 = nameScope;
			templateLoader._scope90 = nameScope;
			templateLoader._scope91 = nameScope;
			templateLoader._scope92 = nameScope;
			templateLoader._scope93 = nameScope;
			templateLoader._scope94 = nameScope;
			templateLoader._scope95 = nameScope;
			templateLoader._scope96 = nameScope;
			templateLoader._scope97 = nameScope;
			templateLoader._scope98 = nameScope;
			templateLoader._scope99 = nameScope;
			templateLoader._scope100 = nameScope;
			templateLoader._scope101 = nameScope;
			templateLoader._scope102 = nameScope;
			templateLoader._scope103 = nameScope;
			templateLoader._scope104 = nameScope;
			templateLoader._scope105 = nameScope;
			templateLoader._scope106 = nameScope;
			templateLoader._scope107 = nameScope;
			templateLoader._scope108 = nameScope;
			templateLoader._scope109 = nameScope;
			templateLoader._scope110 = nameScope;
			templateLoader._scope111 = nameScope;
			templateLoader._scope112 = nameScope;
			templateLoader._scope113 = nameScope;
			templateLoader._scope114 = nameScope;
			templateLoader._scope115 = nameScope;
			templateLoader._scope116 = nameScope;
			templateLoader._scope117 = nameScope;
			templateLoader._scope118 = nameScope;
			templateLoader._scope119 = nameScope;
			templateLoader._scope120 = nameScope;
			templateLoader._scope121 = nameScope;
			templateLoader._scope122 = nameScope;
			templateLoader._scope123 = nameScope;
			templateLoader._scope124 = nameScope;
			templateLoader._scope125 = nameScope;
			templateLoader._scope126 = nameScope;
			templateLoader._scope127 = nameScope;
			templateLoader._scope128 = nameScope;
			templateLoader._scope129 = nameScope;
			templateLoader._scope130 = nameScope;
			templateLoader._scope131 = nameScope;
			templateLoader._scope132 = nameScope;
			templateLoader._scope133 = nameScope;
			templateLoader._scope134 = nameScope;
			templateLoader._scope135 = nameScope;
			templateLoader._scope136 = nameScope;
			templateLoader._scope137 = nameScope;
			templateLoader._scope138 = nameScope;
			templateLoader._scope139 = nameScope;
			templateLoader._scope140 = nameScope;
			templateLoader._scope141 = nameScope;
			templateLoader._scope142 = nameScope;
			templateLoader._scope143 = nameScope;
			templateLoader._scope144 = nameScope;
			templateLoader._scope145 = nameScope;
			templateLoader._scope146 = nameScope;
			templateLoader._scope147 = nameScope;
			templateLoader._scope148 = nameScope;
			templateLoader._scope149 = nameScope;
			templateLoader._scope150 = nameScope;
			templateLoader._scope151 = nameScope;
			templateLoader._scope152 = nameScope;
			templateLoader._scope153 = nameScope;
			templateLoader._scope154 = nameScope;
			templateLoader._scope155 = nameScope;
			templateLoader._scope156 = nameScope;
			templateLoader._scope157 = nameScope;
			templateLoader._scope158 = nameScope;
			templateLoader._scope159 = nameScope;
			templateLoader._scope160 = nameScope;
			templateLoader._scope161 = nameScope;
			templateLoader._scope162 = nameScope;
			templateLoader._scope163 = nameScope;
			templateLoader._scope164 = nameScope;
			templateLoader._scope165 = nameScope;
			templateLoader._scope166 = nameScope;
			templateLoader._scope167 = nameScope;
			templateLoader._scope168 = nameScope;
			templateLoader._scope169 = nameScope;
			templateLoader._scope170 = nameScope;
			templateLoader._scope171 = nameScope;
			templateLoader._scope172 = nameScope;
			templateLoader._scope173 = nameScope;
			templateLoader._scope174 = nameScope;
			templateLoader._scope175 = nameScope;
			templateLoader._scope176 = nameScope;
			templateLoader._scope177 = nameScope;
			templateLoader._scope178 = nameScope;
			templateLoader._scope179 = nameScope;
			templateLoader._scope180 = nameScope;
			templateLoader._scope181 = nameScope;
			templateLoader._scope182 = nameScope;
			templateLoader._scope183 = nameScope;
			templateLoader._scope184 = nameScope;
			templateLoader._scope185 = nameScope;
			templateLoader._scope186 = nameScope;
			templateLoader._scope187 = nameScope;
			templateLoader._scope188 = nameScope;
			templateLoader._scope189 = nameScope;
			templateLoader._scope190 = nameScope;
			templateLoader._scope191 = nameScope;
			templateLoader._scope192 = nameScope;
			templateLoader._scope193 = nameScope;
			templateLoader._scope194 = nameScope;
			templateLoader._scope195 = nameScope;
			templateLoader._scope196 = nameScope;
			templateLoader._scope197 = nameScope;
			templateLoader._scope198 = nameScope;
			templateLoader._scope199 = nameScope;
			templateLoader._scope200 = nameScope;
			templateLoader._scope201 = nameScope;
			templateLoader._scope202 = nameScope;
			templateLoader._scope203 = nameScope;
			templateLoader._scope204 = nameScope;
			templateLoader._scope205 = nameScope;
			templateLoader._scope206 = nameScope;
			templateLoader._scope207 = nameScope;
			templateLoader._scope208 = nameScope;
			templateLoader._scope209 = nameScope;
			templateLoader._scope210 = nameScope;
			templateLoader._scope211 = nameScope;
			templateLoader._scope212 = nameScope;
			templateLoader._scope213 = nameScope;
			templateLoader._scope214 = nameScope;
			templateLoader._scope215 = nameScope;
			templateLoader._scope216 = nameScope;
			templateLoader._scope217 = nameScope;
			templateLoader._scope218 = nameScope;
			templateLoader._scope219 = nameScope;
			templateLoader._scope220 = nameScope;
			templateLoader._scope221 = nameScope;
			templateLoader._scope222 = nameScope;
			templateLoader._scope223 = nameScope;
			templateLoader._scope224 = nameScope;
			templateLoader._scope225 = nameScope;
			templateLoader._scope226 = nameScope;
			templateLoader._scope227 = nameScope;
			templateLoader._scope228 = nameScope;
			templateLoader._scope229 = nameScope;
			templateLoader._scope230 = nameScope;
			templateLoader._scope231 = nameScope;
			templateLoader._scope232 = nameScope;
			templateLoader._scope233 = nameScope;
			templateLoader._scope234 = nameScope;
			templateLoader._scope235 = nameScope;
			templateLoader._scope236 = nameScope;
			templateLoader._scope237 = nameScope;
			templateLoader._scope238 = nameScope;
			templateLoader._scope239 = nameScope;
			templateLoader._scope240 = nameScope;
			templateLoader._scope241 = nameScope;
			templateLoader._scope242 = nameScope;
			templateLoader._scope243 = nameScope;
			templateLoader._scope244 = nameScope;
			templateLoader._scope245 = nameScope;
			templateLoader._scope246 = nameScope;
			templateLoader._scope247 = nameScope;
			templateLoader._scope248 = nameScope;
			templateLoader._scope249 = nameScope;
			templateLoader._scope250 = nameScope;
			templateLoader._scope251 = nameScope;
			templateLoader._scope252 = nameScope;
			templateLoader._scope253 = nameScope;
			templateLoader._scope254 = nameScope;
			templateLoader._scope255 = nameScope;
			templateLoader._scope256 = nameScope;
			templateLoader._scope257 = nameScope;
			templateLoader._scope258 = nameScope;
			templateLoader._scope259 = nameScope;
			templateLoader._scope260 = nameScope;
			templateLoader._scope261 = nameScope;
			templateLoader._scope262 = nameScope;
			templateLoader._scope263 = nameScope;
			templateLoader._scope264 = nameScope;
			templateLoader._scope265 = nameScope;
			templateLoader._scope266 = nameScope;
			templateLoader._scope267 = nameScope;
			templateLoader._scope268 = nameScope;
			templateLoader._scope269 = nameScope;
			templateLoader._scope270 = nameScope;
			templateLoader._scope271 = nameScope;
			templateLoader._scope272 = nameScope;
			templateLoader._scope273 = nameScope;
			templateLoader._scope274 = nameScope;
			templateLoader._scope275 = nameScope;
			templateLoader._scope276 = nameScope;
			templateLoader._scope277 = nameScope;
			templateLoader._scope278 = nameScope;
			templateLoader._scope279 = nameScope;
			templateLoader._scope280 = nameScope;
			templateLoader._scope281 = nameScope;
			templateLoader._scope282 = nameScope;
			templateLoader._scope283 = nameScope;
			templateLoader._scope284 = nameScope;
			templateLoader._scope285 = nameScope;
			templateLoader._scope286 = nameScope;
			templateLoader._scope287 = nameScope;
			templateLoader._scope288 = nameScope;
			templateLoader._scope289 = nameScope;
			templateLoader._scope290 = nameScope;
			templateLoader._scope291 = nameScope;
			templateLoader._scope292 = nameScope;
			templateLoader._scope293 = nameScope;
			templateLoader._scope294 = nameScope;
			templateLoader._scope295 = nameScope;
			templateLoader._scope296 = nameScope;
			templateLoader._scope297 = nameScope;
			templateLoader._scope298 = nameScope;
			templateLoader._scope299 = nameScope;
			templateLoader._scope300 = nameScope;
			templateLoader._scope301 = nameScope;
			templateLoader._scope302 = nameScope;
			templateLoader._scope303 = nameScope;
			templateLoader._scope304 = nameScope;
			templateLoader._scope305 = nameScope;
			templateLoader._scope306 = nameScope;
			templateLoader._scope307 = nameScope;
			templateLoader._scope308 = nameScope;
			templateLoader._scope309 = nameScope;
			templateLoader._scope310 = nameScope;
			templateLoader.parentValues = new object[] { summaryItemTemplate, summaryList, rootStack, scrollView, this };
			templateLoader.root = this;
			summaryItemTemplate.LoadTemplate = new System.Func<object>(templateLoader.LoadDataTemplate);
			summaryList.SetValue(CustomListView.ItemTemplateProperty, summaryItemTemplate);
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
