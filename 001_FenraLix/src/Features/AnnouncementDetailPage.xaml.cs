/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementDetailPage : ContentPage
    {
        public AnnouncementDetailPage()
        {
            // Named XAML elements are usable only after this call.
            InitializeComponent();
        }
    }
}
