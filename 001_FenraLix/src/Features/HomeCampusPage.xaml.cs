/*
 * Defines a XAML-compiled Xamarin.Forms page and an empty FreshMvvm page model that holds no state
 * or commands.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCampusPage : ContentPage
    {
        public HomeCampusPage()
        {
            // Builds the controls declared in the page's XAML; they are not usable before this
            // call.
            InitializeComponent();
        }
    }

    public class HomeCampusPageModel : FreshBasePageModel
    {
        #region Constructor

        public HomeCampusPageModel()
        {
        }

        #endregion
    }
}
