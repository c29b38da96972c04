/*
 * A StackLayout control whose child views are defined in its XAML markup, compiled at build time.
 */
using FenraLix;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Assessments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_PreviousAssessments : StackLayout
    {
        public UC_PreviousAssessments()
        {
            // Without this call, the children defined in the XAML are never created and the layout
            // stays empty.
            InitializeComponent();
        }
    }
}
