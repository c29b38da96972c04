// Stand-in for Syncfusion's SfMaps (assembly Syncfusion.SfMaps.XForms, not served here): the members FenraLix
// uses. See README.md.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Syncfusion.StandIn;
using Xamarin.Forms;

namespace Syncfusion.SfMaps.XForms
{
    public enum DistanceType
    {
        Kilometer,
        StatueMile
    }

    public enum MarkerAlignment
    {
        Near,
        Center
    }

    /// <summary>A pin on the map; Latitude and Longitude are decimal-degree strings.</summary>
    public class MapMarker
    {
        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string Label { get; set; }
    }

    public class MapMarkerSetting
    {
        public MarkerAlignment VerticalAlignment { get; set; } = MarkerAlignment.Center;
    }

    /// <summary>A layer of the map with its markers, shown from MarkerTemplate.</summary>
    public abstract class MapsLayer
    {
        public ObservableCollection<MapMarker> Markers { get; set; } = new ObservableCollection<MapMarker>();

        public MapMarkerSetting MarkerSettings { get; set; } = new MapMarkerSetting();

        public DataTemplate MarkerTemplate { get; set; }
    }

    /// <summary>A map-tile layer centred on GeoCoordinates (X latitude, Y longitude), Radius wide in DistanceType units.</summary>
    public class ImageryLayer : MapsLayer
    {
        public Point GeoCoordinates { get; set; }

        public double Radius { get; set; }

        public DistanceType DistanceType { get; set; } = DistanceType.Kilometer;

        public bool ResetOnDoubleTap { get; set; } = true;
    }

    /// <summary>
    /// A map: the stand-in draws no tiles; its Content lists one view per marker of its Layers, made from the
    /// layer's MarkerTemplate (BindingContext the marker). Made again when Layers change.
    /// </summary>
    public class SfMaps : ContentView
    {
        private readonly StackLayout markers = new StackLayout();

        public SfMaps()
        {
            Layers = new ObservableCollection<MapsLayer>();
            Layers.CollectionChanged += OnLayersChanged;
            Content = markers;
        }

        public ObservableCollection<MapsLayer> Layers { get; }

        private void OnLayersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            markers.Children.Clear();
            foreach (var layer in Layers)
            {
                if (layer.Markers == null)
                {
                    continue;
                }
                foreach (var marker in layer.Markers)
                {
                    var view = TemplateViews.Create(layer.MarkerTemplate, marker, this);
                    if (view != null)
                    {
                        markers.Children.Add(view);
                    }
                }
            }
        }
    }
}
