// Stands in for Plugin.Geolocator (CrossGeolocator, IGeolocator, Position).
// The GPS is not rebuilt: it reports the position the host set in CrossGeolocator.Position,
// or null when the host set none.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly IGeolocator current = new GeolocatorStandIn();

        public static IGeolocator Current => current;

        /// <summary>The device's position as the host gives it; null means no fix.</summary>
        public static Position Position { get; set; }

        class GeolocatorStandIn : IGeolocator
        {
            public double DesiredAccuracy { get; set; }

            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => true;

            public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Position);

            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
                => Task.FromResult(Position);
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }

    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
