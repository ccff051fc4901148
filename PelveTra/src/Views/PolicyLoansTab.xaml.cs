/*
 * Builds a loans tab in code: a scroll view holding sections whose text, visibility, accessibility
 * names and commands all come from bindings on the view's BindingContext. Each entry of the loans
 * list is drawn by LoadLoanItemTemplate, which the list's DataTemplate calls once per item. Taps
 * on figure captions with an info icon are passed on through TooltipTapped, and the host uses
 * ContentScrollView to place the tooltip. Styles and the inverse converter are looked up through
 * GetStaticResource, so every key used must already exist in the view's or the application's
 * resources when the view is built.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class PolicyLoansTab : global::Microsoft.Maui.Controls.ContentView
{
    /// <summary>
    /// Assigned by InitializeComponent in the constructor and returned as is by ContentScrollView.
    /// </summary>
    private ScrollView scrollView;

    /// <summary>
    /// Raised when a figure caption with an info icon is tapped; the sender is the
    /// HorizontalStackLayout holding the caption Label and the info Image.
    /// </summary>
    public event EventHandler<TappedEventArgs> TooltipTapped;

    /// <summary>
    /// Gets the scroll view of the tab, so the host can place tooltips over it.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    public PolicyLoansTab()
    {
        // Builds the whole tree and sets Content. It throws XamlParseException if any style or
        // converter key cannot be resolved.
        InitializeComponent();
    }

    private void OnTooltipTapped(object? sender, TappedEventArgs e)
    {
        // Passes the original sender, the caption stack, on unchanged. Nothing happens when there
        // are no subscribers.
        TooltipTapped?.Invoke(sender, e);
    }

    /// <summary>
    /// Builds one loan card of LoansList; its bindings resolve against the Loan item.
    /// </summary>
    private object LoadLoanItemTemplate()
    {
        // Local helper: applies the style, binds Text to a property of the loan item, and with
        // alignEnd pushes the label to the right edge of its column.
        Label StyledLabel(string styleKey, string path, bool alignEnd = false)
        {
            var label = new Label();
            label.SetValue(VisualElement.StyleProperty, GetStaticResource(styleKey));
            label.SetBinding(Label.TextProperty, new Binding(path));
            if (alignEnd)
                label.HorizontalOptions = LayoutOptions.End;
            return label;
        }

        var card = new Grid
        {
            BackgroundColor = Colors.White,
            Padding = new Thickness(20d, 15d),
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 10d,
            RowSpacing = 10d
        };
        card.SetBinding(AutomationProperties.NameProperty, new Binding("AccessbiltyLoanStatus"));

        void AddRow(string caption, string valuePath, string? visiblePath = null)
        {
            // The index is read before the definition is added, so each call appends the next row.
            // The header takes row 0, so "Loan Amount" lands in row 1 and "Pay-off Amount" in row
            // 6.
            var row = card.RowDefinitions.Count;
            card.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

            var captionLabel = new Label();
            captionLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
            captionLabel.Text = caption;
            Grid.SetRow(captionLabel, row);
            card.Children.Add(captionLabel);

            var valueLabel = StyledLabel("LabelBaseHeadingSemiBoldStyle", valuePath, true);
            Grid.SetRow(valueLabel, row);
            Grid.SetColumn(valueLabel, 1);
            card.Children.Add(valueLabel);

            // Caption and value share one flag, so an optional row hides as a unit.
            if (visiblePath != null)
            {
                captionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
                valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
            }
        }

        // The header row has to exist before any AddRow call, because AddRow takes its index from
        // RowDefinitions.Count. loanCode and loanStatus stay in the default row 0.
        card.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        var loanCode = new Label();
        loanCode.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingBoldStyle"));
        // A LoanCode of 1234 shows as "Loan #1234".
        loanCode.SetBinding(Label.TextProperty, new Binding("LoanCode", stringFormat: "Loan #{0}"));
        card.Children.Add(loanCode);
        var loanStatus = StyledLabel("LabelBaseHeadingBoldOrangeStyle", "LoanStatusName", true);
        Grid.SetColumn(loanStatus, 1);
        card.Children.Add(loanStatus);

        AddRow("Loan Amount", "OriginalAmountFormatted");
        AddRow("Loan Taken On", "LoanTakenDateFormatted", "IsLoanTakenOnVisible");
        AddRow("Amount Due", "DueAmountFormatted");
        AddRow("Next Payment Date", "NextpaymentDateFormatted");
        AddRow("Payment Mode", "PaymentFrequency", "IsPaymentModeVisible");
        AddRow("Pay-off Amount", "PayoffAmountFormatted", "IsPayOffAmountVisible");

        // A new card is returned on every call, so no controls are shared between items.
        return card;
    }

    /// <summary>
    /// Builds the loans tab in code; bindings resolve against whatever BindingContext the view
    /// receives.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(scrollView))]
    private void InitializeComponent()
    {
        scrollView = new ScrollView();
        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("scrollView", scrollView);
        if (scrollView.StyleId == null)
            scrollView.StyleId = "scrollView";

        scrollView.IsClippedToBounds = true;
        scrollView.Padding = new Thickness(0d);

        Label StyledLabel(string styleKey, string? text = null)
        {
            var label = new Label();
            label.SetValue(VisualElement.StyleProperty, GetStaticResource(styleKey));
            if (text != null)
                label.Text = text;
            return label;
        }

        HorizontalStackLayout TooltipHeader(string text)
        {
            var header = new HorizontalStackLayout { Padding = new Thickness(0d), Spacing = 4d };
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTooltipTapped;
            header.GestureRecognizers.Add(tap);
            var label = StyledLabel("LabelBaseHeadingRegularStyleSlateGray", text);
            label.VerticalOptions = LayoutOptions.Center;
            header.Children.Add(label);
            header.Children.Add(new Image
            {
                Source = ImageSource.FromFile("info.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            return header;
        }

        IValueConverter InverseBoolean() => (IValueConverter)GetStaticResource("InverseBoolean");

        // Page content
        var content = new StackLayout();
        content.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("BACKGROUND_GRAY"));
        content.Padding = new Thickness(10d, 15d);
        content.Spacing = 10d;

        var mecCard = new MECCard();
        mecCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInMECStatus"));
        content.Children.Add(mecCard);

        var unavailableLabel = new Label { BackgroundColor = Colors.White };
        unavailableLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVariableAnnuity"));
        unavailableLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyle"));
        unavailableLabel.Text = "Detailed Loan information is not available for your policy. Please contact us for assistance.";
        unavailableLabel.Padding = new Thickness(20d, 15d);
        content.Children.Add(unavailableLabel);

        var loansSection = new StackLayout();
        loansSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVariableAnnuity", converter: InverseBoolean()));
        loansSection.Padding = new Thickness(0d);
        loansSection.Spacing = 10d;

        // Total outstanding loans
        var totalGrid = new Grid();
        totalGrid.SetBinding(AutomationProperties.NameProperty, new Binding("TotalOutstandingLoan", stringFormat: "Total Outstanding Loan Value {0}"));
        totalGrid.BackgroundColor = Colors.White;
        totalGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTotalOutstandingLoanVisible"));
        totalGrid.Padding = new Thickness(20d, 15d);
        totalGrid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto));
        totalGrid.ColumnSpacing = 10d;

        var totalCaption = StyledLabel("LabelBaseHeadingBoldStyle", "Total Outstanding Loans");
        Grid.SetColumn(totalCaption, 0);
        totalGrid.Children.Add(totalCaption);

        var totalValue = StyledLabel("LabelBaseHeadingBoldStyle");
        Grid.SetColumn(totalValue, 1);
        totalValue.SetBinding(Label.TextProperty, new Binding("TotalOutstandingLoan"));
        totalGrid.Children.Add(totalValue);
        loansSection.Children.Add(totalGrid);

        // Loans list
        var loansList = new CustomListView();
        loansList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoansRepeaterViewVisible"));
        loansList.SetBinding(CustomListView.ItemSourceProperty, new Binding("LoansList"));
        loansList.ItemSpacing = 10d;
        loansList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(LoadLoanItemTemplate));
        loansSection.Children.Add(loansList);

        // Active loan details
        var loanSection = new StackLayout { BackgroundColor = Colors.White };
        loanSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoanActive"));
        loanSection.Padding = new Thickness(20d, 15d);
        loanSection.Spacing = 0d;
        loanSection.Children.Add(StyledLabel("LabelBaseHeadingBoldStyle", "Loan"));

        var figuresGrid = new Grid
        {
            Padding = new Thickness(0d, 20d, 0d, 0d),
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star)),
            ColumnSpacing = 0d,
            RowSpacing = 0d
        };

        var balancePanel = new StackLayout();
        Grid.SetRow(balancePanel, 0);
        Grid.SetColumn(balancePanel, 0);
        balancePanel.SetBinding(AutomationProperties.NameProperty, new Binding("LoanBalanceAmount", stringFormat: "Loan Balance Value {0}"));
        balancePanel.Padding = new Thickness(0d, 0d, 0d, 15d);
        balancePanel.Spacing = 5d;
        var balanceValue = StyledLabel("LabelBaseHeadingSemiBoldStyle");
        balanceValue.SetBinding(Label.TextProperty, new Binding("LoanBalanceAmount"));
        balancePanel.Children.Add(balanceValue);
        balancePanel.Children.Add(TooltipHeader("Loan Balance"));
        figuresGrid.Children.Add(balancePanel);

        var interestPanel = new StackLayout();
        Grid.SetRow(interestPanel, 0);
        Grid.SetColumn(interestPanel, 1);
        interestPanel.SetBinding(AutomationProperties.NameProperty, new Binding("LoanInterestRate", stringFormat: "Interest Value {0}"));
        interestPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoanInterestRateVisible"));
        interestPanel.Padding = new Thickness(15d, 0d, 0d, 15d);
        interestPanel.Spacing = 5d;
        var interestValue = StyledLabel("LabelBaseHeadingSemiBoldStyle");
        interestValue.SetBinding(Label.TextProperty, new Binding("LoanInterestRate", stringFormat: "{0}%"));
        interestPanel.Children.Add(interestValue);
        interestPanel.Children.Add(TooltipHeader("Loan Interest"));
        figuresGrid.Children.Add(interestPanel);

        var payoffPanel = new StackLayout();
        Grid.SetRow(payoffPanel, 1);
        Grid.SetColumn(payoffPanel, 0);
        payoffPanel.SetBinding(AutomationProperties.NameProperty, new Binding("LoanPayoff", stringFormat: "Loan Pay-off Total Value {0}"));
        payoffPanel.Padding = new Thickness(0d, 0d, 0d, 15d);
        payoffPanel.Spacing = 5d;
        var payoffValue = StyledLabel("LabelBaseHeadingSemiBoldStyle");
        payoffValue.SetBinding(Label.TextProperty, new Binding("LoanPayoff"));
        payoffPanel.Children.Add(payoffValue);
        payoffPanel.Children.Add(TooltipHeader("Loan Pay-off Total"));
        figuresGrid.Children.Add(payoffPanel);

        var accruedPanel = new StackLayout();
        Grid.SetRow(accruedPanel, 1);
        Grid.SetColumn(accruedPanel, 1);
        accruedPanel.SetBinding(AutomationProperties.NameProperty, new Binding("LoanAccruedInterest", stringFormat: "Accrued Interest Value {0}"));
        accruedPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoanAccruedInterestVisible"));
        accruedPanel.Padding = new Thickness(15d, 0d, 0d, 15d);
        accruedPanel.Spacing = 5d;
        var accruedValue = StyledLabel("LabelBaseHeadingSemiBoldStyle");
        accruedValue.SetBinding(Label.TextProperty, new Binding("LoanAccruedInterest"));
        accruedPanel.Children.Add(accruedValue);
        accruedPanel.Children.Add(TooltipHeader("Accrued Interest"));
        figuresGrid.Children.Add(accruedPanel);
        loanSection.Children.Add(figuresGrid);

        var statusGrid = new Grid();
        statusGrid.SetBinding(AutomationProperties.NameProperty, new Binding("LoanInterestStatus", stringFormat: "Status of Loan Interest Value {0}"));
        statusGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWholeLife"));
        statusGrid.Padding = new Thickness(0d, 5d);
        statusGrid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto));
        statusGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto));
        statusGrid.ColumnSpacing = 10d;
        statusGrid.RowSpacing = 15d;

        void AddStatusRow(int row, string caption, string valuePath)
        {
            var captionLabel = StyledLabel("LabelBaseHeadingRegularStyleSlateGray", caption);
            Grid.SetRow(captionLabel, row);
            Grid.SetColumn(captionLabel, 0);
            statusGrid.Children.Add(captionLabel);

            var valueLabel = StyledLabel("LabelBaseHeadingSemiBoldStyle");
            Grid.SetRow(valueLabel, row);
            Grid.SetColumn(valueLabel, 1);
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath));
            valueLabel.HorizontalOptions = LayoutOptions.End;
            statusGrid.Children.Add(valueLabel);
        }

        AddStatusRow(0, "Status of Loan Interest", "LoanInterestStatus");
        AddStatusRow(1, "Next Loan Due Date", "NextLoanInterestDueDate");
        AddStatusRow(2, "Next Loan Interest Due", "NextLoanInterestDueAmount");
        loanSection.Children.Add(statusGrid);
        loansSection.Children.Add(loanSection);

        // Recent activity
        var activityGrid = new Grid { BackgroundColor = Colors.White };
        activityGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoanTransactionsHistoryVisible"));
        activityGrid.Padding = new Thickness(20d, 15d);
        activityGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto));
        activityGrid.RowSpacing = 15d;

        var activityTitle = StyledLabel("LabelBaseHeadingBoldStyle", "Recent Activity");
        Grid.SetRow(activityTitle, 0);
        activityGrid.Children.Add(activityTitle);

        var activityHeader = new Grid
        {
            Padding = new Thickness(0d),
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 10d
        };
        Grid.SetRow(activityHeader, 1);
        var dateHeader = StyledLabel("LabelHeadingBoldStyle", "Date");
        Grid.SetColumn(dateHeader, 0);
        activityHeader.Children.Add(dateHeader);
        var typeHeader = StyledLabel("LabelHeadingBoldStyle", "Type");
        Grid.SetColumn(typeHeader, 1);
        activityHeader.Children.Add(typeHeader);
        var amountHeader = StyledLabel("LabelHeadingBoldStyle", "Amount");
        Grid.SetColumn(amountHeader, 2);
        amountHeader.HorizontalOptions = LayoutOptions.End;
        activityHeader.Children.Add(amountHeader);
        activityGrid.Children.Add(activityHeader);

        var transactionsList = new CustomListView();
        Grid.SetRow(transactionsList, 2);
        transactionsList.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(0d));
        transactionsList.SetBinding(CustomListView.ItemSourceProperty, new Binding("LoanTransactionsList"));
        transactionsList.ItemSpacing = 10d;
        transactionsList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(typeof(TransactionItemTemplate)));
        activityGrid.Children.Add(transactionsList);

        var seeAllLink = new CustomLink();
        Grid.SetRow(seeAllLink, 3);
        seeAllLink.SetValue(CustomLink.TextProperty, "See All");
        seeAllLink.SetBinding(CustomLink.CommandProperty, new Binding("SeeAllTransactionsCommand"));
        activityGrid.Children.Add(seeAllLink);
        loansSection.Children.Add(activityGrid);

        // Funds available
        var fundsSection = new StackLayout
        {
            BackgroundColor = Colors.White,
            Padding = new Thickness(20d, 15d),
            Spacing = 15d
        };
        fundsSection.Children.Add(StyledLabel("LabelBaseHeadingBoldStyle", "Funds Available"));

        var cashPanel = new StackLayout();
        cashPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCashAvailableForFundRequest"));
        cashPanel.Padding = new Thickness(0d);
        cashPanel.Spacing = 0d;
        cashPanel.Children.Add(StyledLabel("LabelBaseHeadingRegularStyleSlateGray", "Cash Available For Funds"));
        var cashValue = StyledLabel("LabelHighlight1RegularStyle");
        cashValue.SetBinding(Label.TextProperty, new Binding("CashAvailableForLoan"));
        cashPanel.Children.Add(cashValue);

        var eligiblePanel = new StackLayout();
        eligiblePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEligibleForFunds"));
        eligiblePanel.Padding = new Thickness(0d, 15d, 0d, 0d);
        eligiblePanel.Spacing = 0d;

        var loanAmount = new Label();
        loanAmount.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEligibleForLoan"));
        loanAmount.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHighlight1RegularStyle"));
        loanAmount.SetBinding(Label.TextProperty, new Binding("LoanAmountEligibility"));
        eligiblePanel.Children.Add(loanAmount);

        var loanCaption = new Label();
        loanCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEligibleForLoan"));
        loanCaption.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
        loanCaption.Text = "Available for Loan";
        loanCaption.Margin = new Thickness(0d, 0d, 0d, 15d);
        eligiblePanel.Children.Add(loanCaption);

        var withdrawalAmount = new Label();
        withdrawalAmount.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEligibleForWithdrawal"));
        withdrawalAmount.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelHighlight1RegularStyle"));
        withdrawalAmount.SetBinding(Label.TextProperty, new Binding("WithdrawalAmountEligibility"));
        eligiblePanel.Children.Add(withdrawalAmount);

        var withdrawalCaption = new Label();
        withdrawalCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEligibleForWithdrawal"));
        withdrawalCaption.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
        withdrawalCaption.Text = "Available for Withdrawal";
        withdrawalCaption.Margin = new Thickness(0d, 0d, 0d, 15d);
        eligiblePanel.Children.Add(withdrawalCaption);

        var ineligibleError = new Label();
        ineligibleError.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIneligibleForLoanOrWithdrawal"));
        ineligibleError.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"));
        ineligibleError.SetBinding(Label.TextProperty, new Binding("LoanOrWithdrawalIneligibleError"));
        ineligibleError.Margin = new Thickness(0d, 0d, 0d, 15d);
        eligiblePanel.Children.Add(ineligibleError);

        var requestFundsButton = new CustomButton();
        requestFundsButton.SetValue(VisualElement.StyleProperty, GetStaticResource("ButtonGreenStyle"));
        requestFundsButton.SetValue(CustomButton.TextProperty, "Request Funds");
        requestFundsButton.SetBinding(CustomButton.CommandProperty, new Binding("RequestFundsCommand"));
        requestFundsButton.Margin = new Thickness(20d, 10d);
        eligiblePanel.Children.Add(requestFundsButton);
        cashPanel.Children.Add(eligiblePanel);

        var formsLink = new CustomLink();
        formsLink.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEligibleForFunds", converter: InverseBoolean()));
        formsLink.SetValue(CustomLink.TextProperty, "View policy forms to request funds");
        formsLink.Margin = new Thickness(0d, 15d, 0d, 10d);
        formsLink.SetBinding(CustomLink.CommandProperty, new Binding("LoadFormsCommand"));
        formsLink.SetValue(CustomLink.CommandParameterProperty, "LOAN");
        cashPanel.Children.Add(formsLink);
        fundsSection.Children.Add(cashPanel);

        var cashUnavailableLabel = new Label();
        cashUnavailableLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCashAvailableForFundRequest", converter: InverseBoolean()));
        cashUnavailableLabel.SetBinding(Label.FormattedTextProperty, new Binding("CashUnavaialbleError"));
        fundsSection.Children.Add(cashUnavailableLabel);
        loansSection.Children.Add(fundsSection);

        content.Children.Add(loansSection);
        scrollView.Content = content;
        Content = scrollView;
    }

    /// <summary>
    /// Resolves like a XAML StaticResource: this view's own dictionary wins over the application's,
    /// and a key found in neither throws instead of returning null.
    /// </summary>
    private object GetStaticResource(string key)
    {
        // The view's own dictionary is checked first, so a key defined here overrides the
        // application's.
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Application.Current can be null, and then only the view's own dictionary counts.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        // An unknown key fails while the view is being built, rather than leaving a label
        // unstyled.
        throw new XamlParseException($"StaticResource not found for key {key}");
    }
}
