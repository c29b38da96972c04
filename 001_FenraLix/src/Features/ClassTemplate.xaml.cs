/*
 * Code-behind for a StackLayout whose content is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassTemplate : StackLayout
    {
        public ClassTemplate()
        {
            // Creates the children declared in the XAML.
            InitializeComponent();
        }
    }
}
