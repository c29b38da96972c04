/*
 * Converting back is not supported: ConvertBack always throws NotSupportedException, so only the
 * forward direction can be used.
 */
using System;
using System.Globalization;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace FenraLix.Extensions
{
    public partial class SfListViewCustomConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
