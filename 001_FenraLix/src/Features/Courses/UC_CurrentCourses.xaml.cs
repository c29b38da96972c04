/*
 * A stack layout whose children come from its paired XAML, compiled at build time.
 */
using FenraLix.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Courses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_CurrentCourses : StackLayout
    {
        public UC_CurrentCourses()
        {
            // Must run first, or the XAML-declared children do not exist yet.
            InitializeComponent();
        }
    }
}
