// Stand-in for Syncfusion's SfChart series (assembly Syncfusion.SfChart.XForms, not served here): the
// settings FenraLix sets or binds. See README.md.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartLegendIcon
    {
        SeriesType,
        Rectangle
    }

    /// <summary>Metro is the default palette; FenraLix uses Custom in XAML and as (ChartColorPalette)5 in code.</summary>
    public enum ChartColorPalette
    {
        Metro = 0,
        Custom = 5
    }

    public enum DataMarkerLabelPosition
    {
        Auto,
        Inner
    }

    /// <summary>
    /// Series here only store their settings and data. Nothing reads ItemsSource or the binding
    /// paths, and no tooltip, animation or data point selection ever happens. SfChart plots each
    /// series from these values.
    /// </summary>
    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries), null);

        public static readonly BindableProperty XBindingPathProperty = BindableProperty.Create(nameof(XBindingPath), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty YBindingPathProperty = BindableProperty.Create(nameof(YBindingPath), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ChartSeries), Color.Default);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(ChartSeries), 0d);

        public static readonly BindableProperty LegendIconProperty = BindableProperty.Create(nameof(LegendIcon), typeof(ChartLegendIcon), typeof(ChartSeries), ChartLegendIcon.SeriesType);

        public static readonly BindableProperty EnableTooltipProperty = BindableProperty.Create(nameof(EnableTooltip), typeof(bool), typeof(ChartSeries), false);

        public static readonly BindableProperty EnableAnimationProperty = BindableProperty.Create(nameof(EnableAnimation), typeof(bool), typeof(ChartSeries), false);

        public static readonly BindableProperty EnableDataPointSelectionProperty = BindableProperty.Create(nameof(EnableDataPointSelection), typeof(bool), typeof(ChartSeries), false);

        public static readonly BindableProperty ColorModelProperty = BindableProperty.Create(nameof(ColorModel), typeof(ChartColorModel), typeof(ChartSeries), null);

        public static readonly BindableProperty DataMarkerProperty = BindableProperty.Create(nameof(DataMarker), typeof(ChartDataMarker), typeof(ChartSeries), null);

        /// <summary>The data: a collection of objects with the XBindingPath/YBindingPath properties, or ChartDataPoints.</summary>
        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public ChartLegendIcon LegendIcon
        {
            get => (ChartLegendIcon)GetValue(LegendIconProperty);
            set => SetValue(LegendIconProperty, value);
        }

        public bool EnableTooltip
        {
            get => (bool)GetValue(EnableTooltipProperty);
            set => SetValue(EnableTooltipProperty, value);
        }

        public bool EnableAnimation
        {
            get => (bool)GetValue(EnableAnimationProperty);
            set => SetValue(EnableAnimationProperty, value);
        }

        public bool EnableDataPointSelection
        {
            get => (bool)GetValue(EnableDataPointSelectionProperty);
            set => SetValue(EnableDataPointSelectionProperty, value);
        }

        public ChartColorModel ColorModel
        {
            get => (ChartColorModel)GetValue(ColorModelProperty);
            set => SetValue(ColorModelProperty, value);
        }

        public ChartDataMarker DataMarker
        {
            get => (ChartDataMarker)GetValue(DataMarkerProperty);
            set => SetValue(DataMarkerProperty, value);
        }
    }

    public class StackingBar100Series : ChartSeries
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(StackingBar100Series), default(CornerRadius));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    public class DoughnutSeries : ChartSeries
    {
        public static readonly BindableProperty DoughnutCoefficientProperty = BindableProperty.Create(nameof(DoughnutCoefficient), typeof(double), typeof(DoughnutSeries), 0.8d);

        public static readonly BindableProperty CircularCoefficientProperty = BindableProperty.Create(nameof(CircularCoefficient), typeof(double), typeof(DoughnutSeries), 0.8d);

        /// <summary>
        /// CenterView is only stored and is never made a child of the chart, so nothing shows it.
        /// SfChart places this view in the doughnut's hole.
        /// </summary>
        public static readonly BindableProperty CenterViewProperty = BindableProperty.Create(nameof(CenterView), typeof(View), typeof(DoughnutSeries), null);

        public double DoughnutCoefficient
        {
            get => (double)GetValue(DoughnutCoefficientProperty);
            set => SetValue(DoughnutCoefficientProperty, value);
        }

        public double CircularCoefficient
        {
            get => (double)GetValue(CircularCoefficientProperty);
            set => SetValue(CircularCoefficientProperty, value);
        }

        /// <summary>The view shown in the doughnut's hole.</summary>
        public View CenterView
        {
            get => (View)GetValue(CenterViewProperty);
            set => SetValue(CenterViewProperty, value);
        }
    }

    public class ChartColorModel : BindableObject
    {
        public static readonly BindableProperty PaletteProperty = BindableProperty.Create(nameof(Palette), typeof(ChartColorPalette), typeof(ChartColorModel), ChartColorPalette.Metro);

        public static readonly BindableProperty CustomBrushesProperty = BindableProperty.Create(nameof(CustomBrushes), typeof(ChartColorCollection), typeof(ChartColorModel), null);

        public ChartColorPalette Palette
        {
            get => (ChartColorPalette)GetValue(PaletteProperty);
            set => SetValue(PaletteProperty, value);
        }

        /// <summary>The colours used with Palette Custom.</summary>
        public ChartColorCollection CustomBrushes
        {
            get => (ChartColorCollection)GetValue(CustomBrushesProperty);
            set => SetValue(CustomBrushesProperty, value);
        }
    }

    /// <summary>
    /// The marker settings are only kept here; no labels are made from LabelTemplate or LabelStyle.
    /// SfChart draws the data labels from them.
    /// </summary>
    public class ChartDataMarker : BindableObject
    {
        public static readonly BindableProperty ShowLabelProperty = BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(ChartDataMarker), true);

        public static readonly BindableProperty UseSeriesPaletteProperty = BindableProperty.Create(nameof(UseSeriesPalette), typeof(bool), typeof(ChartDataMarker), true);

        public static readonly BindableProperty LabelTemplateProperty = BindableProperty.Create(nameof(LabelTemplate), typeof(DataTemplate), typeof(ChartDataMarker), null);

        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(DataMarkerLabelStyle), typeof(ChartDataMarker), null);

        public bool ShowLabel
        {
            get => (bool)GetValue(ShowLabelProperty);
            set => SetValue(ShowLabelProperty, value);
        }

        public bool UseSeriesPalette
        {
            get => (bool)GetValue(UseSeriesPaletteProperty);
            set => SetValue(UseSeriesPaletteProperty, value);
        }

        public DataTemplate LabelTemplate
        {
            get => (DataTemplate)GetValue(LabelTemplateProperty);
            set => SetValue(LabelTemplateProperty, value);
        }

        public DataMarkerLabelStyle LabelStyle
        {
            get => (DataMarkerLabelStyle)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }
    }

    public class DataMarkerLabelStyle : BindableObject
    {
        public static readonly BindableProperty LabelPositionProperty = BindableProperty.Create(nameof(LabelPosition), typeof(DataMarkerLabelPosition), typeof(DataMarkerLabelStyle), DataMarkerLabelPosition.Auto);

        public DataMarkerLabelPosition LabelPosition
        {
            get => (DataMarkerLabelPosition)GetValue(LabelPositionProperty);
            set => SetValue(LabelPositionProperty, value);
        }
    }
}
