/*
 * Builds one list row in code: a bordered three-column grid whose labels are bound to an allowance
 * date string, amount and description. LoadDataTemplate creates the controls and gets colours and
 * the label style through FindResource. FindResource looks through parentValues in order, then in
 * application resources. parentValues should be assigned before LoadDataTemplate runs if resources
 * defined on those elements are to be found.
 */
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace FenraLix.Features.PrintQuota
{
    public partial class UC_PrintSummary : StackLayout
    {
        private sealed partial class AllowanceRowTemplate
        {
            /// <summary>
            /// Searched front to back, so an earlier element's resource hides a later one with the
            /// same key.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // If a key is found nowhere, FindResource returns null, and casting that to the
                // value type Color throws.
                var border = new SfBorder
                {
                    BorderWidth = 1d,
                    BorderColor = (Color)FindResource("LightGreyColor")
                };

                // Star widths 35:25:50 share 110 parts, so a 330-unit-wide grid gets columns of
                // 105, 75 and 150. The margin is 15/10 on Android, 10 on every side on iOS, and
                // zero elsewhere.
                var grid = new Grid
                {
                    BackgroundColor = (Color)FindResource("WhiteColor"),
                    ColumnSpacing = 0d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                    },
                    Margin = Device.RuntimePlatform == Device.Android
                        ? new Thickness(15, 10, 15, 10)
                        : Device.RuntimePlatform == Device.iOS
                            ? new Thickness(10, 10, 10, 10)
                            : default(Thickness)
                };

                var dateLabel = new Label { Style = (Style)FindResource("List3FontStyle") };
                Grid.SetColumn(dateLabel, 0);
                dateLabel.SetBinding(Label.TextProperty, new Binding("AllowanceDateStr"));
                grid.Children.Add(dateLabel);

                var amountLabel = new Label { Style = (Style)FindResource("List3FontStyle") };
                Grid.SetColumn(amountLabel, 1);
                // F2 gives two decimals, so an amount of 12.5 shows as "$12.50".
                amountLabel.SetBinding(Label.TextProperty, new Binding("AllowanceAmount", stringFormat: "${0:F2}"));
                grid.Children.Add(amountLabel);

                var descriptionLabel = new Label { Style = (Style)FindResource("List3FontStyle") };
                Grid.SetColumn(descriptionLabel, 2);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("AllowanceDesc"));
                grid.Children.Add(descriptionLabel);

                border.Content = grid;
                return border;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no resources, are
                        // skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // Reached when no source holds the key.
                return null;
            }
        }
    }
}
