// Stand-in for Syncfusion's SfChart axes (assembly Syncfusion.SfChart.XForms, not served here): the settings
// FenraLix sets. See README.md.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum LabelPlacement
    {
        OnTicks,
        BetweenTicks
    }

    public enum EdgeLabelsDrawingMode
    {
        Center,
        Shift
    }

    /// <summary>
    /// These axes only hold their values and nothing in the stub reads them. SfChart uses the same
    /// settings to draw the axis line, ticks, labels and grid lines.
    /// </summary>
    public abstract class ChartAxis : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartAxis), true);

        public static readonly BindableProperty ShowMajorGridLinesProperty = BindableProperty.Create(nameof(ShowMajorGridLines), typeof(bool), typeof(ChartAxis), true);

        public static readonly BindableProperty OpposedPositionProperty = BindableProperty.Create(nameof(OpposedPosition), typeof(bool), typeof(ChartAxis), false);

        public static readonly BindableProperty EdgeLabelsDrawingModeProperty = BindableProperty.Create(nameof(EdgeLabelsDrawingMode), typeof(EdgeLabelsDrawingMode), typeof(ChartAxis), EdgeLabelsDrawingMode.Center);

        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(ChartAxisLabelStyle), typeof(ChartAxis), null);

        public static readonly BindableProperty AxisLineStyleProperty = BindableProperty.Create(nameof(AxisLineStyle), typeof(ChartLineStyle), typeof(ChartAxis), null);

        public static readonly BindableProperty MajorTickStyleProperty = BindableProperty.Create(nameof(MajorTickStyle), typeof(ChartAxisTickStyle), typeof(ChartAxis), null);

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public bool ShowMajorGridLines
        {
            get => (bool)GetValue(ShowMajorGridLinesProperty);
            set => SetValue(ShowMajorGridLinesProperty, value);
        }

        public bool OpposedPosition
        {
            get => (bool)GetValue(OpposedPositionProperty);
            set => SetValue(OpposedPositionProperty, value);
        }

        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode
        {
            get => (EdgeLabelsDrawingMode)GetValue(EdgeLabelsDrawingModeProperty);
            set => SetValue(EdgeLabelsDrawingModeProperty, value);
        }

        public ChartAxisLabelStyle LabelStyle
        {
            get => (ChartAxisLabelStyle)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }

        public ChartLineStyle AxisLineStyle
        {
            get => (ChartLineStyle)GetValue(AxisLineStyleProperty);
            set => SetValue(AxisLineStyleProperty, value);
        }

        public ChartAxisTickStyle MajorTickStyle
        {
            get => (ChartAxisTickStyle)GetValue(MajorTickStyleProperty);
            set => SetValue(MajorTickStyleProperty, value);
        }
    }

    public class CategoryAxis : ChartAxis
    {
        public static readonly BindableProperty LabelPlacementProperty = BindableProperty.Create(nameof(LabelPlacement), typeof(LabelPlacement), typeof(CategoryAxis), LabelPlacement.OnTicks);

        public LabelPlacement LabelPlacement
        {
            get => (LabelPlacement)GetValue(LabelPlacementProperty);
            set => SetValue(LabelPlacementProperty, value);
        }
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty ShowMinorGridLinesProperty = BindableProperty.Create(nameof(ShowMinorGridLines), typeof(bool), typeof(NumericalAxis), true);

        public bool ShowMinorGridLines
        {
            get => (bool)GetValue(ShowMinorGridLinesProperty);
            set => SetValue(ShowMinorGridLinesProperty, value);
        }
    }

    public class ChartAxisLabelStyle : BindableObject
    {
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(ChartAxisLabelStyle), null);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ChartAxisLabelStyle), 12d);

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }

    public class ChartLineStyle : BindableObject
    {
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(ChartLineStyle), 1d);

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }
    }

    public class ChartAxisTickStyle : BindableObject
    {
        public static readonly BindableProperty TickSizeProperty = BindableProperty.Create(nameof(TickSize), typeof(double), typeof(ChartAxisTickStyle), 8d);

        public double TickSize
        {
            get => (double)GetValue(TickSizeProperty);
            set => SetValue(TickSizeProperty, value);
        }
    }
}
