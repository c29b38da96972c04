/*
 * Shows one campus map marker. Assigning MapMarker sets the bindable property, and its change
 * callback builds a new SfMaps control with one imagery layer centred on that marker, then adds it
 * to the inner grid. A null marker means no new map is added. A separate message type keeps
 * map-centre coordinates in a static property.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Syncfusion.Drawing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Label;
using Point = Xamarin.Forms.Point;

namespace FenraLix.Features.Maps
{
    /// <summary>
    /// UC_CampusMap.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_CampusMap : Grid
    {
        public UC_CampusMap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when MapMarkerProperty's value changes. It builds a fresh map each time instead of
        /// moving the existing one, so it removes grid children before adding the new map.
        /// </summary>
        private static void OnMapMarkerChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var currentControl = (UC_CampusMap)bindable;
            var grid = currentControl.mainGrid;
            for (int i = 0; i < grid.Children.Count; i++)
            {
                grid.Children.RemoveAt(i);
            }

            //Map Marker is the same, but map has different showing latitude/longtitude, then map and layer
            //need update
            if (newvalue != null)
            {
                var map = new Syncfusion.SfMaps.XForms.SfMaps();
                var marker = newvalue as Syncfusion.SfMaps.XForms.MapMarker;

                // Centres on the marker's coordinates, parsed with invariant culture so a value
                // such as "51.5" reads the same under any device locale, and frames a 0.25
                // statute-mile radius around that point.
                var layer = new Syncfusion.SfMaps.XForms.ImageryLayer
                {
                    DistanceType = Syncfusion.SfMaps.XForms.DistanceType.StatueMile,
                    GeoCoordinates = new Point(Convert.ToDouble(marker.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(marker.Longitude, CultureInfo.InvariantCulture)),
                    Radius = 0.25,
                    ResetOnDoubleTap = false,
                    Markers = new ObservableCollection<Syncfusion.SfMaps.XForms.MapMarker> { marker },
                    MarkerSettings = new Syncfusion.SfMaps.XForms.MapMarkerSetting { VerticalAlignment = Syncfusion.SfMaps.XForms.MarkerAlignment.Near },
                    MarkerTemplate = grid.Resources["MapMarkerTemplate"] as DataTemplate
                };

                map.Layers.Add(layer);
                grid.Children.Add(map);
            }
        }

        public Syncfusion.SfMaps.XForms.MapMarker MapMarker
        {
            get { return (Syncfusion.SfMaps.XForms.MapMarker)GetValue(MapMarkerProperty); }
            set
            {
                // An equal value returns early, so it raises no property-changed notification and
                // does not rebuild the map.
                if (object.Equals(MapMarker, value))
                {
                    return;
                }

                SetValue(MapMarkerProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The default is null, and OnMapMarkerChanged runs on each value change, including changes
        /// made through a binding.
        /// </summary>
        public static readonly BindableProperty MapMarkerProperty = BindableProperty.Create(nameof(MapMarker), typeof(Syncfusion.SfMaps.XForms.MapMarker), typeof(UC_CampusMap), default(Syncfusion.SfMaps.XForms.MapMarker), propertyChanged: OnMapMarkerChanged);
    }

    public class UpdateMapCentreMessage
    {
        /// <summary>
        /// Static, so one set of coordinates is shared app-wide rather than held per message
        /// instance.
        /// </summary>
        public static Syncfusion.Drawing.Point NewCoordinates { get; set; }
    }
}
