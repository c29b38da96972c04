/*
 * Builds the help desk page's view tree in code and wraps it in a pull-to-refresh control. A
 * background image, a bound content stack and an error label share the single cell of one grid.
 * The stack is bound to ITHelpDeskDataAvail directly, and the error label to the same flag through
 * InverseBoolenaConverter. Each tappable element gets a recognizer from CreateTapGesture.
 * Resources come from the application dictionary, and PlatformValue picks values per platform.
 */
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using FenraLix.Converters;
using FenraLix.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    public partial class ItHelpDeskPage : ContentPage
    {
        /// <summary>
        /// Initializes new instance of the <see cref="ItHelpDeskPage"/> class
        /// </summary>
        public ItHelpDeskPage()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            Title = "IT Help Desk";
            NavigationPage.SetBackButtonTitle(this, "");

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = GetResource<Color>("LightBlueColor")
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var backgroundImage = new Image
            {
                Source = "building1.png",
                Aspect = Aspect.AspectFill,
                Opacity = 0.3
            };
            mainGrid.Children.Add(backgroundImage, 0, 0);

            var contentStack = new StackLayout
            {
                Padding = PlatformValue(new Thickness(15), new Thickness(15))
            };
            contentStack.SetBinding(VisualElement.IsVisibleProperty, "ITHelpDeskDataAvail");

            // Frequently asked questions banner
            var askItFrame = new CustomFrame
            {
                CornerRadius = 10,
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("DarkBlueColor"),
                Margin = new Thickness(0, 0, 0, 15)
            };
            askItFrame.GestureRecognizers.Add(CreateTapGesture("ASKIT"));

            var askItGrid = new Grid { ColumnSpacing = 0 };
            askItGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            askItGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            askItGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var askItTitleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            askItTitleStack.Children.Add(new Label
            {
                Text = "AskIT",
                TextColor = Color.White,
                FontFamily = GetResource<string>("AltisBold"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = PlatformValue(16d, 14d)
            });
            askItTitleStack.Children.Add(new Label
            {
                Text = "(frequently asked questions)",
                TextColor = GetResource<Color>("WhiteColor"),
                FontFamily = GetResource<string>("AltisRegular"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = PlatformValue(14d, 12d)
            });
            askItGrid.Children.Add(askItTitleStack, 0, 0);

            var askItIndicator = new Label
            {
                Text = "\uF08E",
                Style = GetResource<Style>("ExternalIndicatorStyle"),
                TextColor = GetResource<Color>("WhiteColor"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 10, 0)
            };
            askItGrid.Children.Add(askItIndicator, 1, 0);

            askItFrame.Content = askItGrid;
            contentStack.Children.Add(askItFrame);

            // Contact section
            var contactFrame = new CustomFrame
            {
                CornerRadius = 10,
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("WhiteColor")
            };

            var contactBorder = new SfBorder
            {
                BorderWidth = 0,
                CornerRadius = new Thickness(10),
                BackgroundColor = GetResource<Color>("WhiteColor")
            };

            var contactGrid = new Grid
            {
                Padding = PlatformValue(new Thickness(15, 15, 15, 20), new Thickness(10, 10, 10, 15))
            };
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var contactTitle = new Label
            {
                Text = "Contact the IT Help Desk",
                Style = GetResource<Style>("CarouselTitleBoldStyle")
            };
            Grid.SetRow(contactTitle, 0);
            contactGrid.Children.Add(contactTitle);

            var openTextLabel = new Label
            {
                Style = GetResource<Style>("CarouselContentStyle")
            };
            openTextLabel.SetBinding(Label.TextProperty, "HelpDeskData.OpenText");
            Grid.SetRow(openTextLabel, 1);
            contactGrid.Children.Add(openTextLabel);

            var alertTextLabel = new Label
            {
                Style = GetResource<Style>("List2WarningFontStyle"),
                FontSize = 12
            };
            alertTextLabel.SetBinding(Label.TextProperty, "HelpDeskData.AlertText");
            Grid.SetRow(alertTextLabel, 2);
            contactGrid.Children.Add(alertTextLabel);

            var contactOptionsGrid = new Grid
            {
                ColumnSpacing = 20,
                RowSpacing = 20,
                Margin = new Thickness(0, 10, 0, 0)
            };
            contactOptionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactOptionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            contactOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            contactOptionsGrid.Children.Add(CreateContactTile("\uF095", "Phone", "PHONE", TextAlignment.End, false), 0, 0);
            contactOptionsGrid.Children.Add(CreateContactTile("\uF0AC", "Log Call Online", "ONLINE", TextAlignment.Center, true), 1, 0);
            contactOptionsGrid.Children.Add(CreateContactTile("\uF0E0", "Email", "EMAIL", TextAlignment.Center, false), 0, 1);

            Grid.SetRow(contactOptionsGrid, 3);
            contactGrid.Children.Add(contactOptionsGrid);

            contactBorder.Content = contactGrid;
            contactFrame.Content = contactBorder;
            contentStack.Children.Add(contactFrame);

            mainGrid.Children.Add(contentStack, 0, 0);

            // Shown when no help desk data is available
            var errorLabel = new Label
            {
                Style = GetResource<Style>("CarouselCapitalFontStyle"),
                TextColor = GetResource<Color>("BlackColor"),
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 20, 0, 0)
            };
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ITHelpDeskDataAvail", converter: new InverseBoolenaConverter()));
            errorLabel.SetBinding(Label.TextProperty, "HelpDeskDataError");
            mainGrid.Children.Add(errorLabel, 0, 0);

            var pullToRefresh = new SfPullToRefresh
            {
                ProgressStrokeColor = GetResource<Color>("DarkBlueColor")
            };
            pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, "IsBusy");
            pullToRefresh.SetBinding(SfPullToRefresh.RefreshCommandProperty, "RefreshCommand");
            pullToRefresh.PullableContent = mainGrid;

            Content = pullToRefresh;
        }

        private CustomFrame CreateContactTile(string icon, string title, string commandParameter, TextAlignment titleVerticalAlignment, bool showExternalIndicator)
        {
            var tileFrame = new CustomFrame
            {
                CornerRadius = 10,
                BorderColor = GetResource<Color>("MediumBlueColor"),
                Padding = new Thickness(0, 10, 0, 15)
            };

            var tileGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 10
            };
            tileGrid.GestureRecognizers.Add(CreateTapGesture(commandParameter));
            tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The fixed 40-unit row matches the icon's 40-point font size.
            tileGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            tileGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var iconLabel = new Label
            {
                Text = icon,
                TextColor = GetResource<Color>("DarkBlueColor"),
                FontFamily = GetResource<string>("FontAwesomeLight"),
                FontSize = 40,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            tileGrid.Children.Add(iconLabel, 0, 0);

            if (showExternalIndicator)
            {
                var indicatorLabel = new Label
                {
                    Text = "\uF08E",
                    Style = GetResource<Style>("ExternalIndicatorStyle"),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0, 0, 10, 0)
                };
                // The indicator shares the icon's cell and is aligned to its top-right corner, so
                // it overlays the icon rather than taking space of its own.
                tileGrid.Children.Add(indicatorLabel, 0, 0);
            }

            // Only the phone tile passes TextAlignment.End here; the other two tiles pass Center.
            var titleLabel = new Label
            {
                Text = title,
                TextColor = GetResource<Color>("DarkBlueColor"),
                FontFamily = GetResource<string>("AltisMedium"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = titleVerticalAlignment,
                FontSize = PlatformValue(14d, 16d)
            };
            tileGrid.Children.Add(titleLabel, 0, 1);

            tileFrame.Content = tileGrid;
            return tileFrame;
        }

        private static TapGestureRecognizer CreateTapGesture(string commandParameter)
        {
            var tapGesture = new TapGestureRecognizer
            {
                CommandParameter = commandParameter,
                NumberOfTapsRequired = 1
            };
            // The path resolves against the BindingContext the recognizer inherits from the page.
            // CommandParameter then tells the command which of ASKIT, PHONE, ONLINE or EMAIL was
            // tapped.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ButtonTapCommand");
            return tapGesture;
        }

        private static T GetResource<T>(string key)
        {
            // This is a direct cast, so a value of another type under the key throws.
            return (T)Application.Current.Resources[key];
        }

        private static T PlatformValue<T>(T android, T ios)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                // Any other platform gets default(T). For example, PlatformValue(16d, 14d) yields
                // 16 on Android, 14 on iOS and 0 elsewhere, and a Thickness comes back as zero
                // padding.
                default:
                    return default(T);
            }
        }
    }
}
