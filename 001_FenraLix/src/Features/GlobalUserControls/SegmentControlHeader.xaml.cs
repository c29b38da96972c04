/*
 * Code-behind for a StackLayout whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.GlobalUserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SegmentControlHeader : StackLayout
    {
        public SegmentControlHeader()
        {
            // Loads the compiled XAML; without it the markup is never applied.
            InitializeComponent();
        }
    }
}
