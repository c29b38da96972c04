using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    /// <summary>
    /// The about page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenraLix.Features.AboutPage"/> class.
        /// </summary>
        public AboutPage()
        {
            // Builds the XAML tree; no BindingContext is set here, so its bindings to IsBusy,
            // AboutContent and commands stay empty until one is assigned.
            InitializeComponent ();
        }
    }
}
