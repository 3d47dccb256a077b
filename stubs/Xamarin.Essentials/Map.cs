// Stands in for Xamarin.Essentials.Map, MapLaunchOptions and Location: prints the place a phone's
// map app would show (map 48.1,11.5 name).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "map {0},{1} {2}", latitude, longitude, options?.Name));
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Location location, MapLaunchOptions options)
            => OpenAsync(location.Latitude, location.Longitude, options);
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Only latitude and longitude are kept here, while the Xamarin.Essentials Location also
    /// carries altitude, accuracy and a timestamp.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
