/*
 * Code-behind for a StackLayout whose content is declared in compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamTemplate : StackLayout
    {
        public ExamTemplate()
        {
            // Builds the children declared in the paired XAML; without this call the layout stays
            // empty.
            InitializeComponent();
        }
    }
}
