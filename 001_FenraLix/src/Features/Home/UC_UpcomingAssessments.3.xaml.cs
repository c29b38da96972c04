/*
 * Grid-based view whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_UpcomingAssessments : Grid
    {
        #region Constructor
        public UC_UpcomingAssessments()
        {
            // Builds the XAML-defined children into this grid; without it the grid stays empty.
            InitializeComponent();
        }
        #endregion
    }
}
