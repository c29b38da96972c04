/*
 * A StackLayout whose content is defined in compiled XAML and built when an instance is
 * constructed.
 */
using Syncfusion.SfCalendar.XForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentTemplate : StackLayout
    {
        public AssessmentTemplate()
        {
            // The XAML-declared child views do not exist until this call runs.
            InitializeComponent();
        }
    }
}
