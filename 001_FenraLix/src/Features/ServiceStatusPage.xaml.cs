/*
 * Xamarin.Forms page whose layout comes from compiled XAML; it holds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceStatusPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined controls at construction.
        /// </summary>
        public ServiceStatusPage() => InitializeComponent();
    }
}
