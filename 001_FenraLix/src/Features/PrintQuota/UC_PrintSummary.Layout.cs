/*
 * Builds the print quota summary view in code and binds it to the view model through
 * BindingContext paths. BuildSummary first rebuilds the control's resource dictionary and then
 * adds two children: an error label and a summary panel, both bound to PrintSummaryAvailable. The
 * summary panel holds a quota grid with a doughnut chart, then a usage list and an allowance list,
 * each followed by an empty-state label. The static helpers build repeated labels and headers,
 * choose margins per platform and read shared styles from Application.Current.Resources.
 */
using Syncfusion.SfChart.XForms;
using FenraLix.Converters;
using Xamarin.Forms;

namespace FenraLix.Features.PrintQuota
{
    public partial class UC_PrintSummary : StackLayout
    {
        private void BuildSummary()
        {
            // The same collection is stored under "Colors" and set as the doughnut's
            // CustomBrushes, so the page and the chart read one set of colors.
            var colors = new ChartColorCollection
            {
                Color.FromRgb(0, 82, 160),
                Color.FromRgb(226, 232, 242)
            };

            // The usage template must be read here, before Resources is replaced below; the new
            // dictionary does not contain the old entries, so the template is carried over by
            // hand.
            var usageItemTemplate = (DataTemplate)Resources["UsageItemTemplate"];
            // The method group LoadDataTemplate becomes the template's factory, and the row
            // template receives this control through parentValues.
            var allowanceItemTemplate = new DataTemplate(new AllowanceRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

            Resources = new ResourceDictionary
            {
                { "Colors", colors },
                { "UsageItemTemplate", usageItemTemplate },
                { "AllowanceItemTemplate", allowanceItemTemplate }
            };
            // The error label and the summary panel are bound to the same PrintSummaryAvailable
            // property, one of them through InverseBoolenaConverter.
            Spacing = 0;

            var errorLabel = new Label
            {
                Style = GetResource<Style>("CarouselCapitalFontStyle"),
                TextColor = GetResource<Color>("BlackColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 20, 0, 0)
            };
            // With no source given, the path resolves against the label's inherited
            // BindingContext.
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PrintSummaryAvailable", converter: new InverseBoolenaConverter()));
            errorLabel.SetBinding(Label.TextProperty, "PrintError");
            Children.Add(errorLabel);

            var summaryLayout = new StackLayout { Spacing = 0 };
            summaryLayout.SetBinding(VisualElement.IsVisibleProperty, "PrintSummaryAvailable");

            var quotaLayout = new StackLayout
            {
                BackgroundColor = GetResource<Color>("WhiteColor"),
                Orientation = StackOrientation.Horizontal
            };

            // A Grid with no declared definitions gets its rows and columns from the cells the
            // children are placed in.
            var quotaGrid = new Grid
            {
                Margin = PlatformThickness(new Thickness(15, 15, 0, 15), new Thickness(10, 10, 0, 10))
            };

            var titleLabel = new Label
            {
                Text = "Quota Summary",
                Style = GetResource<Style>("ListGroupTitleBoldStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // The four-index overload spans columns 0 to 2 (exclusive) and row 0, so the title
            // sits across both the caption column and the amount column.
            quotaGrid.Children.Add(titleLabel, 0, 2, 0, 1);

            // The two-index overload is (column, row): captions go in column 0 and amounts in
            // column 1, on rows 1 to 3 below the title.
            quotaGrid.Children.Add(CreateCaptionLabel("Balance:"), 0, 1);
            quotaGrid.Children.Add(CreateAmountLabel("PrintData.Balance"), 1, 1);
            quotaGrid.Children.Add(CreateCaptionLabel("Usage:"), 0, 2);
            quotaGrid.Children.Add(CreateAmountLabel("PrintData.Usage"), 1, 2);
            quotaGrid.Children.Add(CreateCaptionLabel("Allowance:"), 0, 3);
            quotaGrid.Children.Add(CreateAmountLabel("PrintData.Quota"), 1, 3);

            quotaLayout.Children.Add(quotaGrid);

            var chart = new SfChart
            {
                WidthRequest = 110,
                HeightRequest = 110,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ChartPadding = new Thickness(0),
                Margin = PlatformThickness(new Thickness(0, 15, 15, 15), new Thickness(0, 10, 10, 10))
            };

            var doughnutSeries = new DoughnutSeries
            {
                DoughnutCoefficient = 0.85,
                CircularCoefficient = 0.99,
                EnableDataPointSelection = false,
                StrokeColor = GetResource<Color>("DarkBlueColor"),
                StrokeWidth = 0,
                ColorModel = new ChartColorModel
                {
                    Palette = (ChartColorPalette)5,
                    CustomBrushes = colors
                }
            };
            // The series draws one segment per item in QuotaSeries, and the segments take their
            // colors from CustomBrushes.
            doughnutSeries.SetBinding(ChartSeries.ItemsSourceProperty, "QuotaSeries");

            var centerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            var percentageLabel = new Label
            {
                TextColor = GetResource<Color>("DarkBlueColor"),
                FontSize = 19,
                FontFamily = GetResource<string>("AltisMedium"),
                WidthRequest = 80,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // With source: this, the path is resolved from the control itself, so it reads the
            // control's own BindingContext rather than the context the label inherits inside the
            // chart's CenterView.
            percentageLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.PercentageRemaining", source: this));
            centerLayout.Children.Add(percentageLabel);

            centerLayout.Children.Add(new Label
            {
                Text = "Remaining",
                Style = GetResource<Style>("List3FontStyle"),
                HorizontalTextAlignment = TextAlignment.Center
            });

            // The center layout is drawn inside the doughnut hole, so the percentage and the
            // caption appear in the middle of the ring.
            doughnutSeries.CenterView = centerLayout;
            chart.Series.Add(doughnutSeries);
            quotaLayout.Children.Add(chart);
            summaryLayout.Children.Add(quotaLayout);

            summaryLayout.Children.Add(CreateSectionHeader("Recent Print Usage"));

            var usageList = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = GetResource<Color>("WhiteColor")
            };
            usageList.SetBinding(BindableLayout.ItemsSourceProperty, "PrintData.UsageList");
            // BindableLayout creates one child from the template for each item in UsageList.
            BindableLayout.SetItemTemplate(usageList, usageItemTemplate);
            summaryLayout.Children.Add(usageList);

            // The empty-state label has its own flag path, PrintSummaryUsageAvail, which is
            // separate from the list's items.
            summaryLayout.Children.Add(CreateEmptyLabel("PrintSummaryUsageAvail", "No Recent Print Usage data available"));

            summaryLayout.Children.Add(CreateSectionHeader("Recent Allowance Top-ups"));

            var allowanceList = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = GetResource<Color>("WhiteColor")
            };
            allowanceList.SetBinding(BindableLayout.ItemsSourceProperty, "PrintData.AllowanceList");
            BindableLayout.SetItemTemplate(allowanceList, allowanceItemTemplate);
            summaryLayout.Children.Add(allowanceList);

            summaryLayout.Children.Add(CreateEmptyLabel("PrintSummaryAllowanceAvail", "No Recent Allowance Top-ups data available"));

            Children.Add(summaryLayout);
        }

        private static Label CreateCaptionLabel(string text)
        {
            return new Label
            {
                Text = text,
                Style = GetResource<Style>("List3FontStyle")
            };
        }

        private static Label CreateAmountLabel(string path)
        {
            var label = new Label
            {
                Style = GetResource<Style>("List3FontStyle")
            };
            // The format adds a dollar sign and two decimals, so a bound value of 12.5 shows as
            // "$12.50".
            label.SetBinding(Label.TextProperty, path, stringFormat: "${0:F2}");
            return label;
        }

        private static StackLayout CreateSectionHeader(string title)
        {
            var header = new StackLayout
            {
                BackgroundColor = GetResource<Color>("LightBlueColor")
            };
            header.Children.Add(new Label
            {
                Text = title,
                Style = GetResource<Style>("ListGroupTitleBoldStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(15, 15, 15, 10), new Thickness(10, 10, 10, 10))
            });
            return header;
        }

        /// <summary>
        /// The visibility binding uses InverseBoolenaConverter on availablePath, so whether the
        /// message shows depends on that flag and not on the list itself.
        /// </summary>
        private static Label CreateEmptyLabel(string availablePath, string text)
        {
            var label = new Label
            {
                Text = text,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                Padding = new Thickness(15)
            };
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(availablePath, converter: new InverseBoolenaConverter()));
            return label;
        }

        /// <summary>
        /// Returns the Android value on Android and the iOS value on iOS; any other platform gets a
        /// zero Thickness, so there is no margin at all.
        /// </summary>
        private static Thickness PlatformThickness(Thickness android, Thickness iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return new Thickness();
            }
        }

        private static T GetResource<T>(string key)
        {
            // Application.Current must be set before this is called. A missing key throws
            // KeyNotFoundException, and a stored value of a different type throws
            // InvalidCastException.
            return (T)Application.Current.Resources[key];
        }
    }
}
