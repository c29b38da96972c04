/*
 * Content page with no code-behind logic; its XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NeedToCoursesPage : ContentPage
    {
        public NeedToCoursesPage()
        {
            // Loads the XAML-defined layout.
            InitializeComponent();
        }
    }
}
