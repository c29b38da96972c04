/*
 * Builds the list-item template for due items: a two-row grid pairing "Due:" and "Title:" captions
 * with bound values, wrapped in a rounded border and then a custom frame. Styles and colours come
 * from a helper that looks in the page's resources first and then in the application's.
 */
using System.Net.Http;
using Microsoft.AppCenter.Analytics;
using RestSharp;
using Syncfusion.XForms.Border;
using FenraLix.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    public partial class LibraryPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs once per displayed item, so each item gets its own views, and
        /// resources are looked up at that moment rather than when the template is created.
        /// </summary>
        private DataTemplate CreateDueItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = (Color)GetStaticResource("WhiteColor"),
                    ColumnSpacing = 15,
                    RowSpacing = 10
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The Auto column takes the width of the wider caption, and the Star column gives
                // the values the rest of the row.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var dueCaption = new Label
                {
                    Text = "Due:",
                    Style = (Style)GetStaticResource("CarouselContentSmallStyle")
                };
                grid.Children.Add(dueCaption, 0, 0);

                var dueValue = new Label
                {
                    Style = (Style)GetStaticResource("CarouselContentStyle")
                };
                // Binds to DueDateStr on the item's BindingContext and shows the text as is, with
                // no formatting here.
                dueValue.SetBinding(Label.TextProperty, "DueDateStr");
                grid.Children.Add(dueValue, 1, 0);

                var titleCaption = new Label
                {
                    Text = "Title:",
                    Style = (Style)GetStaticResource("CarouselContentSmallStyle")
                };
                grid.Children.Add(titleCaption, 0, 1);

                var titleValue = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = (Style)GetStaticResource("CarouselContentStyle")
                };
                titleValue.SetBinding(Label.TextProperty, "Title");
                grid.Children.Add(titleValue, 1, 1);

                var border = new SfBorder
                {
                    BorderWidth = 0,
                    CornerRadius = new Thickness(10),
                    Margin = new Thickness(15, 10),
                    Content = grid
                };

                // The zero padding leaves the border's margin as the only gap between the frame
                // edge and the grid.
                return new CustomFrame
                {
                    CornerRadius = 10,
                    Padding = new Thickness(0),
                    Margin = new Thickness(15, 5, 15, 15),
                    Content = border
                };
            });
        }

        private object GetStaticResource(string key)
        {
            // A page-level entry overrides an application entry with the same key, and a key found
            // in neither dictionary makes the indexer below throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
