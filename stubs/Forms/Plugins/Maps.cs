// Stand-in for Xamarin.Forms.Maps: a map showing a region, its pins and the user's own position.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => Latitude.ToString("0.00000", CultureInfo.InvariantCulture) + "," + Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);

        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
    }

    public class Map : View, IScreenText
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }

        public string ScreenText
        {
            get
            {
                var text = VisibleRegion == null ? "map" : "map " + VisibleRegion.Center + " ±" + Math.Round(VisibleRegion.Radius.Meters) + " m";
                if (IsShowingUser && DeviceHost.Latitude != null && DeviceHost.Longitude != null)
                    text += "; you " + new Position(DeviceHost.Latitude.Value, DeviceHost.Longitude.Value);
                return text + string.Concat(Pins.Select(p => "; pin " + p.Label + " " + p.Position));
            }
        }
    }
}
