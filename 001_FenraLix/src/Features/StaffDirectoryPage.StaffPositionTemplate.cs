/*
 * Builds, in code, a data template for a staff position: a two-row grid whose labels bind to
 * PositionTitle and OrgUnit2 on the item's binding context. Both labels share one style, which
 * FindStyle resolves by searching the parent elements' resources, then the page's, then the
 * application's. The first scope holding the key wins, and a missing key throws.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace FenraLix.Features
{
    public partial class StaffDirectoryPage : ContentPage
    {
        private sealed class StaffPositionTemplate
        {
            /// <summary>
            /// Enclosing elements searched in array order before the page; a null array skips this
            /// stage, and entries that are not VisualElements are passed over.
            /// </summary>
            internal object[] parentValues;
            internal StaffDirectoryPage root;

            internal object LoadDataTemplate()
            {
                // Android and iOS both get a bottom margin of 5; any other platform falls back to
                // the OnPlatform default.
                var margin = new OnPlatform<Thickness>();
                margin.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(0, 0, 0, 5) });
                margin.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0, 0, 0, 5) });

                var grid = new Grid
                {
                    RowSpacing = 5d,
                    Margin = margin
                };
                // Each auto row takes its label's height, and RowSpacing adds 5 between the two
                // rows.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var positionLabel = new Label();
                Grid.SetRow(positionLabel, 0);
                Grid.SetColumn(positionLabel, 0);
                positionLabel.SetBinding(Label.TextProperty, "PositionTitle");
                positionLabel.Style = FindStyle("CarouselContentStyle");
                grid.Children.Add(positionLabel);

                var orgUnitLabel = new Label();
                Grid.SetRow(orgUnitLabel, 1);
                Grid.SetColumn(orgUnitLabel, 0);
                orgUnitLabel.SetBinding(Label.TextProperty, "OrgUnit2");
                orgUnitLabel.Style = FindStyle("CarouselContentStyle");
                grid.Children.Add(orgUnitLabel);

                return grid;
            }

            private Style FindStyle(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var element = parent as VisualElement;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        {
                            // The cast throws InvalidCastException if a resource under this key
                            // exists but is not a Style.
                            return (Style)value;
                        }
                    }
                }

                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                {
                    return (Style)value;
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return (Style)value;
                }

                // If no scope has the key, template creation fails here instead of leaving the
                // labels unstyled.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }

        private sealed partial class StaffItemTemplate
        {
            /// <summary>
            /// The same lookup context as StaffPositionTemplate: parent values first, then the
            /// page.
            /// </summary>
            internal object[] parentValues;
            internal StaffDirectoryPage root;
        }
    }
}
