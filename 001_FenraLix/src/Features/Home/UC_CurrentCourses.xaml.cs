/*
 * A Grid view whose content is defined in its XAML markup, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using Syncfusion.XForms.Border;
using FenraLix.Extensions;
using Xamarin.Essentials;

namespace FenraLix.Features.Home
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_CurrentCourses : Grid
    {
        public UC_CurrentCourses()
        {
            // Builds the child elements declared in the XAML; without this call the grid stays
            // empty.
            InitializeComponent();

        }
    }
}
