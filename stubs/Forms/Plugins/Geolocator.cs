// Stand-in for Plugin.Geolocator: the position is the one the device was given (`location LAT LON`), else unavailable.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException() : base("A geolocation error occured: PositionUnavailable")
        {
        }
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        (double, double)? reported;

        public GeolocatorImplementation()
        {
            DeviceHost.LocationChanged += Check;
        }

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>
        /// Both are fixed at true here, whereas the library reports whether the device has location
        /// services and whether they are switched on.
        /// </summary>
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;
        public bool IsListening { get; private set; }
        public double DesiredAccuracy { get; set; } = 100;

        public Task<Position> GetPositionAsync()
        {
            var position = Read();
            return position == null ? Task.FromException<Position>(new GeolocationException()) : Task.FromResult(position);
        }

        // While listening the phone reports each new position on the main thread as soon as it has it.
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance)
        {
            // minimumTime and minimumDistance are ignored, so every new position is raised; the
            // library passes them to the platform as the least time and distance between updates.
            IsListening = true;
            reported = null;
            Check();
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        void Check()
        {
            var position = Read();
            if (!IsListening || position == null || reported == (position.Latitude, position.Longitude))
                return;
            reported = (position.Latitude, position.Longitude);
            MainLoop.Instance.Post(_ => PositionChanged?.Invoke(this, new PositionEventArgs(position)), null);
        }

        static Position Read()
        {
            double? latitude = DeviceHost.Latitude, longitude = DeviceHost.Longitude;
            return latitude == null || longitude == null ? null : new Position { Latitude = latitude.Value, Longitude = longitude.Value };
        }
    }
}
