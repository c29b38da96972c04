/*
 * Builds the staff contact block: a two-row, two-column grid whose left column holds fixed
 * captions and whose right column holds bound values for location and phone. Each row's visibility
 * comes from its own availability flag. Styles and colours are looked up as dynamic resources by
 * key, so they follow whatever resource dictionary is in scope at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    public partial class StaffDirectoryPage : ContentPage
    {
        private static View CreateStaffContactView()
        {
            var grid = new Grid
            {
                RowSpacing = 5,
                Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, 0, 0, 5) : new Thickness(0, 0, 0, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The caption column is fixed at 65 units, and the value column takes all remaining
            // width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var locationCaption = new Label { Text = "Location:" };
            locationCaption.SetDynamicResource(VisualElement.StyleProperty, "CarouselContentSmallStyle");
            locationCaption.SetDynamicResource(Label.TextColorProperty, "MediumGreyColor");
            // Caption and value bind to the same flag, so the whole row shows or hides together.
            locationCaption.SetBinding(VisualElement.IsVisibleProperty, "CampusAvail");
            grid.Children.Add(locationCaption, 0, 0);

            var locationValue = new Label();
            // No BindingContext is set here, so these paths resolve against whatever context the
            // host view passes down.
            locationValue.SetBinding(Label.TextProperty, "CampusRoomStr");
            locationValue.SetDynamicResource(VisualElement.StyleProperty, "CarouselContentStyle");
            locationValue.SetBinding(VisualElement.IsVisibleProperty, "CampusAvail");
            grid.Children.Add(locationValue, 1, 0);

            var phoneCaption = new Label { Text = "Phone:" };
            phoneCaption.SetDynamicResource(VisualElement.StyleProperty, "CarouselContentSmallStyle");
            phoneCaption.SetDynamicResource(Label.TextColorProperty, "MediumGreyColor");
            phoneCaption.SetBinding(VisualElement.IsVisibleProperty, "PhoneAvail");
            grid.Children.Add(phoneCaption, 0, 1);

            var phoneValue = new Label();
            phoneValue.SetBinding(Label.TextProperty, "Phone");
            phoneValue.SetDynamicResource(VisualElement.StyleProperty, "CarouselContentStyle");
            phoneValue.SetBinding(VisualElement.IsVisibleProperty, "PhoneAvail");
            grid.Children.Add(phoneValue, 1, 1);

            return grid;
        }
    }
}
