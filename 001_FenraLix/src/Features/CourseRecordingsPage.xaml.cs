/*
 * Code-behind for a content page whose XAML is compiled at build time; the constructor only loads
 * that markup.
 */
using FreshMvvm;
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseRecordingsPage : ContentPage
    {
        public CourseRecordingsPage()
        {
            // Builds the controls declared in the page's XAML, so named elements are null until
            // this call.
            InitializeComponent();
        }
    }
}
