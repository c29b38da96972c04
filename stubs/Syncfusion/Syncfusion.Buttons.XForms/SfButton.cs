// Stand-in for Syncfusion's SfButton and SfCheckBox (assembly Syncfusion.Buttons.XForms, not served here):
// the members FenraLix uses. See README.md.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>Where a button's image sits beside its text.</summary>
    public enum Alignment
    {
        Start,
        End
    }

    /// <summary>
    /// A Xamarin.Forms Button (Text, colours, BorderWidth, CornerRadius, ImageSource, Command; SendClicked is
    /// the user's click) with the icon and text-alignment settings FenraLix sets.
    /// </summary>
    public class SfButton : Button
    {
        public static readonly BindableProperty ShowIconProperty = BindableProperty.Create(nameof(ShowIcon), typeof(bool), typeof(SfButton), false);

        public static readonly BindableProperty ImageAlignmentProperty = BindableProperty.Create(nameof(ImageAlignment), typeof(Alignment), typeof(SfButton), Alignment.Start);

        public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(double), typeof(SfButton), 18d);

        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(SfButton), TextAlignment.Center);

        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public Alignment ImageAlignment
        {
            get => (Alignment)GetValue(ImageAlignmentProperty);
            set => SetValue(ImageAlignmentProperty, value);
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public TextAlignment VerticalTextAlignment
        {
            get => (TextAlignment)GetValue(VerticalTextAlignmentProperty);
            set => SetValue(VerticalTextAlignmentProperty, value);
        }
    }

    /// <summary>A Xamarin.Forms CheckBox (IsChecked two-way) with the corner and checked colour FenraLix sets.</summary>
    public class SfCheckBox : CheckBox
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfCheckBox), 0d);

        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }
    }
}
