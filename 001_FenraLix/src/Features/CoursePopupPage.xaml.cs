/*
 * A popup page whose layout comes from its compiled XAML markup and which keeps the default
 * back-button behavior.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoursePopupPage : PopupPage
    {
        public CoursePopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Passes the base class's result through, so this override leaves back-button presses
            // handled exactly as before.
            return base.OnBackButtonPressed();
        }
    }
}
