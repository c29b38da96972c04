// Stand-in helper shared by the Syncfusion stand-ins (Syncfusion's controls are not served here): makes the
// view for one item from a DataTemplate, as the real controls do for their items. See README.md.
using Xamarin.Forms;

namespace Syncfusion.StandIn
{
    internal static class TemplateViews
    {
        /// <summary>
        /// Creates the view for <paramref name="item"/> from <paramref name="template"/> (a DataTemplateSelector
        /// picks with <paramref name="container"/> as its container). A ViewCell gives its View. The view's
        /// BindingContext is the item. Null when there is no template or it makes no view.
        /// </summary>
        public static View Create(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, container);
            }
            if (template == null)
            {
                return null;
            }
            var content = template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                view.BindingContext = item;
            }
            return view;
        }
    }
}
