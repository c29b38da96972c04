// Stand-in for Xamarin.Forms.Markup (left Xamarin.Forms in 5.0): the helpers FenraLix calls. See README.md.
namespace Xamarin.Forms.Markup
{
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Binds targetProperty to path (on source when given, else on the BindingContext) and
        /// returns the object, so calls can be chained.
        /// </summary>
        public static TBindable Bind<TBindable>(
            this TBindable bindable,
            BindableProperty targetProperty,
            string path = ".",
            BindingMode mode = BindingMode.Default,
            IValueConverter converter = null,
            string stringFormat = null,
            object source = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat, source));
            return bindable;
        }
    }

    public static class ViewInGridExtensions
    {
        public static TBindable Row<TBindable>(this TBindable bindable, int row) where TBindable : BindableObject
        {
            Grid.SetRow(bindable, row);
            return bindable;
        }

        public static TBindable Column<TBindable>(this TBindable bindable, int column) where TBindable : BindableObject
        {
            Grid.SetColumn(bindable, column);
            return bindable;
        }
    }
}
