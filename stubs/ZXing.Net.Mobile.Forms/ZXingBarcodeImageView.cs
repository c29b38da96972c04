// Stand-in for ZXing.Net.Mobile.Forms (not served here): the barcode view FenraLix's XAML uses. See README.md.
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// An Image showing a barcode. Whenever BarcodeFormat, BarcodeValue or BarcodeOptions change,
    /// the value is encoded with ZXing.Net and the result put in Matrix (null while there is no
    /// value, or when ZXing cannot encode it).
    /// </summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(
            nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE,
            propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).Encode());

        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(
            nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).Encode());

        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(
            nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).Encode());

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        /// <summary>
        /// The encoded barcode (true = a dark module).
        /// </summary>
        public BitMatrix Matrix { get; private set; }

        private void Encode()
        {
            Matrix = null;
            if (string.IsNullOrEmpty(BarcodeValue))
            {
                return;
            }

            var writer = new BarcodeWriterGeneric
            {
                Format = BarcodeFormat,
                Options = BarcodeOptions ?? new EncodingOptions()
            };
            try
            {
                Matrix = writer.Encode(BarcodeValue);
            }
            catch (System.Exception ex) when (ex is System.ArgumentException || ex is WriterException || ex is System.NotSupportedException)
            {
                // A value ZXing cannot encode leaves Matrix null.
            }
            OnPropertyChanged(nameof(Matrix));
        }
    }
}
