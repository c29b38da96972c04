/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor only loads the layout
 * declared in markup.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraLix.Extensions;

namespace FenraLix.Features
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UsefulAppsLinksPage : ContentPage
  {
    //Constructor
    public UsefulAppsLinksPage()
    {
      // Builds the controls declared in XAML; named elements stay null until this call runs.
      InitializeComponent();
    }
  }
}
