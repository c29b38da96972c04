/*
 * Registers a cell template under the page resource key "DataTemplate", whose factory builds a
 * fresh view tree for each item: a custom frame wrapping an SfBorder wrapping a one-row,
 * three-column grid. The grid holds an icon glyph, a 12-hour start time bound to CellStartDateTime
 * with a white divider, and text bound to AvailabilityText. Colours, fonts and styles are read
 * from application resources with direct casts, so a missing key or wrong type fails when a cell
 * is built. Anything looking up the key must run after LoadDataTemplate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    public partial class BookingsBookPage : ContentPage
    {
        void LoadDataTemplate() => this.Resources.Add("DataTemplate",
            new DataTemplate(() =>
            {
                // Margin is 15 on the left, right and bottom but 0 on top, so stacked cells are
                // spaced 15 apart.
                var outerFrame = new Extensions.CustomFrame
                {
                    CornerRadius = 10,
                    Padding = new Thickness(0),
                    Margin = new Thickness(15, 0, 15, 15)

                };

                // Corner radius 10 matches the outer frame so the white border follows its rounded
                // shape.
                var borderFrame = new Syncfusion.XForms.Border.SfBorder
                {
                    BorderWidth = 1,
                    BorderColor = (Color)Application.Current.Resources["WhiteColor"],
                    BackgroundColor = (Color)Application.Current.Resources["WhiteColor"],
                    Padding = new Thickness(0),
                    CornerRadius = new Thickness(10)


                };

                // Zero spacing lets the blue columns sit flush with no gaps.
                var innerGrid = new Grid
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    BackgroundColor = (Color)Application.Current.Resources["MediumSolidBlueColor"],
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                };

                // timeslots
                innerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40) });
                innerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
                // The star column takes the remaining width: a 330-wide grid leaves 330 - 40 - 100
                // = 190.
                innerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                innerGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });



                innerGrid.Children.Add(new Label {
                    Text = '\uf00c'.ToString(), BackgroundColor = (Color)Application.Current.Resources["MediumSolidBlueColor"], FontFamily = (string)Application.Current.Resources["FontAwesomeLight"], FontSize = 16, TextColor = (Color)Application.Current.Resources["DarkBlueColor"],
                    HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center
                }, 0, 0);

                var timeLabel = new Label { BackgroundColor = (Color)Application.Current.Resources["MediumSolidBlueColor"], Style = (Style)Application.Current.Resources["CustBtnLabel"], VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                // Binds against each item's BindingContext; a 14:05 start shows as "02:05 PM".
                timeLabel.SetBinding(Label.TextProperty, new Binding("CellStartDateTime", stringFormat: "{0:hh:mm tt}"));
                innerGrid.Children.Add(timeLabel, 1, 0);
                // A 1-wide box at the right end of column 1 acts as the divider between time and
                // availability.
                innerGrid.Children.Add(new BoxView { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, BackgroundColor = (Color)Application.Current.Resources["WhiteColor"], WidthRequest = 1 }, 1, 0);

                // No background is set, so the grid's blue shows through.
                var availabilityLabel = new Label { Style = (Style)Application.Current.Resources["CustBtnLabel"], VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                availabilityLabel.SetBinding(Label.TextProperty, new Binding("AvailabilityText"));
                innerGrid.Children.Add(availabilityLabel, 2, 0);

                borderFrame.Content = innerGrid;

                outerFrame.Content = borderFrame;
                return outerFrame;
            })
            );
    }
}
