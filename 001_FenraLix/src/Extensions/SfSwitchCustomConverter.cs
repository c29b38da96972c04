/*
 * Lets SwitchStateChangingEventArgs through unchanged and turns any other input into null.
 * Converting back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace FenraLix.Extensions
{
    public class SfSwitchCustomConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object output = null;
            if (value is SwitchStateChangingEventArgs)
            {
                // Any other value, including null, leaves output null, and that null is what a
                // consuming command receives.
                output = value as SwitchStateChangingEventArgs;
            }
            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
