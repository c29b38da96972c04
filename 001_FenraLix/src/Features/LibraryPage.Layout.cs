/*
 * Builds the library page's layout in code: a header row above a body whose two side columns are
 * auto-sized on iOS and zero-width elsewhere. The center cell overlaps three sections (loans,
 * requests, fees), each shown by a bound flag and holding a list plus an empty-data label. Labels
 * are created before their lists because each list's visibility follows its label, and the
 * templates must be in Resources before the lists look them up.
 */
namespace FenraLix.Features
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfPullToRefresh.XForms;
    using FenraLix.Converters;
    using FenraLix.Features.GlobalUserControls;

    /// <summary>
    /// Library page.
    /// </summary>
    public partial class LibraryPage : ContentPage
    {
        private LibraryPage LibraryPageModel;
        private SfListView reqListView;
        private Label noLoanMsgLabel;
        private SfListView feesListView;
        private Label noReqMsgLabel;
        private SfListView loanListView;
        private Label noFeesMsgLabel;

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A dynamic resource re-applies the color if that resource is later replaced.
            SetDynamicResource(BackgroundColorProperty, "BlueBackgroundColor");
        }

        private void InitializeComponent()
        {
            LibraryPageModel = this;
            StyleId = "LibraryPageModel";

            Resources = new ResourceDictionary
            {
                { "LoanItemTemplate", CreateDueItemTemplate() },
                { "RequestItemTemplate", LoadDataTemplate() },
                { "FeesItemTemplate", new DataTemplate(new ChargeItemTemplate().LoadDataTemplate) }
            };

            Title = "Library";
            NavigationPage.SetBackButtonTitle(this, "");

            var sideColumnWidth = Device.RuntimePlatform == Device.iOS ? GridLength.Auto : new GridLength(0);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = sideColumnWidth });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = sideColumnWidth });

            var headerView = new ContentView
            {
                BackgroundColor = (Color)Application.Current.Resources["DarkBlueColor"],
                Content = new SegmentControlHeader()
            };
            Grid.SetRow(headerView, 0);
            Grid.SetColumnSpan(headerView, 3);
            rootGrid.Children.Add(headerView);

            var leftPadding = new BoxView
            {
                BackgroundColor = (Color)Application.Current.Resources["LightBlueColor"],
                WidthRequest = 45,
                VerticalOptions = LayoutOptions.Fill
            };
            leftPadding.SetBinding(IsVisibleProperty, "ShowExtraPadding");
            Grid.SetRow(leftPadding, 1);
            Grid.SetColumn(leftPadding, 0);
            rootGrid.Children.Add(leftPadding);

            var contentGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["LightBlueColor"],
                ColumnSpacing = 0
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Grid.SetRow(contentGrid, 1);
            Grid.SetColumn(contentGrid, 1);

            var backgroundImage = new Image
            {
                Source = "building2.png",
                Aspect = Aspect.AspectFill,
                Opacity = 0.3
            };
            Grid.SetRow(backgroundImage, 0);
            Grid.SetColumn(backgroundImage, 0);
            contentGrid.Children.Add(backgroundImage);

            noLoanMsgLabel = CreateMessageLabel("No Loan Data Available", "ShowNoLoanDataMsg");
            noLoanMsgLabel.StyleId = "noLoanMsgLabel";
            reqListView = CreateListView(noLoanMsgLabel, "LoansList", "LoanItemTemplate");
            reqListView.StyleId = "reqListView";
            contentGrid.Children.Add(CreateSection("ShowLoans", reqListView, noLoanMsgLabel));

            noReqMsgLabel = CreateMessageLabel("No Loan Requests Available", "ShowNoRequestsDataMsg");
            noReqMsgLabel.StyleId = "noReqMsgLabel";
            feesListView = CreateListView(noReqMsgLabel, "RequestList", "RequestItemTemplate");
            feesListView.StyleId = "feesListView";
            contentGrid.Children.Add(CreateSection("ShowRequests", feesListView, noReqMsgLabel));

            noFeesMsgLabel = CreateMessageLabel("No Loan Fees Available", "ShowNoFeesDataMsg");
            noFeesMsgLabel.StyleId = "noFeesMsgLabel";
            loanListView = CreateListView(noFeesMsgLabel, "FeeList", "FeesItemTemplate");
            loanListView.StyleId = "loanListView";
            contentGrid.Children.Add(CreateSection("ShowFees", loanListView, noFeesMsgLabel));

            rootGrid.Children.Add(contentGrid);

            var rightPadding = new BoxView
            {
                BackgroundColor = (Color)Application.Current.Resources["LightBlueColor"],
                WidthRequest = 45,
                VerticalOptions = LayoutOptions.Fill
            };
            rightPadding.SetBinding(IsVisibleProperty, "ShowExtraPadding");
            Grid.SetRow(rightPadding, 1);
            Grid.SetColumn(rightPadding, 2);
            rootGrid.Children.Add(rightPadding);

            var pullToRefresh = new SfPullToRefresh
            {
                ProgressStrokeColor = (Color)Application.Current.Resources["DarkBlueColor"],
                PullableContent = rootGrid
            };
            pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, "IsPullRefreshBusy");
            pullToRefresh.SetBinding(SfPullToRefresh.RefreshCommandProperty, "RefreshCommand");

            Content = pullToRefresh;
        }

        private Label CreateMessageLabel(string text, string visibilityPath)
        {
            var label = new Label
            {
                Text = text,
                Style = (Style)Application.Current.Resources["CarouselCapitalFontStyle"],
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 20, 0, 0),
                TextColor = (Color)Application.Current.Resources["BlackColor"]
            };
            // The binding path resolves against the page's inherited BindingContext.
            label.SetBinding(IsVisibleProperty, visibilityPath);
            return label;
        }

        private SfListView CreateListView(Label messageLabel, string itemsPath, string templateKey)
        {
            // The Resources indexer throws if the template key was not added in
            // InitializeComponent.
            var listView = new SfListView
            {
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                ItemTemplate = (DataTemplate)Resources[templateKey],
                ItemSpacing = new Thickness(0),
                AutoFitMode = AutoFitMode.DynamicHeight,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0)
            };
            // Visibility comes from the label's IsVisible through InverseBoolenaConverter, so the
            // label's bound flag drives both controls.
            listView.SetBinding(IsVisibleProperty, new Binding("IsVisible", converter: new InverseBoolenaConverter(), source: messageLabel));
            listView.SetBinding(SfListView.ItemsSourceProperty, itemsPath);
            return listView;
        }

        private static Grid CreateSection(string visibilityPath, SfListView listView, Label messageLabel)
        {
            var section = new Grid();
            section.SetBinding(IsVisibleProperty, visibilityPath);
            // Every section lands in the same cell; the bound flags decide which one is visible.
            Grid.SetRow(section, 0);
            Grid.SetColumn(section, 0);
            section.Children.Add(listView);
            section.Children.Add(messageLabel);
            return section;
        }
    }
}
