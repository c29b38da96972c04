/*
 * Xamarin.Forms page backed by compiled XAML; its constructor only builds that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq.Expressions;
using Acr.UserDialogs;
using Polly;
using Syncfusion.ListView.XForms;

namespace FenraLix.NavigationContainers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            // Creates the XAML-defined content; code touching x:Name fields must come after this
            // call.
            InitializeComponent();
        }

    }
}
