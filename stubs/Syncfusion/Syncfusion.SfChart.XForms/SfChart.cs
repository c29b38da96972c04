// Stand-in for Syncfusion's SfChart (assembly Syncfusion.SfChart.XForms, not served here): the chart, its
// axes and series settings FenraLix sets or binds. See README.md.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// A chart: its axes and Series hold the settings and bound data for the platform (the stand-in draws
    /// nothing). The chart's BindingContext flows to its axes and series, so their bindings resolve.
    /// </summary>
    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty = BindableProperty.Create(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart), null,
            propertyChanged: (b, o, n) => ((SfChart)b).Inherit((BindableObject)n));

        public static readonly BindableProperty SecondaryAxisProperty = BindableProperty.Create(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart), null,
            propertyChanged: (b, o, n) => ((SfChart)b).Inherit((BindableObject)n));

        public static readonly BindableProperty ChartPaddingProperty = BindableProperty.Create(nameof(ChartPadding), typeof(Thickness), typeof(SfChart), default(Thickness));

        public SfChart()
        {
            Series = new ChartSeriesCollection();
            Series.CollectionChanged += OnSeriesChanged;
        }

        public ChartAxis PrimaryAxis
        {
            get => (ChartAxis)GetValue(PrimaryAxisProperty);
            set => SetValue(PrimaryAxisProperty, value);
        }

        public ChartAxis SecondaryAxis
        {
            get => (ChartAxis)GetValue(SecondaryAxisProperty);
            set => SetValue(SecondaryAxisProperty, value);
        }

        public ChartSeriesCollection Series { get; }

        public Thickness ChartPadding
        {
            get => (Thickness)GetValue(ChartPaddingProperty);
            set => SetValue(ChartPaddingProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Inherit(PrimaryAxis);
            Inherit(SecondaryAxis);
            foreach (var series in Series)
            {
                Inherit(series);
            }
        }

        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (BindableObject series in e.NewItems)
            {
                Inherit(series);
            }
        }

        private void Inherit(BindableObject child)
        {
            if (child != null)
            {
                SetInheritedBindingContext(child, BindingContext);
            }
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; set; }

        public double YValue { get; set; }
    }

    public class ChartColorCollection : System.Collections.Generic.List<Color>
    {
    }
}
