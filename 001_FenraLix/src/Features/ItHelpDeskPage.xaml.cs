using FenraLix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItHelpDeskPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the page from its compiled XAML layout; no code-behind logic.
        /// </summary>
        public ItHelpDeskPage() => InitializeComponent();
    }
}
