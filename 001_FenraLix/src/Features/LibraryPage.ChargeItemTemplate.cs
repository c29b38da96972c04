/*
 * Builds in code the card shown for one charge entry. The card is a three-row, two-column grid of
 * caption labels and bound value labels, wrapped in a rounded border inside a rounded frame.
 * LoadDataTemplate assembles this tree, and AddCaption and AddValue each place one label in a
 * given row. The values bind by property path to whatever binding context the returned view
 * receives.
 */
using Syncfusion.XForms.Border;
using FenraLix.Extensions;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public partial class LibraryPage : ContentPage
    {
        private sealed class ChargeItemTemplate
        {
            /// <summary>
            /// Each call builds a new, unshared view tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The Auto column widens to fit the longest caption, and the Star column gives the
                // values all remaining width.
                var grid = new Grid
                {
                    ColumnSpacing = 15d,
                    RowSpacing = 10d,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // A dynamic resource lets the background follow the "WhiteColor" entry if it
                // changes while running.
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteColor");

                AddCaption(grid, 0, "Amount:");
                // The currency format follows the current culture, so 1234.5 shows as $1,234.50
                // under en-US.
                AddValue(grid, 0, new Binding("Amount", stringFormat: "{0:C}"));
                AddCaption(grid, 1, "Balance:");
                AddValue(grid, 1, new Binding("Balance", stringFormat: "{0:C}"));
                AddCaption(grid, 2, "Date Applied:");
                // No format is applied here, so the bound text is shown as given.
                AddValue(grid, 2, new Binding("StrDateApplied"));

                var border = new SfBorder
                {
                    BorderWidth = 0d,
                    CornerRadius = new Thickness(10d),
                    Margin = new Thickness(15d, 10d),
                    Content = grid
                };

                // With zero padding, the border's 15 by 10 margin alone sets the gap between the
                // frame edge and the rounded border.
                return new CustomFrame
                {
                    CornerRadius = 10f,
                    Padding = new Thickness(0d),
                    Margin = new Thickness(15d, 5d, 15d, 15d),
                    Content = border
                };
            }

            private static void AddCaption(Grid grid, int row, string text)
            {
                var label = new Label { Text = text };
                label.SetDynamicResource(VisualElement.StyleProperty, "CarouselContentSmallStyle");
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);
                grid.Children.Add(label);
            }

            /// <summary>
            /// Row places the value beside the caption added for the same row, and column 1 is the
            /// Star column.
            /// </summary>
            private static void AddValue(Grid grid, int row, BindingBase binding)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, binding);
                label.SetDynamicResource(VisualElement.StyleProperty, "CarouselContentStyle");
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 1);
                grid.Children.Add(label);
            }
        }
    }
}
