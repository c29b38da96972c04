/*
 * Builds, in code, the visual for one room search result using the Xamarin.Forms markup helpers. A
 * two-row grid puts the room name and capacity on top and a coloured strip with the next
 * availability and restriction indicators below, all bound to the item's properties. A tap
 * anywhere on the grid runs the page's search-result command with the bound item as its parameter.
 * The grid is then wrapped in an SfBorder inside a CustomFrame to give the card its rounded
 * corners and outer margin.
 */
using System.Runtime.CompilerServices;
using Syncfusion.XForms.Border;
using FenraLix.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;
using Extensions = FenraLix.Extensions;
namespace FenraLix.Features.Bookings
{
	public partial class UC_BookingsSearch : Grid
	{

		/// <summary>
		/// Builds one search-result card for a RoomBookingRoomModel bound as the item context. The tap
		/// command is read from BookingsPagex's BindingContext, so that page must be in scope and
		/// its context must expose SearchResultTapCommand.
		/// </summary>
		object LoadDataTemplate()
        {
            // The CommandParameter binding path "." passes the whole bound item to the command,
            // not one of its properties. Row 0 sizes to its text, and row 1 is fixed at 35 units
            // so the strip stays the same height whatever it shows.
            var _ = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["WhiteColor"],
                ColumnSpacing = 0,
                RowSpacing = 2,
                GestureRecognizers =
                {
                    new TapGestureRecognizer { NumberOfTapsRequired = 1 }
                        .Bind(TapGestureRecognizer.CommandProperty, "BindingContext.SearchResultTapCommand", source: BookingsPagex)
                        .Bind(TapGestureRecognizer.CommandParameterProperty, ".")
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = GridLength.Auto},
                    new RowDefinition{ Height = new GridLength(35)}
                },
                Children = {
                    new StackLayout {
                        // The bottom padding here is 5 rather than 10 because RowSpacing already
                        // adds 2 before the strip. Both labels start with empty text and are then
                        // bound. Capacity goes through stringFormat, so a capacity of 8 shows as
                        // "Capacity: 8".
                        Padding = new Thickness(10, 10, 10,5),
                        Spacing = 2,
                        Children = {
                            new Label { Style = (Style)Application.Current.Resources["CarouselTitleBoldStyle"],
                                        Text = "" }.Bind(Label.TextProperty, nameof(Models.RoomBookingRoomModel.Name)),
                            new Label { Style = (Style)Application.Current.Resources["CarouselContentStyle"],
                                        Text = "" }.Bind(Label.TextProperty, nameof(Models.RoomBookingRoomModel.Capacity), stringFormat: "Capacity: {0}")
                        }
                    }.Row(0).Column(0),
                    new StackLayout {
                                     Padding=new Thickness(10,0,10,0),
                                     Orientation=StackOrientation.Horizontal,
                                     Triggers = 
                                     {
                                          new DataTrigger(typeof(StackLayout)) {
                                            // The two triggers set the strip background from
                                            // IsRestricted, compared with the strings "False" and
                                            // "True": DarkBlueColor for one and DarkGreyColor for
                                            // the other. If neither matches, no setter applies and
                                            // the strip keeps its default background.
                                            Binding = new Binding(nameof(Models.RoomBookingRoomModel.IsRestricted)),
                                            Value = (string)"False",
                                            Setters = {
                                                new Setter { Property=StackLayout.BackgroundColorProperty,
                                                             Value = Application.Current.Resources["DarkBlueColor"] },
                                            }},
                                          new DataTrigger(typeof(StackLayout)) {
                                            Binding = new Binding(nameof(Models.RoomBookingRoomModel.IsRestricted)),
                                            Value = (string)"True",
                                            Setters = {
                                                new Setter { Property=StackLayout.BackgroundColorProperty,
                                                             Value = Application.Current.Resources["DarkGreyColor"] },
                                            }},

                                     },
                                     Children = {
                                         new Label {
                                             // NextAvailable fills the left of the strip. The ">"
                                             // label is bound to IsRestricted through
                                             // InverseBoolenaConverter, and the icon label after
                                             // it is bound to IsRestricted directly, so the two
                                             // are tied to opposite values of the flag. Both use
                                             // EndAndExpand, which pushes them to the right end of
                                             // the horizontal stack.
                                             Style = (Style)Application.Current.Resources["CarouselTitleRegInvStyle"],
                                             VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
                                         }.Bind(Label.TextProperty, nameof(Models.RoomBookingRoomModel.NextAvailable)),
                                         new Label { Text = ">", FontSize = 16, FontFamily = (string)Application.Current.Resources["AltisMedium"], TextColor = (Color)Application.Current.Resources["WhiteColor"], HorizontalOptions = LayoutOptions.EndAndExpand, VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center }.Bind(Label.IsVisibleProperty, nameof(Models.RoomBookingRoomModel.IsRestricted),BindingMode.Default, new InverseBoolenaConverter()),
                                            new Label {
                                                 HorizontalOptions = LayoutOptions.EndAndExpand,
                                                 Text = "\uf08e",
                                                 FontFamily = (string)Application.Current.Resources["FontAwesomeLight"],
                                                 TextColor = (Color)Application.Current.Resources["WhiteColor"],
                                                 VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                                             }.Bind(Label.IsVisibleProperty, nameof(Models.RoomBookingRoomModel.IsRestricted))
                                     }
                    }.Row(1).Column(0),
                }
            };

            // This icon is added after the initializer, into row 0, column 0, the same cell as the
            // name and capacity stack. Because it is added later, it is drawn on top of that
            // stack, and End alignment places it at the right edge. It is visible only when
            // IsRestricted is true.
            _.Children.Add(new Label { Padding = new Thickness(10), HorizontalOptions = LayoutOptions.End, Text = "\uf30d", FontFamily = (string)Application.Current.Resources["FontAwesomeLight"], TextColor = (Color)Application.Current.Resources["RedColor"] }.Bind(Label.IsVisibleProperty, nameof(Models.RoomBookingRoomModel.IsRestricted)),0,0);


            // The SfBorder and the CustomFrame both use a radius of 10, so the grid's corners
            // follow the frame. Zero padding keeps the white grid flush with the frame's edges.
            // The margin leaves 15 units on each side and 5 above and below.
            return new Extensions.CustomFrame { CornerRadius=10f,Padding=new Thickness(0), Margin = new Thickness(15,5,15,5), Content = new SfBorder { BorderWidth=0,CornerRadius=new Thickness(10),Content=_ } };

        }
    }
}
