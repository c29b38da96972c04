/*
 * Builds the card view for one staff contact in the directory list: a rounded frame around a
 * bordered two-column grid, with name, positions, email and locations on the left and tap-to-phone
 * and tap-to-email buttons on the right. Item fields come from the bound contact item. The two
 * commands come from the owning page's binding context. Each style, colour and item template is
 * looked up by key, first in the page's resources and then in the application's.
 */
using Syncfusion.XForms.Border;
using FenraLix.Extensions;
using Xamarin.Forms;

namespace FenraLix.Features
{
	public partial class StaffDirectoryPage : ContentPage
	{
		private sealed partial class StaffContactTemplate
		{
			/// <summary>
			/// Owning page, used both as the first place to look up resources and as the binding
			/// source for the action commands.
			/// </summary>
			readonly StaffDirectoryPage page;

			internal StaffContactTemplate(StaffDirectoryPage page)
			{
				this.page = page;
			}

			/// <summary>
			/// Returns a new, separate view tree on each call, so every list item gets its own
			/// controls.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var frame = new CustomFrame
				{
					CornerRadius = 10f,
					Padding = new Thickness(0),
					Margin = new Thickness(15, 0, 15, 15)
				};

				var border = new SfBorder
				{
					BorderWidth = 0,
					CornerRadius = new Thickness(10),
					BackgroundColor = Resource<Color>("WhiteColor")
				};

				// The inner margin depends on the platform: Android gets 15 on the left and 10 on
				// the other sides, iOS gets 10 and 8, and any other platform gets none.
				var grid = new Grid
				{
					BackgroundColor = Resource<Color>("WhiteColor"),
					ColumnSpacing = 7,
					Margin = Device.RuntimePlatform == Device.Android
						? new Thickness(15, 10, 10, 10)
						: Device.RuntimePlatform == Device.iOS
							? new Thickness(10, 8, 8, 8)
							: new Thickness(0)
				};
				// The details column takes whatever width is left after the fixed 60-unit action
				// column.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var details = new StackLayout { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(details, 0);
				Grid.SetColumn(details, 0);

				var nameLabel = new Label { Style = Resource<Style>("CarouselTitleBoldStyle") };
				nameLabel.SetBinding(Label.TextProperty, "LabelName");
				details.Children.Add(nameLabel);

				var positions = new StackLayout();
				// Renders one child per entry of the item's Positions collection, using the
				// ContactPositionTemplate resource.
				positions.SetBinding(BindableLayout.ItemsSourceProperty, "Positions");
				BindableLayout.SetItemTemplate(positions, Resource<DataTemplate>("ContactPositionTemplate"));
				details.Children.Add(positions);

				var emailRow = new StackLayout { Orientation = StackOrientation.Horizontal };
				var emailCaption = new Label
				{
					Text = "Email:",
					Style = Resource<Style>("CarouselContentSmallStyle"),
					TextColor = Resource<Color>("MediumGreyColor")
				};
				emailRow.Children.Add(emailCaption);
				var emailLabel = new Label
				{
					Style = Resource<Style>("CarouselContentStyle"),
					Margin = new Thickness(0, 0, 0, 6)
				};
				emailLabel.SetBinding(Label.TextProperty, "Email");
				emailRow.Children.Add(emailLabel);
				details.Children.Add(emailRow);

				var locations = new StackLayout();
				locations.SetBinding(BindableLayout.ItemsSourceProperty, "Locations");
				BindableLayout.SetItemTemplate(locations, Resource<DataTemplate>("ContactLocationTemplate"));
				// The whole locations list is hidden when the item's LocationsAvail is false.
				locations.SetBinding(VisualElement.IsVisibleProperty, "LocationsAvail");
				details.Children.Add(locations);

				grid.Children.Add(details);

				var actions = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Start,
					Spacing = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS ? 10 : 0
				};
				Grid.SetRow(actions, 0);
				Grid.SetColumn(actions, 1);

				var phoneButton = new CustomFrame { Style = Resource<Style>("ActionBtnFrame") };
				phoneButton.SetBinding(VisualElement.IsVisibleProperty, "LocationsAvail");
				phoneButton.BackgroundColor = Resource<Color>("WhiteColor");
				var phoneTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// The binding source is the page, so the path reaches the command on the page's
				// view model rather than on the contact item.
				phoneTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PhoneStaffCommand", source: page));
				// Passes the contact item itself as the command parameter.
				phoneTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				phoneButton.GestureRecognizers.Add(phoneTap);
				// The glyph text only renders as an icon through the ActionBtnTxtFAIcon style's
				// font.
				phoneButton.Content = new Label
				{
					Text = "\uF095",
					Style = Resource<Style>("ActionBtnTxtFAIcon")
				};
				actions.Children.Add(phoneButton);

				var emailButton = new CustomFrame { Style = Resource<Style>("ActionBtnFrame") };
				emailButton.BackgroundColor = Resource<Color>("WhiteColor");
				emailButton.SetBinding(VisualElement.IsVisibleProperty, "EmailAvail");
				var emailTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				emailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EmailStaffCommand", source: page));
				emailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				emailButton.GestureRecognizers.Add(emailTap);
				emailButton.Content = new Label
				{
					Text = "\uF0E0",
					Style = Resource<Style>("ActionBtnTxtFAIcon")
				};
				actions.Children.Add(emailButton);

				grid.Children.Add(actions);

				border.Content = grid;
				frame.Content = border;
				return frame;
			}

			/// <summary>
			/// Page resources win over application resources for the same key. A missing key yields
			/// default(T), for example a null Style. A value of another type makes the cast throw.
			/// </summary>
			T Resource<T>(string key)
			{
				if (page?.Resources != null && page.Resources.TryGetValue(key, out var value))
					return (T)value;
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					return (T)value;
				return default(T);
			}
		}
	}
}
