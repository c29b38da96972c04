using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_NeedToSummary : Grid
    {
        public UC_NeedToSummary()
        {
            // InitializeComponent must run first, since it creates needToCarousel from the XAML.
            InitializeComponent();

            // Items fill the screen width minus a platform margin, e.g. 400 gives 370 on iOS and
            // 375 on Android; other platforms keep the XAML ItemWidth.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    needToCarousel.ItemWidth = App.ScreenWidth - 30;
                    break;
                case Device.Android:
                    needToCarousel.ItemWidth = App.ScreenWidth - 25;
                    break;
            }
        }
    }
}
