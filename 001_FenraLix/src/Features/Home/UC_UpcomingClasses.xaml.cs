/*
 * Loads the grid's XAML, then sets the carousel's item width a little below the app's screen
 * width, with a different margin for iOS and Android.
 */
using Syncfusion.SfCarousel.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_UpcomingClasses : Grid
    {
        public UC_UpcomingClasses()
        {
            InitializeComponent();

            // On any other platform, the carousel keeps the item width it had after
            // InitializeComponent. For example, a screen width of 375 gives 345 on iOS and 350 on
            // Android.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    classCarousel.ItemWidth = App.ScreenWidth - 30;
                    break;
                case Device.Android:
                    classCarousel.ItemWidth = App.ScreenWidth - 25;
                    break;
            }
        }
    }
}
