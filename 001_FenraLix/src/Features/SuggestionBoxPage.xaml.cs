/*
 * Code-behind for the suggestion box page; compiled XAML builds the view in InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    /// <summary>
    /// The suggestion box page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuggestionBoxPage : ContentPage
    {
        public SuggestionBoxPage()
        {
            InitializeComponent();
        }
    }
}
