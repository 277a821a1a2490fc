// Stand-in for Xamarin.Forms.Maps: a map showing a region and the user's own position.
using System;
using System.Globalization;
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
        public double Meters { get; private set; }

        public static Distance FromMiles(double miles) => new Distance { Meters = miles * 1609.344 };
    }

    public sealed class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan { Center = center, Radius = radius };
    }

    public class Map : View, IScreenText
    {
        MapSpan region;

        public bool IsShowingUser { get; set; }

        /// <summary>
        /// A null span is kept and shows as a plain map, whereas Xamarin.Forms.Maps throws
        /// ArgumentNullException for it.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => region = mapSpan;

        public string ScreenText
        {
            get
            {
                var text = region == null ? "map" : "map " + region.Center + " ±" + Math.Round(region.Radius.Meters) + " m";
                if (IsShowingUser && DeviceHost.Latitude != null && DeviceHost.Longitude != null)
                    text += "; you " + new Position(DeviceHost.Latitude.Value, DeviceHost.Longitude.Value);
                return text;
            }
        }
    }
}
