/*
 * Code-behind for a XAML page whose constructor only builds its markup.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NeedToPage
    {
        public NeedToPage()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
