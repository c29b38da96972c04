// Stand-in for Syncfusion's SfBorder (assembly Syncfusion.Core.XForms, not served here): the members FenraLix
// uses. See README.md.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    /// <summary>A ContentView (Content, Padding) with the border settings FenraLix sets.</summary>
    public class SfBorder : ContentView
    {
        /// <summary>
        /// Each border and shadow property here is only stored: this stub draws no border, corners,
        /// dashes or shadow around Content, unlike Syncfusion's SfBorder, which renders them.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 1d);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Black);

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));

        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(SfBorder), false);

        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(SfBorder), Color.Black);

        public static readonly BindableProperty DashArrayProperty = BindableProperty.Create(nameof(DashArray), typeof(double[]), typeof(SfBorder), null);

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>Top-left, top-right, bottom-right, bottom-left radii (Left, Top, Right, Bottom).</summary>
        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        /// <summary>Dash and gap lengths of a dashed border (null: solid).</summary>
        public double[] DashArray
        {
            get => (double[])GetValue(DashArrayProperty);
            set => SetValue(DashArrayProperty, value);
        }
    }
}
