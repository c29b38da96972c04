using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Converters
{
    /// <summary>
    /// The class is to convert the ref data (bool type) in display to opposite boolean of that value.
    /// </summary>
    public class InverseBoolenaConverter : IMarkupExtension, IValueConverter
    {
        /// <summary>
        /// Never assigned here, so ProvideValue returns a new instance on every use.
        /// </summary>
        private static InverseBoolenaConverter _converter;

        /// <summary>
        /// Convert method for the markup extension
        /// </summary>
        /// <param name="value">Value of the ref data.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Opposite value of that ref data.</returns>
        public object Convert(
             object value,
             Type targetType,
             object parameter,
             System.Globalization.CultureInfo culture)
        {
            // Throws if value is null or not a bool; the bound source must always be a bool.
            bool changeValue = (bool)value;
            return !changeValue;
        }

        /// <summary>
        /// Convert back for this markup class
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(
                       object value,
                       Type targetType,
                       object parameter,
                       System.Globalization.CultureInfo culture)
        {
            // One-way only; a two-way binding that writes back throws here.
            throw new NotSupportedException();

        }
        /// <summary>
        /// Provides the value of InverseBoolenaConverter to the invoker.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Lets XAML use the converter as a markup extension without declaring it as a
            // resource.
            return _converter ?? new InverseBoolenaConverter();
        }
    }
}
