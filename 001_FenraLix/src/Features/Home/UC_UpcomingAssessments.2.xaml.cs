/*
 * Builds the view in code, placing a rounded "no assessments" panel and a linear carousel in the
 * same grid cell; the AssessmentsAvailable bindings (one through an inverting converter) let one
 * show at a time.
 */
using Syncfusion.SfCarousel.XForms;
using Syncfusion.XForms.Border;
using FenraLix.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_UpcomingAssessments : Grid
    {
        public UC_UpcomingAssessments()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            var itemTemplateLoader = new AssessmentCarouselItemTemplateLoader();
            var assessmentCarouselItemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { assessmentCarouselItemTemplate, resources, this };
            itemTemplateLoader.root = this;
            resources.Add("assessmentCarouselItemTemplate", assessmentCarouselItemTemplate);

            Home = this;
            Resources = resources;
            ColumnSpacing = 0;
            RowSpacing = 0;
            Padding = new Thickness(0);
            Margin = OnPlatformValue(new Thickness(0, 0, 0, 10), new Thickness(0, 0, 0, 10));

            var noAssessmentsBorder = new SfBorder
            {
                HeightRequest = 100,
                Margin = new Thickness(15, 0, 15, 0),
                VerticalOptions = LayoutOptions.Center,
                BorderWidth = 0,
                CornerRadius = new Thickness(10)
            };
            Grid.SetRow(noAssessmentsBorder, 0);
            Grid.SetColumn(noAssessmentsBorder, 0);
            noAssessmentsBorder.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AssessmentsAvailable", converter: new InverseBoolenaConverter()));

            var noAssessmentsLabel = new Label
            {
                Style = (Style)FindStaticResource("CarouselCapitalFontStyle"),
                TextColor = (Color)FindStaticResource("WhiteColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            noAssessmentsLabel.SetBinding(Label.TextProperty, "NoAssessmentsText");
            noAssessmentsBorder.Content = noAssessmentsLabel;
            Children.Add(noAssessmentsBorder);

            var carousel = new SfCarousel
            {
                ItemTemplate = assessmentCarouselItemTemplate,
                ViewMode = ViewMode.Linear,
                ItemSpacing = 0,
                LoadMoreItemsCount = 5,
                ItemWidth = OnPlatformValue(360, 300),
                ItemHeight = OnPlatformValue(110, 95),
                HeightRequest = OnPlatformValue(120d, 95d)
            };
            assessmentCarousel = carousel;
            carousel.SetBinding(VisualElement.IsVisibleProperty, "AssessmentsAvailable");
            carousel.SetBinding(SfCarousel.ItemsSourceProperty, "Assessments");
            carousel.SetBinding(SfCarousel.AllowLoadMoreProperty, "EnableAssessmentsLoadMore");
            Grid.SetRow(carousel, 0);
            Grid.SetColumn(carousel, 0);

            var loadMoreView = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            loadMoreView.Children.Add(new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("DarkBlueColor"),
                WidthRequest = 12
            });

            var loadMoreBorder = new SfBorder
            {
                BorderWidth = 0,
                CornerRadius = new Thickness(10),
                HasShadow = true,
                ShadowColor = Color.Gray
            };
            var loadMoreGrid = new Grid
            {
                BackgroundColor = (Color)FindStaticResource("WhiteColor"),
                ColumnSpacing = 0
            };
            loadMoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            loadMoreGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var loadMoreLabel = new Label
            {
                Text = "Load More",
                Style = (Style)FindStaticResource("CarouselTitleBoldStyle"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 0)
            };
            Grid.SetRow(loadMoreLabel, 0);
            Grid.SetColumn(loadMoreLabel, 0);
            loadMoreGrid.Children.Add(loadMoreLabel);
            loadMoreBorder.Content = loadMoreGrid;
            loadMoreView.Children.Add(loadMoreBorder);

            carousel.LoadMoreView = loadMoreView;
            Children.Add(carousel);
        }

        private static object FindStaticResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static T OnPlatformValue<T>(T android, T iOS)
        {
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            // Platforms other than Android and iOS get default(T), so sizes come out zero and
            // margins empty.
            return default(T);
        }
    }
}
