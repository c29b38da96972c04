/*
 * Builds a Xamarin.Forms content page whose layout is loaded from its XAML markup.
 */
using Xamarin.Forms;

namespace FenraLix.Features
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
