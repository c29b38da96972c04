/*
 * Attaches to an SfListView, keeps a reference to it, and subscribes to its PropertyChanged
 * notifications before the base attach logic runs.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace FenraLix.Extensions
{
    public partial class SfListViewScrollToIndexBehaviour : BehaviorBase<SfListView>
    {
        SfListView ListView;

        protected override void OnAttachedTo(SfListView bindable)
        {
            this.ListView = bindable;
            ListView.PropertyChanged += ListView_PropertyChanged;
            base.OnAttachedTo(bindable);
        }
    }
}
