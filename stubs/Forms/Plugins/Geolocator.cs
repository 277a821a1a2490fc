// Stand-in for Plugin.Geolocator: the phone's position is the one the device was given (`location LAT LON`);
// with none the position is unavailable, as on a phone without a fix.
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
        public DateTimeOffset Timestamp { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error) : base("A geolocation error occured: " + error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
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
        bool listening;
        (double, double)? reported;

        public GeolocatorImplementation()
        {
            DeviceHost.LocationChanged += Check;
        }

        public event EventHandler<PositionEventArgs> PositionChanged;

        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;
        public bool IsListening => listening;
        public double DesiredAccuracy { get; set; } = 100;

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            var position = Read();
            return position == null
                ? Task.FromException<Position>(new GeolocationException(GeolocationError.PositionUnavailable))
                : Task.FromResult(position);
        }

        // While listening the phone reports each new position on the main thread as soon as it has it.
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance)
        {
            listening = true;
            reported = null;
            Check();
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            listening = false;
            reported = null;
            return Task.FromResult(true);
        }

        void Check()
        {
            var position = Read();
            if (!listening || position == null || reported == (position.Latitude, position.Longitude))
                return;
            reported = (position.Latitude, position.Longitude);
            MainLoop.Instance.Post(_ => PositionChanged?.Invoke(this, new PositionEventArgs(position)), null);
        }

        static Position Read()
        {
            double? latitude = DeviceHost.Latitude, longitude = DeviceHost.Longitude;
            if (latitude == null || longitude == null)
                return null;
            return new Position { Latitude = latitude.Value, Longitude = longitude.Value, Timestamp = DateTimeOffset.Now };
        }
    }
}
