using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Model;

namespace FenraLix.Features.PrintQuota
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_PrintSummary : StackLayout
    {
    }
}
