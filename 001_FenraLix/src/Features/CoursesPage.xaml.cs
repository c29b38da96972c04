/*
 * Code-behind for a content page whose only logic is building its compiled XAML on construction.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfPullToRefresh.XForms;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoursesPage : ContentPage
    {
        public CoursesPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
