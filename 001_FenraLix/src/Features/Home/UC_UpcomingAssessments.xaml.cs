/*
 * Loads the XAML layout of a Grid, then sets each carousel item's width to the app's screen width
 * minus a per-platform margin.
 */
using Syncfusion.SfCarousel.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_UpcomingAssessments : Grid
    {
        public UC_UpcomingAssessments()
        {
            InitializeComponent();

            // On platforms other than iOS and Android, the carousel keeps its existing ItemWidth.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    assessmentCarousel.ItemWidth = App.ScreenWidth - 30;
                    break;

                case Device.Android:
                    assessmentCarousel.ItemWidth = App.ScreenWidth - 25;
                    break;
            }
        }
    }
}
