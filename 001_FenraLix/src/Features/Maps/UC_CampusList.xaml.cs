/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_CampusList : ContentPage
    {
        public UC_CampusList()
        {
            // Builds the controls defined in XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
