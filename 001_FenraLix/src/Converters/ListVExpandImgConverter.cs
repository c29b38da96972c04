/*
 * Picks the expand or collapse icon image from a bound boolean, and as a markup extension hands
 * itself back so XAML can use it inline.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Converters
{
    /// <summary>
    /// The expand or collapse icon of a list group, from its IsExpand flag.
    /// </summary>
    public class ListVExpandImgConverter : IMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives collapse.png; false, null or any non-bool value gives
            // expand.png.
            return ImageSource.FromFile(value is bool isExpand && isExpand ? "collapse.png" : "expand.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding that writes back throws here.
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
