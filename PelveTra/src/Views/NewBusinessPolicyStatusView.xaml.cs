using System.Net.Http.Headers;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelveTra.Business;
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
#if ANDROID
using Microsoft.Maui.Platform;
using static Android.Media.MediaPlayer;
using static Microsoft.Maui.ApplicationModel.Permissions;
#endif
#if IOS
using PelveTra.iOS.DependencyService;
#endif

namespace PelveTra.Views
{
    public partial class NewBusinessPolicyStatusView : BaseView
    {
        private NewBusinessPolicyStatusView @this;
        private ScrollView scrollView;
        private AppSettingsMenu appMenu;

        public NewBusinessPolicyStatusView()
        {
            InitializeComponent();
            // The settings menu starts one screen width to the right, off screen.
            appMenu.TranslationX = App.ScreenWidth;
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private void InitializeComponent()
        {
            @this = this;

            var rootGrid = new Grid
            {
                BackgroundColor = (Color)GetStaticResource("BACKGROUND_GRAY"),
                RowSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));

            var pageHeader = new PageHeader();
            Grid.SetRow(pageHeader, 0);
            pageHeader.PageRightNavigationTapped += OnPageRightNavigationTapped;
            rootGrid.Children.Add(pageHeader);

            var contentGrid = new Grid
            {
                BackgroundColor = (Color)GetStaticResource("BACKGROUND_GRAY"),
                Padding = new Thickness(10, 15),
                RowSpacing = 2
            };
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            Grid.SetRow(contentGrid, 1);

            var headerStack = new StackLayout
            {
                BackgroundColor = Colors.White,
                Padding = new Thickness(20, 15),
                Spacing = 10
            };
            Grid.SetRow(headerStack, 0);
            headerStack.SetBinding(VisualElement.IsVisibleProperty, "IsNBPolicyStatusAvailable");

            var productLabel = new Label
            {
                Style = (Style)GetStaticResource("LabelBaseHeadingBoldStyle")
            };
            productLabel.SetBinding(Label.TextProperty, new Binding("ProductClass", stringFormat: "Your {0} Policy Application Status"));
            headerStack.Children.Add(productLabel);

            var policyNumberLabel = new Label
            {
                Style = (Style)GetStaticResource("LabelBaseHeadingRegularStyle")
            };
            policyNumberLabel.SetBinding(Label.TextProperty, new Binding("PolicyNumber", stringFormat: "Policy# {0}"));
            headerStack.Children.Add(policyNumberLabel);

            contentGrid.Children.Add(headerStack);

            scrollView = new ScrollView
            {
                BackgroundColor = Colors.White,
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(scrollView, 1);
            scrollView.SetBinding(VisualElement.IsVisibleProperty, "IsNBPolicyStatusAvailable");
            scrollView.Scrolled += OnPageScrolled;

            var statusStack = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 20
            };

            var statusListView = new CustomListView();
            statusListView.SetBinding(CustomListView.ItemSourceProperty, "ApplicationStatusList");
            statusListView.ItemSpacing = 3;
            var statusTemplate = new DataTemplate(CreateStatusStepView);
            statusListView.SetValue(CustomListView.ItemTemplateProperty, statusTemplate);
            statusStack.Children.Add(statusListView);

            var endStack = new HorizontalStackLayout
            {
                Padding = new Thickness(0),
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var leftSeparator = new BoxView
            {
                Style = (Style)GetStaticResource("HorizontalSeparatorSilverStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            endStack.Children.Add(leftSeparator);

            var endLabel = new Label
            {
                Margin = new Thickness(0, -2, 0, 0),
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("LabelBaseHeadingRegularStyle"),
                Text = "End of your application process",
                VerticalOptions = LayoutOptions.Center
            };
            endStack.Children.Add(endLabel);

            var rightSeparator = new BoxView
            {
                Style = (Style)GetStaticResource("HorizontalSeparatorSilverStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            endStack.Children.Add(rightSeparator);

            statusStack.Children.Add(endStack);
            scrollView.Content = statusStack;
            contentGrid.Children.Add(scrollView);

            var errorStack = new StackLayout
            {
                Padding = new Thickness(35, 35, 35, 120),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(errorStack, 2);
            errorStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNBPolicyStatusAvailable", converter: (IValueConverter)GetStaticResource("InverseBoolean")));

            var errorImage = new Image
            {
                Source = ImageSource.FromFile("nbstatus_error.png"),
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center
            };
            errorStack.Children.Add(errorImage);

            var errorTitleLabel = new Label
            {
                Style = (Style)GetStaticResource("LabelBaseHeadingBoldStyle"),
                Text = "Oops! We couldn't get your latest status.",
                Margin = new Thickness(0, 30, 0, 10),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            errorStack.Children.Add(errorTitleLabel);

            var errorMessageLabel = new Label
            {
                Style = (Style)GetStaticResource("LabelBaseHeadingRegularStyleSlateGray"),
                Text = "Make sure your device is connected to the internet. Otherwise, please try again later.",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            errorStack.Children.Add(errorMessageLabel);

            contentGrid.Children.Add(errorStack);
            rootGrid.Children.Add(contentGrid);

            var contactAgentImage = new Image
            {
                Source = ImageSource.FromFile("contact_agent.png"),
                HeightRequest = 60,
                Margin = new Thickness(0, 0, 20, 20),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRowSpan(contactAgentImage, 2);
            contactAgentImage.SetBinding(VisualElement.IsVisibleProperty, "IsAgentDetailsAvailable");
            var contactAgentTap = new TapGestureRecognizer();
            contactAgentTap.SetBinding(TapGestureRecognizer.CommandProperty, "AgentDetailsPopupCommand");
            contactAgentImage.GestureRecognizers.Add(contactAgentTap);
            rootGrid.Children.Add(contactAgentImage);

            var agentDetailsPopup = new AgentDetailsPopup();
            agentDetailsPopup.SetBinding(VisualElement.IsVisibleProperty, "IsAgentDetailsPopupVisible");
            Grid.SetRowSpan(agentDetailsPopup, 2);
            rootGrid.Children.Add(agentDetailsPopup);

            appMenu = new AppSettingsMenu();
            Grid.SetRowSpan(appMenu, 2);
            appMenu.HideAppMenuTapped += OnHideAppMenuTapped;
            rootGrid.Children.Add(appMenu);

            PageContent = rootGrid;
        }

        private void OnPageRightNavigationTapped(object sender, EventArgs e)
        {
            // Slides the settings menu in from the right edge, as NewBusinessPolicyListView does.
            appMenu.TranslateTo(0, 0, 250, Easing.Linear);
            DependencyProvider.Instance.GetInstance<IUserActivityDataManager>().LogUAEvent(ActivityEventType.MENUOPEN, "", "", null);
        }

        private void OnHideAppMenuTapped(object sender, EventArgs e)
        {
            appMenu.TranslateTo(App.ScreenWidth, 0, 250, Easing.Linear);
        }

        private void OnPageScrolled(object sender, ScrolledEventArgs e)
        {
            // The status list scrolls on its own below the fixed header; nothing else follows it.
        }
    }
}
