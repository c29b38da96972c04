using FenraLix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItHelpDeskPage : ContentPage
    {
    }
}
