using FenraLix.Constants;
using FenraLix.CustomNavigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Features/AssessmentIndividual/AssessmentPage.xaml")]
    public partial class AssessmentPage : ContentPage
    {
        public AssessmentPage()
        {
            // Builds the compiled XAML layout; named elements stay null until this runs, so keep
            // it first.
            InitializeComponent();
        }
    }
}
