/*
 * Builds a DataTemplate for library request items: a three-row, two-column grid of caption and
 * value label pairs, wrapped in a rounded border inside a rounded frame. The value labels bind to
 * StatusStr, Location and Title, so each item's binding context must expose those properties.
 * Colors and styles are read from Application.Current.Resources each time a cell is built, so
 * those keys must exist by then or the lookup throws.
 */
using Syncfusion.XForms.Border;
using FenraLix.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    /// <summary>
    /// Interaction logic for Library.xaml
    /// </summary>
    public partial class LibraryPage : ContentPage
    {
        /// <summary>
        /// Returns a new template on every call; its factory lambda runs once per cell created, so
        /// each item gets its own grid, labels and frame.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // The Auto rows fit their labels, and the star column gives the values whatever
                // width is left after the Auto caption column.
                Grid grid = new Grid()
                {
                    BackgroundColor = (Color)Application.Current.Resources["WhiteColor"],
                    ColumnSpacing = 15,
                    RowSpacing = 10,
                    RowDefinitions =
                    {
                        new RowDefinition(){ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                        new RowDefinition(){Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                        new RowDefinition(){Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(){ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                        new ColumnDefinition(){ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") }
                    }
                };

                grid.Children.Add(new Label()
                {
                    Text = "Status:",
                    Style = (Style)Application.Current.Resources["CarouselContentSmallStyle"],
                }, 0, 0);

                Label statusLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["CarouselContentStyle"],
                };
                // The binding has no explicit source, so it resolves against the cell's
                // BindingContext, which is the item being shown.
                statusLabel.SetBinding(Label.TextProperty, new Binding("StatusStr"));
                grid.Children.Add(statusLabel, 1, 0);

                grid.Children.Add(new Label()
                {
                    Text = "Location:",
                    Style = (Style)Application.Current.Resources["CarouselContentSmallStyle"],
                }, 0, 1);

                Label locationLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["CarouselContentStyle"],
                };
                locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
                grid.Children.Add(locationLabel, 1, 1);

                grid.Children.Add(new Label()
                {
                    Text = "Title:",
                    Style = (Style)Application.Current.Resources["CarouselContentSmallStyle"],
                }, 0, 2);

                // Tail truncation keeps a long title on one line ending in an ellipsis, so the
                // third row keeps its height.
                Label titleLabel = new Label()
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = (Style)Application.Current.Resources["CarouselContentStyle"],
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                grid.Children.Add(titleLabel, 1, 2);

                // Thickness(15, 5, 15, 15) gives a 15 margin on the left, right and bottom and 5
                // on top. Padding 0 lets the border fill the frame, and both use a corner radius
                // of 10.
                CustomFrame frame = new CustomFrame()
                {
                    CornerRadius = 10,
                    Padding = 0,
                    Margin = new Thickness(15, 5, 15, 15),
                    Content = new SfBorder()
                    {
                        BorderWidth = 0,
                        CornerRadius = new Thickness(10),
                        Margin = new Thickness(15, 10),
                        Content = grid
                    },
                };

                // The frame is the template's root view.
                return frame;
            });
        }
    }
}
