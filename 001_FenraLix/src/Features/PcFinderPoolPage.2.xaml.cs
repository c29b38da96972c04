namespace FenraLix.Features
{
    using FenraLix.Model;
    using FenraLix.ViewModel;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using FreshMvvm;
    using FenraLix.Helpers;
    using FenraLix.Controls;
    using FenraLix.Resources;
    using Rg.Plugins.Popup.Extensions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PcFinderPoolPage : ContentPage
    {
        private string mapHeight;

        /// <summary>
        /// Constructor for the pool find page and its viewmodel instance
        /// </summary>
        public PcFinderPoolPage()
        {
            //Initiatlise the pool finder components
            this.InitializeComponent();

            //Add the binding context
            this.BindingContext = base.BindingContext = FreshIOC.Container.Resolve<PcFinderPoolFinderViewModel>();
        }
    }
}
