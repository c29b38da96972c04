using FenraLix.Core;
using FenraLix.Model;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using FenraLix.Converters;
using Xamarin.Essentials;
using Syncfusion.XForms.Border;

namespace FenraLix.Features {
    /// <summary>
    /// Calendar page that displays one month at a time,
    /// with the events of the selected day shown inline below the month view.
    /// </summary>
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage {
        public CalendarPage () {
            // InitializeComponent builds the controls declared in the XAML, including the
            // "calendar" field, so that field stays null and no bindings resolve until this call
            // has run.
            InitializeComponent ();
        }
    }
}
