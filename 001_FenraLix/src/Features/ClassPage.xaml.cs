/*
 * Code-behind for the class page. Its constructor only builds the compiled XAML view.
 */
using FenraLix.AppResources;
using FenraLix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassPage : ContentPage
    {
        public ClassPage()
        {
            InitializeComponent();
        }
    }
}
